/*
 * Board trigger data that adds a serialized rectangle layout (position, anchors, pivot and size)
 * and exposes it as a MaskTransform.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Ftue/FtueBoardEnrageTriggerData")]
public class FtueBoardEnrageTriggerData : FtueBoardTriggerData
{
    private MaskTransform maskTransform;
    [SerializeField] private Vector2 position;
    [SerializeField] private Vector2 anchorMin;
    [SerializeField] private Vector2 anchorMax;
    [SerializeField] private Vector2 pivot;
    [SerializeField] private Vector2 size;

    public MaskTransform MaskTransform
    {
        // The MaskTransform is created once and reset from the serialized values each time it is
        // read, so every caller gets the same object and edits do not persist.
        get
        {
            if (maskTransform == null)
            {
                maskTransform = new MaskTransform();
            }
            maskTransform.size = size;
            maskTransform.pivot = pivot;
            maskTransform.anchorMin = anchorMin;
            maskTransform.anchorMax = anchorMax;
            maskTransform.position = position;
            return maskTransform;
        }
    }
}
