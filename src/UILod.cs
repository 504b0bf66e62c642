/*
 * Switches a UI element between a visible and an invisible state and fires a UnityEvent on each
 * change. Enabled instances register in a shared runtime set, which UILodSystem scans to decide
 * visibility by distance, and they unregister when disabled. The world position comes from an
 * ILodWorldPosition component on the same object.
 */
using UnityEngine;
using UnityEngine.Events;
using JetBrains.Annotations;

[RequireComponent(typeof(ILodWorldPosition))]
public class UILod : MonoBehaviour
{
    [NotNull] [SerializeField] private UILodRuntimeSet runtimeSet = default;

    private ILodWorldPosition worldLodPosition = null;

    private bool isVisible = false;
    public float distanceThreshold = 0;
    public UnityEvent OnIsInvisible = new UnityEvent();
    public UnityEvent OnIsVisible = new UnityEvent();

    private void Awake()
    {
        this.worldLodPosition = GetComponent<ILodWorldPosition>();
    }

    /// <summary>
    /// Unlike SetIsVisible, this fires the matching event even when the state is unchanged, so
    /// listeners start in sync.
    /// </summary>
    public void Init(bool visible)
    {
        isVisible = visible;
        if (isVisible)
        {
            OnIsVisible.Invoke();
        }
        else
        {
            OnIsInvisible.Invoke();
        }
    }

    void OnEnable()
    {
        runtimeSet.Add(this);
    }

    void OnDisable()
    {
        runtimeSet.Remove(this);
    }

    public void SetIsVisible(bool isVisible)
    {
        if (this.isVisible != isVisible)
        {
            this.isVisible = isVisible;
            if (isVisible)
            {
                OnIsVisible.Invoke();
            }
            else
            {
                OnIsInvisible.Invoke();
            }
        }
    }

    public Vector3 GetWorldPosition()
    {
        // A null position maps to negative infinity, which makes the squared distance infinite, so
        // the element is never shown with a finite threshold.
        return worldLodPosition.GetWorldPosition() ?? Vector3.negativeInfinity;
    }
}
