/*
 * Shows notifications from a fixed ring of maxMessages pre-built message objects, created inactive
 * in Awake. QueueMessage activates the slot at currentIndex, restarts its timer at y 0, and moves
 * every other active slot up one row per message queued since it, so the newest sits at the
 * bottom. Each frame the MessageState of every slot counts down its display time, then plays the
 * build-out trigger and deactivates the object after exitDuration.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class QueuedNotification : MonoBehaviour {
    [SerializeField] private GameObject messagePrefab = null;
    [SerializeField] private float displayDuration = 0;
    [SerializeField] private float exitDuration = 0;
    [SerializeField] private float spacing = 0;
    [SerializeField] private int maxMessages = 0;

    private readonly List<GameObject> errorMessages = new List<GameObject>();
    private readonly List<MessageState> messageStates = new List<MessageState>();
    private float height;

    private int currentIndex;

    public void Awake() {
        RectTransform messageTransform = messagePrefab.transform as RectTransform;
        // One row is the prefab's height plus spacing; a 40-high prefab with spacing 10 stacks
        // messages 50 apart.
        height = spacing + messageTransform.sizeDelta.y;
        for (var i = 0; i < maxMessages; i++) {
            GameObject message = Instantiate(messagePrefab, transform);
            errorMessages.Add(message);
            Animator animator = message.GetComponentInChildren<Animator>();
            messageStates.Add(new MessageState(displayDuration, exitDuration, animator, message.transform));
            message.gameObject.SetActive(false);
        }
    }

    private void Update() {
        foreach (MessageState messageState in messageStates) {
            messageState.Update();
        }
    }

    public GameObject QueueMessage() {
        // Needs maxMessages of at least 1; the slot reused here is the oldest one, which Display
        // resets even if it is still showing.
        GameObject toSpawn = errorMessages[currentIndex];
        toSpawn.gameObject.SetActive(true);
        messageStates[currentIndex].Display();
        for (var i = 0; i < errorMessages.Count; i++) {
            MessageState messageState = messageStates[i];
            int offset = OffsetFromCurrentIndex(i);
            messageState.MoveUpTo(offset * height);
        }

        currentIndex = (currentIndex + 1) % maxMessages;
        return toSpawn;
    }

    /// <summary>
    /// Counts how many queues ago a slot was used: with maxMessages 3 and currentIndex 1, slot 1
    /// gives 0, slot 0 gives 1 and slot 2 gives 1 + 3 - 2 = 2.
    /// </summary>
    private int OffsetFromCurrentIndex(int index) {
        if (index <= currentIndex) {
            return currentIndex - index;
        }

        return currentIndex + maxMessages - index;
    }

    private class MessageState {
        private static readonly int buildInHash = Animator.StringToHash("buildin");
        private static readonly int buildOutHash = Animator.StringToHash("buildout");

        private readonly float displayDuration;
        private readonly float exitDuration;
        private readonly Animator animator;
        private readonly Transform transform;
        private float timeOnScreen;
        private float lifeTime;
        private Tween tween;
        private bool isDismissed;

        public MessageState(float displayDuration, float exitDuration, Animator animator, Transform transform) {
            this.displayDuration = displayDuration;
            this.exitDuration = exitDuration;
            this.animator = animator;
            this.transform = transform;
        }

        public void Display() {
            Reset();
            animator.SetTrigger(buildInHash);
        }

        private void Dismiss() {
            animator.SetTrigger(buildOutHash);
            isDismissed = true;
            lifeTime = exitDuration;
        }

        public void MoveUpTo(float y) {
            // Zero is skipped because Display already put the new message at 0, and inactive slots
            // are not moved.
            if (y == 0 || !transform.gameObject.activeSelf) return;
            // A running move is killed so the newer target replaces it.
            tween?.Kill();
            tween = transform.DOLocalMoveY(y, 0.5f).OnComplete(() => {
                tween = null;
            });
        }

        public void Update() {
            if (transform.gameObject.activeSelf) {
                timeOnScreen -= Time.deltaTime;
                // Dismissal is held off while a move tween is running, so a message does not build
                // out mid-move.
                if (timeOnScreen <= 0 && !isDismissed && tween == null) {
                    Dismiss();
                }

                if (isDismissed) {
                    lifeTime -= Time.deltaTime;
                    if (lifeTime <= 0) {
                        transform.gameObject.SetActive(false);
                    }
                }
            }
        }

        public void Reset() {
            transform.localPosition = Vector3.zero;
            timeOnScreen = displayDuration;
            isDismissed = false;

            tween?.Kill();
            tween = null;
        }
    }
}
