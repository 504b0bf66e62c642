using Sirenix.OdinInspector;
using UnityEngine;
using System.IO;

public class HighresScreenshot : MonoBehaviour
{
    private int screenshotCount;

    private void Update()
    {
        //In Windows: Win+PrtScr exports images in Pictures/Screenshots
        if (Input.GetKeyDown("f9"))
        {
            TakeScreenShot();
        }
    }

    [Button]
    private void TakeScreenShot()
    {
        // Always work even if take many screenshot in one frame.
        // Specify the number of times to super-sample, resulting
        // image is screen dimension multiplied (2,4,8)
        string filename;
        // Skips numbers already on disk in the working directory, since the count restarts at zero
        // each run.
        do
        {
            screenshotCount++;
            filename = "screenshot" + screenshotCount + ".png";
        } while (File.Exists(filename));

        // Factor 6 turns a 1920x1080 screen into an 11520x6480 image.
        ScreenCapture.CaptureScreenshot(filename, 6);
    }
}
