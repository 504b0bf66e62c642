/*
 * Base class for followers: it holds the offset and the 2D flag, and SetupFollow2D caches the
 * parent Canvas's camera and CanvasScaler, which 2D positioning relies on.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class Follow : MonoBehaviour
{
    [SerializeField]
    protected Vector3 offset = Vector3.zero;

    protected Camera canvasCamera;
    [SerializeField]
    protected bool is2d;
    protected CanvasScaler canvasScaler;

    private bool Is2d()
    {
        return is2d;
    }

    protected void SetupFollow2D()
    {
        Canvas canvas = GetComponentInParent<Canvas>();

        canvasCamera = canvas.worldCamera;
        canvasScaler = canvas.GetComponent<CanvasScaler>();
    }
}
