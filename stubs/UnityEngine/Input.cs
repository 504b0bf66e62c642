// Stand-in for Unity's UnityEngine API: Input, fed by Host.Tap and Host.PressKey.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static int tapStage;
        private static readonly HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 ever reports, driven by QueueTap rather than a device: the first NextFrame
        /// after a tap gives the down frame, the next one the up frame.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && tapStage == 2;
        public static bool GetMouseButtonUp(int button) => button == 0 && tapStage == 3;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyDown(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && keysDown.Contains(k);

        internal static void QueueTap(Vector2 position)
        {
            mousePosition = position;
            tapStage = 1;
        }

        internal static void QueueKey(KeyCode key) => queuedKeys.Add(key);

        internal static void Reset()
        {
            tapStage = 0;
            queuedKeys.Clear();
            keysDown.Clear();
        }

        internal static void NextFrame()
        {
            tapStage = tapStage == 0 || tapStage == 3 ? 0 : tapStage + 1;
            keysDown.Clear();
            keysDown.UnionWith(queuedKeys);
            queuedKeys.Clear();
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        F9
    }
}
