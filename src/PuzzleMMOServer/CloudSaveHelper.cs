/*
 * Observable load and save of named byte files. Each call first opens the file's metadata, then
 * chains a read or write on it. Null metadata short-circuits to a null byte array or a plain Unit.
 */
using System;
using GooglePlayGames.BasicApi.SavedGame;
using UniRx;
using UnityEngine;

namespace PuzzleMMOServer
{
    public class CloudSaveHelper
    {
        private static IObservable<ISavedGameMetadata> OpenSavedGameFile(string filename)
        {
            // Emits a single null for any filename, so every load yields null and every save emits
            // Unit without writing.
            return Observable.Return<ISavedGameMetadata>(null);
        }

        private static IObservable<byte[]> ReadGameFileObservable(ISavedGameMetadata metadata)
        {
            if (metadata == null)
            {
                return Observable.Return<byte[]>(null);
            }
            return Observable.Create<byte[]>(obs =>
            {

                // Emits null and then completes, the same shape as the null-metadata branch.
                obs.OnNext(null);
                obs.OnCompleted();
                return Disposable.Empty;
            });
        }

        private static IObservable<Unit> WriteGameFileObservable(ISavedGameMetadata metadata, byte[] savedData)
        {
            if (metadata == null)
            {
                return Observable.ReturnUnit();
            }
            return Observable.Create<Unit>(obs =>
            {

                obs.OnNext(Unit.Default);
                obs.OnCompleted();
                return Disposable.Empty;
            });
        }


        public static IObservable<byte[]> LoadGameFile(string filename)
        {
            // DoOnError only logs the error with the filename; the error still reaches the
            // subscriber. SaveGameFile has no such logging.
            return OpenSavedGameFile(filename).ContinueWith(ReadGameFileObservable).DoOnError(err =>
            {
                Debug.LogError(err.Message + " " + filename);
            });
        }

        public static IObservable<Unit> SaveGameFile(string filename, byte[] data)
        {
            return OpenSavedGameFile(filename).ContinueWith(metadata => WriteGameFileObservable(metadata, data));
        }
    }
}
