/*
 * Maps a point from one camera's world into another's through screen coordinates, adding a pixel
 * offset in between.
 */
using UnityEngine;

public class PositionConversionHelper
{
    public static Vector3 GetPosition(Camera fromCamera, Vector3 fromPosition, Camera toCamera, Vector3 offset = default)
    {
        Vector3 screenPos = fromCamera.WorldToScreenPoint(fromPosition);
        screenPos += offset;
        return toCamera.ScreenToWorldPoint(screenPos);
    }
}
