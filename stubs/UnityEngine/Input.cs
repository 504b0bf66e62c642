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
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
