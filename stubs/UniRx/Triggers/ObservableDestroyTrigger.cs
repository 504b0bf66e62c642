// Stand-in for UniRx.Triggers' ObservableDestroyTrigger: disposes what AddTo gave it when its game object is destroyed.
using System;

namespace UniRx.Triggers
{
    public sealed class ObservableDestroyTrigger : UnityEngine.MonoBehaviour
    {
        private readonly CompositeDisposable disposablesOnDestroy = new CompositeDisposable();

        public void AddDisposableOnDestroy(IDisposable disposable) => disposablesOnDestroy.Add(disposable);

        private void OnDestroy() => disposablesOnDestroy.Dispose();
    }
}
