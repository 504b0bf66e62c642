// Stand-in for the pointer trigger of UniRx.Triggers: streams of pointer down, up, click and long press (held for longPressTime).
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [SerializeField] private float longPressTime = 0.5f;

        private readonly Subject<PointerEventData> down = new Subject<PointerEventData>();
        private readonly Subject<PointerEventData> up = new Subject<PointerEventData>();
        private readonly Subject<PointerEventData> click = new Subject<PointerEventData>();
        private readonly Subject<PointerEventData> longPress = new Subject<PointerEventData>();
        private PointerEventData pressed;
        private float pressedAt;
        private bool longPressed;

        public IObservable<PointerEventData> OnPointerDownAsObservable() => down;
        public IObservable<PointerEventData> OnPointerUpAsObservable() => up;
        public IObservable<PointerEventData> OnClickAsObservable() => click;
        public IObservable<PointerEventData> OnLongPressAsObservable() => longPress;

        public void OnPointerDown(PointerEventData eventData)
        {
            pressed = eventData;
            pressedAt = Time.unscaledTime;
            longPressed = false;
            down.OnNext(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            pressed = null;
            up.OnNext(eventData);
        }

        /// <summary>A press that became a long press is not also a click.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!longPressed) click.OnNext(eventData);
        }

        private void Update()
        {
            if (pressed == null || longPressed || Time.unscaledTime - pressedAt < longPressTime) return;
            longPressed = true;
            longPress.OnNext(pressed);
        }

        private void OnDisable() => pressed = null;
    }
}
