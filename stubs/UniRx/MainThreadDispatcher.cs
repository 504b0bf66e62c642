// Stand-in for UniRx's MainThreadDispatcher: a hidden behaviour that runs coroutines for Observable.FromCoroutine.
using System;
using System.Collections;

namespace UniRx
{
    public sealed class MainThreadDispatcher : UnityEngine.MonoBehaviour
    {
        private static MainThreadDispatcher instance;

        /// <summary>Starts the coroutine; disposing the result stops it.</summary>
        public static IDisposable SendStartCoroutine(IEnumerator routine)
        {
            if (instance == null)
            {
                var host = new UnityEngine.GameObject("MainThreadDispatcher");
                instance = host.AddComponent<MainThreadDispatcher>();
            }
            var dispatcher = instance;
            var coroutine = dispatcher.StartCoroutine(routine);
            return Disposable.Create(() =>
            {
                if (dispatcher != null) dispatcher.StopCoroutine(coroutine);
            });
        }
    }
}
