/*
 * Toggles a highlight image to match the Selected property; every set, even to the current value,
 * reapplies the image's active state.
 */
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

public class SelectedUI : MonoBehaviour
{
    [SerializeField]
    [NotNull]
    private Image selectedImage = null;
    private bool selected = false;

    private void Awake()
    {
    }

    public bool Selected
    {
        get { return selected; }
        set
        {
            selected = value;
            OnSelected(value);
        }
    }

    private void OnSelected(bool value)
    {
        selectedImage.gameObject.SetActive(value);
    }
}
