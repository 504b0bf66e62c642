// Stand-in for UniRx's MainThreadDispatcher: a hidden behaviour that runs coroutines for Observable.FromCoroutine.
using System.Collections;

namespace UniRx
{
    public sealed class MainThreadDispatcher : UnityEngine.MonoBehaviour
    {
        private static MainThreadDispatcher instance;

        public static void SendStartCoroutine(IEnumerator routine)
        {
            if (instance == null)
            {
                var host = new UnityEngine.GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<MainThreadDispatcher>();
            }
            instance.StartCoroutine(routine);
        }
    }
}
