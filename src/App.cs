using MIVENOR.MPP.Managers;
using UniRx;
using UnityEngine;

/// <summary>
/// The start of the game: logs in and loads every collection (the server's Database converts an
/// old save and clears obsolete files first).
/// </summary>
[CreateAssetMenu(menuName = "Systems/App")]
public class App : ScriptableObject
{
    [System.NonSerialized]
    private readonly BoolReactiveProperty isLoaded = new BoolReactiveProperty(false);

    /// <summary>
    /// Turns true once the login and every load have finished.
    /// </summary>
    public IReadOnlyReactiveProperty<bool> IsLoaded => isLoaded;

    public void Init()
    {
        // Boot wakes first: the login waits one frame, so that the rest of the boot scene (the
        // SpawnManager, whose spawn data is loaded with the collections) is awake. The splash
        // shows the pool filling, and hides once everything has loaded. The Google Play sign-in is
        // tried before the server login, which goes on whether or not it signed in.
        Observable.TimerFrame(1)
            .ContinueWith(_ => Singleton<PoolManager>.Instance.InstantiatePool())
            .ContinueWith(_ => Singleton<GPGSManager>.Instance.Login())
            .ContinueWith(_ => Boot.Instance.GameStore.LoginAndLoadDb())
            .Subscribe(_ =>
            {
                isLoaded.Value = true;
                Splash.Instance.LoadCompleted();
            }, Debug.LogException);
    }

    /// <summary>
    /// Writes the options kept in PlayerPrefs to disk.
    /// </summary>
    public void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }
}
