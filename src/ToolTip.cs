/*
 * Shows a text tooltip with an optional header and button label, and places its dialog and arrow
 * beside a target rect or a bare UI point on one of four sides. ShowText fills the texts, raises
 * onShow on the hidden-to-visible change, tells the group and rebuilds the dialog layout. Call it
 * before any positioning method so those read the dialog's new size. IsVisible and
 * OnShownThisFrame are shared with Update, which hides the tooltip one frame after a left-mouse
 * release but lets the release that opened it pass. The corner arrays and scratch vectors are
 * overwritten on every call and carry nothing between calls.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using UniRx;

/// <summary>
/// A simple text toolTip which stays attached to an object.
/// It can either be sticky where it is forced to stay in the same place,
/// or dynamic where it will adjust itself if theres no room.
/// </summary>
public class ToolTip : MonoBehaviour
{
    /// <summary>
    /// The side of the target the dialog sits on; the arrow goes between them and is rotated 0,
    /// 180, -90 or 90 degrees for Top, Bottom, Right and Left.
    /// </summary>
    protected enum ToolTipAlignment
    {
        Bottom,
        Top,
        Left,
        Right
    }

    /// <summary>
    /// Raised by ShowText only when the tooltip was hidden, so repeated ShowText calls on a visible
    /// tooltip do not raise it again.
    /// </summary>
    [SerializeField] protected UnityEvent onShow = new UnityEvent();
    /// <summary>
    /// Raised by Hide only when visible, but also raised by every OnEnable, even if the tooltip was
    /// never shown.
    /// </summary>
    [SerializeField] protected UnityEvent onHide = new UnityEvent();

    /// <summary>
    /// Both are required; every positioning path reads their rect sizes and moves them.
    /// </summary>
    [NotNull, SerializeField] protected Image arrow;
    [NotNull, SerializeField] protected Image dialog;

    [NotNull, SerializeField] private TextMeshProUGUI toolTipText;
    /// <summary>
    /// Header and button label are optional and null-checked; the body text is not.
    /// </summary>
    [SerializeField] private TextMeshProUGUI toolTipHeader;
    [SerializeField] private TextMeshProUGUI toolTipButtonText;

    /// <summary>
    /// Gap added between the arrow and the target along the alignment axis.
    /// </summary>
    [SerializeField] protected float distanceFromTarget;
    /// <summary>
    /// Horizontal padding lets a Left or Right dialog overlap the arrow by that much; it also
    /// narrows the range the arrow may slide along a Top or Bottom dialog.
    /// </summary>
    [SerializeField] protected float horizontalPadding;
    /// <summary>
    /// Vertical padding does the same for Top and Bottom placement and for the arrow's range on
    /// Left and Right.
    /// </summary>
    [SerializeField] protected float verticalPadding;
    /// <summary>
    /// Borders narrow the arrow's slide range further, together with the padding on each side.
    /// </summary>
    [SerializeField] protected float horizontalBorder;
    [SerializeField] protected float verticalBorder;
    /// <summary>
    /// When set, Top and Bottom placement keeps the dialog's current x, so only the arrow follows
    /// the target.
    /// </summary>
    [SerializeField] protected bool isHorizontalPositionFixed;
    /// <summary>
    /// When set, Left and Right placement keeps the dialog's current y, so only the arrow follows
    /// the target.
    /// </summary>
    [SerializeField] private bool isVerticalPositionFixed;

    [SerializeField] protected ToolTipAlignment toolTipAlignment;

    [SerializeField] protected ToolTipGroup toolTipGroup;

    /// <summary>
    /// Read only by SetupTopToolTipUiPosition, as the bounds the dialog is pushed back inside.
    /// </summary>
    [SerializeField] protected RectTransform fullScreen;

    /// <summary>
    /// To know when the tooltip is visible or not.
    /// </summary>
    protected bool IsVisible;

    /// <summary>
    /// Nothing in this class sets it to false; when false, Update never hides the tooltip on a
    /// mouse release.
    /// </summary>
    protected bool AutoHide = true;

    /// <summary>
    /// Four entries, as GetWorldCorners fills them: bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    protected Vector3[] DialogCorners = new Vector3[4];
    protected Vector3[] ScreenCorners = new Vector3[4];

    protected Vector3 TemporaryVector3 = Vector3.zero;
    protected Vector2 TemporaryVector2 = Vector2.zero;

    /// <summary>
    /// Set by ShowText and cleared by Update on the next left-mouse release, so that release does
    /// not hide the tooltip just opened.
    /// </summary>
    protected bool OnShownThisFrame;

    /// <summary>
    /// Starts every enable in the hidden state and raises onHide; the group is not notified here.
    /// </summary>
    protected virtual void OnEnable() {
        this.onHide.Invoke();
        this.IsVisible = false;
    }

    /// <summary>
    /// Run by OnButtonClicked; while null, clicks do nothing.
    /// </summary>
    private Action buttonAction;

    /// <summary>
    /// The Odin Button attribute exposes this method as a button in the inspector.
    /// </summary>
    [Button]
    public void ShowText(string header, string content, string buttonText = "") {
        if (!this.IsVisible) {
            this.onShow.Invoke();
        }

        this.IsVisible = true;
        // Must be set on every call, so the mouse release that triggered this call is skipped by
        // Update.
        this.OnShownThisFrame = true;

        if (this.toolTipHeader != null) {
            this.toolTipHeader.text = header;
        }
        this.toolTipText.text = content;
        if (this.toolTipButtonText != null) {
            this.toolTipButtonText.text = buttonText;
        }

        // The group is notified on every call, even when the tooltip was already visible.
        if (this.toolTipGroup != null) {
            this.toolTipGroup.OnShowToolTip(this);
        }
        // Rebuilding now makes the dialog rect fit the new text at once, so positioning later in
        // the same frame sees the new width and height.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)this.dialog.transform);
    }

    /// <summary>
    /// onHide fires only on the visible-to-hidden change, but the group is notified and IsVisible
    /// cleared on every call.
    /// </summary>
    [Button]
    public void Hide() {
        if (this.IsVisible) {
            this.onHide.Invoke();
        }

        if (this.toolTipGroup != null) {
            this.toolTipGroup.OnHideToolTip(this);
        }

        this.IsVisible = false;
    }

    /// <summary>
    /// Converts the target's pivot into this transform's local space, then for the chosen side
    /// computes newPos, the arrow spot on the target's edge plus distanceFromTarget, sets the
    /// dialog half its size beyond that, and clamps the arrow along the dialog's facing edge.
    /// </summary>
    [Button]
    public void SetTargetPosition([NotNull] RectTransform rectTransform) {
        // The target's world position is its pivot, so the cases below shift from the pivot to the
        // edge they need.
        Vector2 localPosition = this.transform.rectTransform()
                                    .InverseTransformPoint(rectTransform.position);
        float dialogXPos;

        switch (this.toolTipAlignment) {
            case ToolTipAlignment.Top: {
                // Top starts one arrow height above the target's pivot.
                Vector2 arrowPos = localPosition +
                                   new Vector2(0f,
                                               this.arrow.rectTransform()
                                                   .rect.height);
                // (0.5 - pivot.x) * width moves x to the target's centre and (1 - pivot.y) *
                // height moves y to its top edge; with pivot (0,0) and size 100x40 that adds 50
                // and 40.
                Vector2 newPos = new Vector2(arrowPos.x + (0.5f - rectTransform.pivot.x) * rectTransform.rect.width,
                                             arrowPos.y +
                                             (1f - rectTransform.pivot.y) *
                                             rectTransform.rect.height +
                                             this.distanceFromTarget);

                dialogXPos = this.isHorizontalPositionFixed
                                 ? this.dialog.rectTransform.anchoredPosition.x
                                 : newPos.x;
                // The dialog's y rises by half its height less verticalPadding; with newPos.y 35,
                // dialog height 60 and padding 4 it becomes 61.
                this.dialog.rectTransform.anchoredPosition =
                        new Vector2(dialogXPos,
                                    newPos.y + this.dialog.rectTransform.rect.height * 0.5f - this.verticalPadding);

                // The arrow's x is kept inside the dialog's horizontal extent shrunk by padding
                // and border on each side; a dialog at x 0, width 200, padding 8 and border 4
                // allows -88 to 88, so a target at 150 puts the arrow at 88.
                float xPos = Mathf.Clamp(newPos.x,
                                         this.dialog.rectTransform.anchoredPosition.x +
                                         this.dialog.rectTransform.rect.xMin + this.horizontalPadding +
                                         this.horizontalBorder,
                                         this.dialog.rectTransform.anchoredPosition.x +
                                         this.dialog.rectTransform.rect.xMax - this.horizontalPadding -
                                         this.horizontalBorder);
                this.arrow.rectTransform()
                    .anchoredPosition = new Vector2(xPos, newPos.y);
                this.arrow.transform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
                break;
            }
            // Bottom mirrors Top: one arrow height below the pivot, then pivot.y * height down to
            // the target's bottom edge.
            case ToolTipAlignment.Bottom: {
                Vector2 arrowPos = localPosition -
                                   new Vector2(0f,
                                               this.arrow.rectTransform()
                                                   .rect.height);
                Vector2 newPos = new Vector2(arrowPos.x + (0.5f - rectTransform.pivot.x) * rectTransform.rect.width,
                                             arrowPos.y -
                                             rectTransform.pivot.y * rectTransform.rect.height -
                                             this.distanceFromTarget);

                dialogXPos = this.isHorizontalPositionFixed
                                 ? this.dialog.rectTransform.anchoredPosition.x
                                 : newPos.x;
                // The dialog's y drops by half its height less verticalPadding, placing it below
                // the arrow.
                this.dialog.rectTransform.anchoredPosition =
                        new Vector2(dialogXPos,
                                    newPos.y -
                                    (this.dialog.rectTransform.rect.height * 0.5f - this.verticalPadding));

                float xPos = Mathf.Clamp(newPos.x,
                                         this.dialog.rectTransform.anchoredPosition.x +
                                         this.dialog.rectTransform.rect.xMin + this.horizontalPadding +
                                         this.horizontalBorder,
                                         this.dialog.rectTransform.anchoredPosition.x +
                                         this.dialog.rectTransform.rect.xMax - this.horizontalPadding -
                                         this.horizontalBorder);
                this.arrow.rectTransform()
                    .localPosition = new Vector2(xPos, newPos.y);
                this.arrow.transform.rotation = Quaternion.AngleAxis(180f, Vector3.forward);
                break;
            }
            // Right moves one arrow width right and, by (0.5 - pivot.y) * height, to the target's
            // vertical centre.
            case ToolTipAlignment.Right: {
                Vector2 arrowPos = localPosition +
                                   new Vector2(this.arrow.rectTransform()
                                                   .rect.width,
                                               (0.5f - rectTransform.pivot.y) * rectTransform.rect.height);
                // (1 - pivot.x) * width moves x to the target's right edge before the gap is
                // added.
                Vector2 newPos = new Vector2(arrowPos.x + this.distanceFromTarget +
                                             (1f - rectTransform.pivot.x) * rectTransform.rect.width,
                                             arrowPos.y);

                float yPos = this.isVerticalPositionFixed
                                 ? this.dialog.rectTransform.anchoredPosition.y
                                 : newPos.y;

                // The dialog's x moves right by half its width less horizontalPadding.
                this.dialog.rectTransform.anchoredPosition =
                        new Vector2(newPos.x + this.dialog.rectTransform.rect.width * 0.5f -
                                    this.horizontalPadding,
                                    yPos);
                // The arrow's y is clamped inside the dialog's vertical extent shrunk by padding
                // and border, as x is for Top and Bottom.
                float yPosition = Mathf.Clamp(newPos.y,
                                              this.dialog.rectTransform.anchoredPosition.y +
                                              this.dialog.rectTransform.rect.yMin + this.verticalPadding +
                                              this.verticalBorder,
                                              this.dialog.rectTransform.anchoredPosition.y +
                                              this.dialog.rectTransform.rect.yMax - this.verticalPadding -
                                              this.verticalBorder);
                this.arrow.rectTransform()
                    .anchoredPosition = new Vector2(newPos.x, yPosition);
                this.arrow.transform.rotation = Quaternion.AngleAxis(-90f, Vector3.forward);

                break;
            }
            // Subtracting (pivot.y - 0.5) * height gives the same vertical centre as the Right
            // case.
            case ToolTipAlignment.Left: {
                Vector2 arrowPos = localPosition -
                                   new Vector2(this.arrow.rectTransform()
                                                   .rect.width,
                                               (rectTransform.pivot.y - 0.5f) * rectTransform.rect.height);
                // pivot.x * width moves x to the target's left edge before the gap is subtracted.
                Vector2 newPos = new Vector2(arrowPos.x - this.distanceFromTarget -
                                             rectTransform.pivot.x * rectTransform.rect.width,
                                             arrowPos.y);

                float yPos = this.isVerticalPositionFixed
                                 ? this.dialog.rectTransform.anchoredPosition.y
                                 : newPos.y;

                // The dialog's x moves left by half its width less horizontalPadding.
                this.dialog.rectTransform.anchoredPosition =
                        new Vector2(newPos.x -
                                    (this.dialog.rectTransform.rect.width * 0.5f - this.horizontalPadding),
                                    yPos);

                float yPosition = Mathf.Clamp(newPos.y,
                                              this.dialog.rectTransform.anchoredPosition.y +
                                              this.dialog.rectTransform.rect.yMin + this.verticalPadding +
                                              this.verticalBorder,
                                              this.dialog.rectTransform.anchoredPosition.y +
                                              this.dialog.rectTransform.rect.yMax - this.verticalPadding -
                                              this.verticalBorder);
                this.arrow.rectTransform()
                    .anchoredPosition = new Vector2(newPos.x, yPosition);
                this.arrow.transform.rotation = Quaternion.AngleAxis(90f, Vector3.forward);

                break;
            }
        }
    }

    /// <summary>
    /// Same placement as SetTargetPosition, but the target is a single point, so there is no
    /// pivot-to-edge or pivot-to-centre shift; the arrow is offset from the point only by its own
    /// size and distanceFromTarget.
    /// </summary>
    public void SetTargetUIPosition(Vector3 uiPosition) {
        Vector2 localPosition = this.transform.rectTransform().InverseTransformPoint(uiPosition);
        float dialogXPos;

        switch (this.toolTipAlignment) {
            case ToolTipAlignment.Top: {
                Vector2 arrowPos = localPosition +
                                   new Vector2(0f,
                                               this.arrow.rectTransform()
                                                   .rect.height);
                // With no rect, newPos is just the arrow spot plus the gap.
                Vector2 newPos = new Vector2(arrowPos.x,
                                             arrowPos.y +
                                             this.distanceFromTarget);

                dialogXPos = this.isHorizontalPositionFixed
                                 ? this.dialog.rectTransform.anchoredPosition.x
                                 : newPos.x;
                this.dialog.rectTransform.anchoredPosition =
                        new Vector2(dialogXPos,
                                    newPos.y + this.dialog.rectTransform.rect.height * 0.5f - this.verticalPadding);

                float xPos = Mathf.Clamp(newPos.x,
                                         this.dialog.rectTransform.anchoredPosition.x +
                                         this.dialog.rectTransform.rect.xMin + this.horizontalPadding +
                                         this.horizontalBorder,
                                         this.dialog.rectTransform.anchoredPosition.x +
                                         this.dialog.rectTransform.rect.xMax - this.horizontalPadding -
                                         this.horizontalBorder);
                this.arrow.rectTransform()
                    .anchoredPosition = new Vector2(xPos, newPos.y);
                this.arrow.transform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
                break;
            }
            case ToolTipAlignment.Bottom: {
                Vector2 arrowPos = localPosition -
                                   new Vector2(0f,
                                               this.arrow.rectTransform()
                                                   .rect.height);
                Vector2 newPos = new Vector2(arrowPos.x,
                                             arrowPos.y -
                                             this.distanceFromTarget);

                dialogXPos = this.isHorizontalPositionFixed
                                 ? this.dialog.rectTransform.anchoredPosition.x
                                 : newPos.x;
                this.dialog.rectTransform.anchoredPosition =
                        new Vector2(dialogXPos,
                                    newPos.y -
                                    (this.dialog.rectTransform.rect.height * 0.5f - this.verticalPadding));

                float xPos = Mathf.Clamp(newPos.x,
                                         this.dialog.rectTransform.anchoredPosition.x +
                                         this.dialog.rectTransform.rect.xMin + this.horizontalPadding +
                                         this.horizontalBorder,
                                         this.dialog.rectTransform.anchoredPosition.x +
                                         this.dialog.rectTransform.rect.xMax - this.horizontalPadding -
                                         this.horizontalBorder);
                this.arrow.rectTransform()
                    .localPosition = new Vector2(xPos, newPos.y);
                this.arrow.transform.rotation = Quaternion.AngleAxis(180f, Vector3.forward);
                break;
            }
            case ToolTipAlignment.Right: {
                // No vertical centring is needed; the point itself gives the arrow's y.
                Vector2 arrowPos = localPosition +
                                   new Vector2(this.arrow.rectTransform()
                                                   .rect.width,
                                               0f);
                Vector2 newPos = new Vector2(arrowPos.x + this.distanceFromTarget,
                                             arrowPos.y);

                float yPos = this.isVerticalPositionFixed
                                 ? this.dialog.rectTransform.anchoredPosition.y
                                 : newPos.y;

                this.dialog.rectTransform.anchoredPosition =
                        new Vector2(newPos.x + this.dialog.rectTransform.rect.width * 0.5f -
                                    this.horizontalPadding,
                                    yPos);
                float yPosition = Mathf.Clamp(newPos.y,
                                              this.dialog.rectTransform.anchoredPosition.y +
                                              this.dialog.rectTransform.rect.yMin + this.verticalPadding +
                                              this.verticalBorder,
                                              this.dialog.rectTransform.anchoredPosition.y +
                                              this.dialog.rectTransform.rect.yMax - this.verticalPadding -
                                              this.verticalBorder);
                this.arrow.rectTransform()
                    .anchoredPosition = new Vector2(newPos.x, yPosition);
                this.arrow.transform.rotation = Quaternion.AngleAxis(-90f, Vector3.forward);

                break;
            }
            case ToolTipAlignment.Left: {
                Vector2 arrowPos = localPosition -
                                   new Vector2(this.arrow.rectTransform()
                                                   .rect.width,
                                               0f);
                Vector2 newPos = new Vector2(arrowPos.x - this.distanceFromTarget,
                                             arrowPos.y);

                float yPos = this.isVerticalPositionFixed
                                 ? this.dialog.rectTransform.anchoredPosition.y
                                 : newPos.y;

                this.dialog.rectTransform.anchoredPosition =
                        new Vector2(newPos.x -
                                    (this.dialog.rectTransform.rect.width * 0.5f -
                                    this.horizontalPadding),
                                    yPos);

                float yPosition = Mathf.Clamp(newPos.y,
                                              this.dialog.rectTransform.anchoredPosition.y +
                                              this.dialog.rectTransform.rect.yMin + this.verticalPadding +
                                              this.verticalBorder,
                                              this.dialog.rectTransform.anchoredPosition.y +
                                              this.dialog.rectTransform.rect.yMax - this.verticalPadding -
                                              this.verticalBorder);

                this.arrow.rectTransform()
                    .anchoredPosition = new Vector2(newPos.x, yPosition);
                this.arrow.transform.rotation = Quaternion.AngleAxis(90f, Vector3.forward);
                break;
            }
        }
    }

    /// <summary>
    /// Top placement only: anchors to uiPosition if given, else the rect's position, then moves the
    /// arrow under the dialog and shifts the dialog sideways to stay within fullScreen.
    /// </summary>
    public void SetupTopToolTipUiPosition(RectTransform rectTransform, Vector3? uiPosition = null) {
        // Unity's object test is used, so a destroyed rect counts as absent as well as null.
        if (uiPosition == null && rectTransform) {
            uiPosition = rectTransform.position;
        }

        // With neither argument, GetValueOrDefault yields Vector3.zero, the world origin.
        Vector2 localPosition = this.transform.rectTransform()
                                    .InverseTransformPoint(uiPosition.GetValueOrDefault());
        this.TemporaryVector2.x = localPosition.x;
        this.TemporaryVector2.y = localPosition.y + this.arrow.rectTransform()
                                                      .rect.height;

        Vector2 newPos = this.TemporaryVector2;
        this.TemporaryVector2.x = newPos.x;
        this.TemporaryVector2.y = newPos.y + this.distanceFromTarget;
        // Only with a rect is the anchor moved from its pivot to its top-centre; with pivot
        // (0.5,0) and height 40 that is 0 in x and 40 in y.
        if (rectTransform) {
            this.TemporaryVector2.x += (0.5f - rectTransform.pivot.x) * rectTransform.rect.width;
            this.TemporaryVector2.y += (1f - rectTransform.pivot.y) * rectTransform.rect.height;
        }

        Vector2 position = this.TemporaryVector2;
        this.TemporaryVector2.x = position.x;
        // The dialog's y rises by half its height less verticalPadding, as in the Top case above.
        this.TemporaryVector2.y = position.y + this.dialog.rectTransform.rect.height * 0.5f - this.verticalPadding;

        this.dialog.rectTransform()
            .anchoredPosition = this.TemporaryVector2;

        // Corners must be read after the dialog moves, since the arrow is placed from them.
        this.dialog.rectTransform()
            .GetWorldCorners(this.DialogCorners);

        // Corner 0 is the dialog's bottom-left, which sets the arrow's height at the dialog's
        // bottom edge.
        this.arrow.rectTransform()
            .position = this.DialogCorners[0];
        // The arrow then takes the dialog's local x, not the target's, and is raised by
        // distanceFromTarget.
        this.TemporaryVector2.x = this.dialog.transform.localPosition.x;
        this.TemporaryVector2.y = this.arrow.rectTransform()
                                      .localPosition.y +
                                  this.distanceFromTarget;
        this.arrow.rectTransform()
            .localPosition = this.TemporaryVector2;

        // Read again because the arrow moved; the screen corners bound the check below.
        this.dialog.rectTransform()
            .GetWorldCorners(this.DialogCorners);
        this.fullScreen.rectTransform()
            .GetWorldCorners(this.ScreenCorners);

        // Corner 2 is top-right: negative when the dialog's right edge passes the screen's; screen
        // right 1920 and dialog right 2000 give -80, moving the dialog 80 left.
        float leftOverLength = this.ScreenCorners[2].x - this.DialogCorners[2].x;

        if (leftOverLength < 0) {
            this.TemporaryVector3.x = leftOverLength;
            this.TemporaryVector3.y = 0;
            this.TemporaryVector3.z = 0;
            this.dialog.rectTransform()
                .position += this.TemporaryVector3;

            // Only one side is corrected per call, and only the dialog moves; the arrow stays
            // where it was placed.
            return;
        }

        // Corner 0 is bottom-left: negative when the dialog starts left of the screen; -30 against
        // 0 gives -30, and subtracting it moves the dialog 30 right.
        float rightOverLength = this.DialogCorners[0].x - this.ScreenCorners[0].x;
        if (rightOverLength < 0) {
            this.TemporaryVector3.x = rightOverLength;
            this.TemporaryVector3.y = 0;
            this.TemporaryVector3.z = 0;
            this.dialog.rectTransform()
                .position -= this.TemporaryVector3;
        }
    }

    /// <summary>
    /// Replaces any earlier action; passing null disables the button.
    /// </summary>
    public void SetButtonAction(Action action) {
        this.buttonAction = action;
    }

    public void OnButtonClicked() {
        this.buttonAction?.Invoke();
    }

    /// <summary>
    /// On a left-mouse release while visible, not just shown and auto-hiding, Hide is deferred to
    /// the end of the next frame; Finally calls it once the one-frame timer completes.
    /// </summary>
    protected virtual void Update() {
        if (Input.GetMouseButtonUp(0) && this.IsVisible && !this.OnShownThisFrame && this.AutoHide) {
            Observable.TimerFrame(1,
                                  FrameCountType.EndOfFrame)
                .Finally(this.Hide).Subscribe();
        } else if (Input.GetMouseButtonUp(0) && this.OnShownThisFrame) {
            // The first release after ShowText only clears the flag, so the next release is the
            // one that hides.
            this.OnShownThisFrame = false;
        }
    }
}
