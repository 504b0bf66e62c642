/*
 * Moves this object onto a target every frame, either copying its world pose or, in 2D mode,
 * projecting it onto a canvas. Setting Target caches the target's IVolume, whose location-specific
 * point replaces the plain transform position, and prepares the canvas references. LateUpdate then
 * reads GetWorldPosition after targets have moved in Update.
 */
using UnityEngine;

public class FollowTransform : Follow, ILodWorldPosition
{
    [SerializeField]
    private LocationType location;
    [SerializeField]
    protected Transform target;
    [SerializeField]
    private bool disableFollowRotation;

    public LocationType Location => location;

    public virtual Transform Target
    {
        get { return target; }
        set
        {
            if (null != target)
            {
                target = null;
                volume = null;
            }
            target = value;
            if (null != target)
            {
                // Cached once per assignment; a volume added to the target later is not picked up
                // until Target is set again.
                volume = Target.GetComponent<IVolume>();
                if (is2d)
                {
                    SetupFollow2D();
                }
            }
        }
    }

    private IVolume volume;

    public Vector3? GetWorldPosition()
    {
        if (Target == null) return null;
        return volume == null ? Target.position : volume.GetPosition(Location);
    }

    private void LateUpdate()
    {
        if (null == Target)
        {
            return;
        }

        var position = GetWorldPosition() ?? Vector3.zero;

        if (is2d)
        {
            if (null == Singleton<CameraManager>.Instance.ActiveCamera)
            {
                return;
            }
            // A null canvas camera means the canvas has no world camera, so the screen point plus
            // the raw offset is used directly.
            if (null == canvasCamera)
            {
                transform.position = Singleton<CameraManager>.Instance.ActiveCamera.WorldToScreenPoint(position) + offset;
                return;
            }
            // The offset is authored in reference pixels: with a 1920x1080 reference on a
            // 3840x2160 screen, an offset of (10, 5) becomes (20, 10).
            float ratioX = Screen.width / canvasScaler.referenceResolution.x;
            float ratioY = Screen.height / canvasScaler.referenceResolution.y;
            Vector3 scaledOffset = offset;
            scaledOffset.x *= ratioX;
            scaledOffset.y *= ratioY;
            transform.position = PositionConversionHelper.GetPosition(Singleton<CameraManager>.Instance.ActiveCamera, position, canvasCamera, scaledOffset);
        }
        else
        {
            transform.position = position;
            if (!disableFollowRotation)
            {
                transform.rotation = Target.rotation;
            }
        }
    }

    public void SetTarget(GameObject targetGameObject)
    {
        Target = targetGameObject.transform;
    }
}
