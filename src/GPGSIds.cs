/// <summary>
/// Holds the Google Play Games identifier constant used for the leaderboard.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_leaderboards = "LEADERBOARD_ID_PLACEHOLDER";
}
