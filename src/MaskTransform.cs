using UnityEngine;

/// <summary>
/// Where and how large the FTUE prompt mask is, in the terms of a RectTransform.
/// </summary>
public class MaskTransform
{
    public Vector2 position;
    public Vector2 anchorMin;
    public Vector2 anchorMax;
    public Vector2 pivot;
    public Vector2 size;
}
