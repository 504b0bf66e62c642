// Stand-in for Unity's renderer: ScreenCapture. It draws nothing and writes no file; it only logs the file
// name it was asked for.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename, int superSize = 1) => Debug.Log("Screenshot: " + filename);
    }
}
