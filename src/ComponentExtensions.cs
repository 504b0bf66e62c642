using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// The component's transform as a RectTransform, or null when it is not one.
    /// </summary>
    public static RectTransform rectTransform(this Component component)
    {
        return component.transform as RectTransform;
    }
}
