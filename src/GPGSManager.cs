/*
 * Sets up Google Play Games as the active social platform on Awake and offers sign-in as an
 * observable. Login completes at once when a user is already signed in. Otherwise it starts
 * authentication on subscription and emits once when the callback returns, whether or not sign-in
 * succeeded.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UniRx;
using UnityEngine;

public class GPGSManager : Singleton<GPGSManager>
{
  private ISavedGameClient savedGameClient;

  private void Awake()
  {
    base.Awake();
    // Activation runs with a default client configuration. Activate makes Play Games the platform
    // behind Social, which Login relies on.
    PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder()
        .Build());
    PlayGamesPlatform.Activate();
  }

  public IObservable<Unit> Login()
  {
    if (Social.localUser.authenticated) return Observable.ReturnUnit();
    // The observable is cold: each subscription calls Authenticate again, and disposing it does
    // not cancel a pending sign-in.
    return Observable.Create<Unit>(obs =>
                                   {
                                     Social.localUser.Authenticate((isSuccess, errorMessage) =>
                                                                   {
                                                                     //Use this for logging purpose
                                                                     Debug.Log("``Google Play Authenticated, " +
                                                                     "error message : " + errorMessage + ", " +
                                                                     "isSuccess: " + isSuccess);

                                                                     //Only logs if authentication error occured
                                                                     if (!string.IsNullOrEmpty(errorMessage))
                                                                       Debug.LogError(errorMessage);

                                                                     // This emits on failure too, so callers must read
                                                                     // Social.localUser.authenticated to learn the
                                                                     // outcome.
                                                                     obs.OnNext(Unit.Default);
                                                                     obs.OnCompleted();
                                                                   });
                                     return Disposable.Empty;
                                   });
  }
}
