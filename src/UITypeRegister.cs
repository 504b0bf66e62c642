/*
 * Registers this object's RectTransform in a shared registry under its UIType on Awake and removes
 * it on destroy. A second object with the same type logs an error and stays unregistered, so its
 * OnDestroy leaves the first entry in place.
 */
using JetBrains.Annotations;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UITypeRegister : MonoBehaviour
{
    [SerializeField, NotNull] private UIType uiType;
    [SerializeField, NotNull] private RectTransformRegistry uiTypeRegistry;

    private bool isRegistered;

    private void Awake()
    {
        RectTransform uiPosition = gameObject.GetComponent<RectTransform>();

        if (uiTypeRegistry.UITypeTransform.ContainsKey(uiType))
        {
            Debug.LogError("UIType already exists");
            return;
        }

        uiTypeRegistry.UITypeTransform[uiType] = uiPosition;
        isRegistered = true;
    }

    private void OnDestroy()
    {
        if (isRegistered)
        {
            uiTypeRegistry.UITypeTransform.Remove(uiType);
        }
    }
}
