using UnityEngine;

public static class VersionUtility
{
    /// <summary>
    /// The version the build was made with, as shown to the player.
    /// </summary>
    public static string GetVersion()
    {
        return Application.version;
    }
}
