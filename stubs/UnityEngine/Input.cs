// Stand-in for Unity's UnityEngine API: Input, fed by Host.Tap. The host has no keyboard: no key is ever down.

namespace UnityEngine
{
    public static class Input
    {
        private static int tapStage;

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && tapStage == 2;
        public static bool GetMouseButtonUp(int button) => button == 0 && tapStage == 3;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyDown(string name) => false;

        internal static void QueueTap(Vector2 position)
        {
            mousePosition = position;
            tapStage = 1;
        }

        internal static void Reset()
        {
            tapStage = 0;
        }

        internal static void NextFrame()
        {
            tapStage = tapStage == 0 || tapStage == 3 ? 0 : tapStage + 1;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }
}
