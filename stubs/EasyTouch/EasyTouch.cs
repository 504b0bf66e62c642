// Stand-in for HedgehogTeam.EasyTouch: Gesture and the touch events. A tap on the Input stand-in (Host.Tap) raises
// them each frame, with the object that Camera.main sees under the finger on the Default layer (EasyTouch's default
// pickable layer) as the picked object.
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public int fingerIndex;
        public Vector2 position;
        public bool isOverGui;
        public GameObject pickedObject;

        /// <summary>The object under the finger; the host sets pickedObject, as EasyTouch's raycast would.</summary>
        public GameObject GetCurrentPickedObject(bool isTwoFinger = false) => pickedObject;
    }

    public static class EasyTouch
    {
        public delegate void TouchDownHandler(Gesture gesture);
        public delegate void TouchUpHandler(Gesture gesture);
        public delegate void UIElementTouchUpHandler(Gesture gesture);

        public static event TouchDownHandler On_TouchDown;
        public static event TouchUpHandler On_TouchUp;
        public static event UIElementTouchUpHandler On_UIElementTouchUp;

        private static readonly Dictionary<int, bool> fingerOverUI = new Dictionary<int, bool>();

        static EasyTouch()
        {
            Host.OnFrame += () =>
            {
                if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0)) return;
                var camera = Camera.main;
                var gesture = new Gesture { position = Input.mousePosition };
                if (camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out var hit, float.PositiveInfinity, 1))
                {
                    gesture.pickedObject = hit.collider.gameObject;
                }
                if (Input.GetMouseButtonDown(0)) RaiseTouchDown(gesture);
                else RaiseTouchUp(gesture);
            };
        }

        public static bool IsFingerOverUIElement(int fingerIndex) => fingerOverUI.TryGetValue(fingerIndex, out var over) && over;

        private static void RaiseTouchDown(Gesture gesture)
        {
            fingerOverUI[gesture.fingerIndex] = gesture.isOverGui;
            On_TouchDown?.Invoke(gesture);
        }

        /// <summary>A touch up over a UI element also raises On_UIElementTouchUp.</summary>
        private static void RaiseTouchUp(Gesture gesture)
        {
            fingerOverUI[gesture.fingerIndex] = gesture.isOverGui;
            On_TouchUp?.Invoke(gesture);
            if (gesture.isOverGui) On_UIElementTouchUp?.Invoke(gesture);
        }
    }
}
