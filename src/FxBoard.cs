using UnityEngine;

/// <summary>
/// Converts board and UI positions to points on the UI camera's plane, one unit along its ray
/// through the same pixel, where tutorial pointers are placed.
/// </summary>
public static class FxBoard
{
    public static Vector3 BattleToScreenPosition(Vector3 worldPosition)
    {
        return ScreenToUIPosition(Singleton<CameraManager>.Instance.ActiveCamera.WorldToScreenPoint(worldPosition));
    }

    public static Vector3 UIToScreenPosition(Vector3 uiPosition)
    {
        return ScreenToUIPosition(Singleton<CameraManager>.Instance.UICamera.WorldToScreenPoint(uiPosition));
    }

    private static Vector3 ScreenToUIPosition(Vector3 screenPosition)
    {
        return Singleton<CameraManager>.Instance.UICamera.ScreenPointToRay(screenPosition).GetPoint(1f);
    }
}
