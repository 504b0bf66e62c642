// Stand-in for Unity's UnityEngine API: small helpers (ISerializationCallbackReceiver, ColorUtility, ScreenCapture).
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}{c.a:X2}";
        }
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename, int superSize = 1) => Debug.Log("Screenshot: " + filename);
    }
}
