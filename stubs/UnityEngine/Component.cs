// Stand-in for Unity's UnityEngine API: Component, a part attached to a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;
        internal bool awoken;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }

        internal void Attach(GameObject go)
        {
            owner = go;
            go.components.Add(this);
            Host.Register(this);
        }

        internal void SetOwner(GameObject go) => owner = go;

        internal virtual void OnEngineEnable(bool on) { }

        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform here destroys its whole GameObject; Unity refuses to destroy
            // a Transform and logs an error instead.
            if (this is Transform) { owner.DestroyNow(); return; }
            Lifecycle.DestroyComponent(this);
        }
    }
}
