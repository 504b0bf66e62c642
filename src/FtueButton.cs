/*
 * Puts a highlight hole and a pointing hand over a button and waits for a touch on it. ShowPrompt
 * defers until Start has run, DoShowPrompt spawns the pooled overlays and subscribes ClickButton
 * to EasyTouch's global touch-up event, and ClickButton raycasts the touch through the UI; when
 * the button is under it, the overlays go, hide events are raised and the button's onClick is
 * invoked. ShowBoardTriggerPrompt also marks the prompt so that a hit updates the board progress
 * in the store.
 */
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FtueButton : MonoBehaviour {
    [NotNull] [SerializeField] private GameEvent gameEventUiShowFtuePrompt = null;
    [NotNull] [SerializeField] private GameEvent gameEventUiHideFtuePrompt = null;
    [NotNull] [SerializeField] private Button button = null;

    [Header("Hole")] [NotNull] [SerializeField] private Image holeSizeImage;
    [NotNull] [SerializeField] private RectTransform holeSizeDimensions;
    [NotNull] [SerializeField] private Transform holeParent;
    [NotNull] [SerializeField] private Transform holePrefab;

    [Header("Hand")] [NotNull] [SerializeField] private RectTransform handSizeDimensions;
    [NotNull] [SerializeField] private Transform handParent;
    [NotNull] [SerializeField] private Transform handPrefab;

    private IDisposable disposable;
    private Transform hole;
    private Transform hand;
    private PointerEventData pointerData;
    /// <summary>
    /// Becomes true in Start; prompts requested earlier wait on it.
    /// </summary>
    private BoolReactiveProperty isLayoutComplete = new BoolReactiveProperty(false);
    private bool isBoardTrigger;

    private void Start() {
        isLayoutComplete.Value = true;
        // Reused by every ClickButton raycast; only its position changes per touch.
        pointerData = new PointerEventData(EventSystem.current) {pointerId = -1};
    }

    private void OnDestroy() {
        EasyTouch.On_UIElementTouchUp -= ClickButton;
        disposable?.Dispose();
    }

    public void ShowPrompt() {
        if (isLayoutComplete.Value) DoShowPrompt();
        else {
            // Only the latest waiting request is kept, so two early calls show the prompt once.
            disposable?.Dispose();
            disposable = isLayoutComplete.Where(val => val).Subscribe(_ => DoShowPrompt());
        }
    }

    public void ShowBoardTriggerPrompt() {
        isBoardTrigger = true;
        ShowPrompt();
    }

    private void DoShowPrompt() {
        disposable?.Dispose();
        gameEventUiShowFtuePrompt.Raise();
        // Overlays from a previous prompt go back to the pool first, so repeated calls never stack
        // them.
        if (hole != null) PoolManager.Despawn(hole);
        if (hand != null) PoolManager.Despawn(hand);
        hole = PoolManager.Spawn(holePrefab, holeParent);
        // The hole and hand copy their look and placement from the template objects in the scene.
        var holeImage = hole.gameObject.GetComponent<Image>();
        holeImage.sprite = holeSizeImage.sprite;
        holeImage.type = holeSizeImage.type;
        hole.rectTransform().sizeDelta = holeSizeDimensions.sizeDelta;
        hole.rectTransform().localPosition = holeSizeDimensions.localPosition;
        hand = PoolManager.Spawn(handPrefab, handParent);
        hand.rectTransform().sizeDelta = handSizeDimensions.sizeDelta;
        hand.rectTransform().localPosition = handSizeDimensions.localPosition;
        hand.rectTransform().localRotation = handSizeDimensions.localRotation;
        // A global EasyTouch handler, removed once a touch lands on the button or this is destroyed.
        EasyTouch.On_UIElementTouchUp -= ClickButton;
        EasyTouch.On_UIElementTouchUp += ClickButton;
    }

    private void ClickButton(Gesture gesture) {
        pointerData.position = gesture.position;
        var raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, raycastResults);
        // Touches that miss the button are ignored and the handler stays subscribed.
        foreach (var rayCastResult in raycastResults) {
            if (rayCastResult.gameObject == button.gameObject) {
                PoolManager.Despawn(hole);
                PoolManager.Despawn(hand);
                hole = null;
                hand = null;
                gameEventUiHideFtuePrompt.Raise();
                if (isBoardTrigger) {
                    Singleton<Boot>.Instance.GameStore.FtueCollection.RemoveBoardTrigger();
                    Singleton<Boot>.Instance.GameStore.FtueCollection.UpdateFtueBoardProgress();
                }
                else
                    gameEventUiHideFtuePrompt.Raise();

                // The button's listeners run from here, after the overlays are gone and the hide
                // event is raised.
                button.onClick.Invoke();
                EasyTouch.On_UIElementTouchUp -= ClickButton;
                break;
            }
        }
    }
}
