using GooglePlayGames.BasicApi;

#if UNITY_ANDROID
public interface IAchievement
{
	long StartTime { get; }
	// Summary:
	//     Gets the timestamp when the achievement was last updated (in UTC, Unix time).
	long LastUpdateTime { get; }
	// Summary:
	//     Gets the time at which this achievement expires (in UTC, Unix time). If it does
	//     not expire, this returns 0 (not -1) for comptability with the native code.
	long ExpiryTime { get; }
	int Level { get;  }
	int Progress { get; }
}
#endif
