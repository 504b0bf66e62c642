/*
 * Base for on-screen indicators that follow a target: it fades its CanvasGroup in or out on
 * visibility changes and forwards clicks to the target's ITappable. Subclasses read isVisible and
 * the components cached in Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public abstract class IndicatorUI : MonoBehaviour
{
    [SerializeField] private float timeTween = .1f;
    protected FollowTransform follow = default;
    protected CanvasGroup canvasGroup = default;

    private Tweener tweener = default;
    protected bool isVisible = false;

    protected virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        follow      = GetComponent<FollowTransform>();
    }

    public void OnClick()
    {
        // Clicks with no target, or on a target without ITappable, do nothing.
        if (null == follow.Target)
        {
            return;
        }
        var tappable = follow.Target.GetComponent<ITappable>();
        if (null == tappable)
        {
            return;
        }
        tappable.Tap();
    }

    public void OnIsInvisible()
    {
        ToggleVisible(false);
    }

    public void OnIsVisible()
    {
        ToggleVisible(true);
    }

    public void ToggleVisible(bool isVisible)
    {
        // Without a CanvasGroup, visibility changes are ignored and isVisible is left as it was.
        if (null == canvasGroup)
        {
            return;
        }
        // Killing the running fade keeps an earlier fade from fighting the new one.
        if (null != tweener)
        {
            tweener.Kill();
        }
        this.isVisible = isVisible;
        if (isVisible)
        {
            tweener = canvasGroup.DOFade(1f, timeTween);
        }
        else
        {
            tweener = canvasGroup.DOFade(0f, timeTween);
        }
    }
}
