// Stand-in for Unity's UnityEngine API: GameObject, the holder of components in a hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        private bool active = true;
        private string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t.Attach(this);
            Host.Register(this);
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
            Host.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        public int layer { get; set; }
        public string tag { get => tagName; set => tagName = value; }

        public bool CompareTag(string tag) => tagName == tag;

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Lifecycle.Snapshot(this);
            active = value;
            Lifecycle.Apply(before);
        }

        internal void SetActiveSilently(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            if (componentType == typeof(RectTransform))
            {
                if (transform is RectTransform existing) return existing;
                var rt = new RectTransform();
                rt.ReplaceTransform(transform);
                return rt;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (rt != null && GetComponent(rt) is null) AddComponent(rt);
                }
            }
            if (activeInHierarchy) Lifecycle.Activate(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false) => InParents(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => InParents(typeof(T), includeInactive).Cast<T>().ToArray();

        private IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (Transform child in transform.children.ToArray())
            {
                foreach (var c in child.gameObject.InChildren(type, includeInactive)) yield return c;
            }
        }

        private IEnumerable<Component> InParents(Type type, bool includeInactive)
        {
            for (var t = transform; !(t is null); t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.GetComponents(type)) yield return c;
            }
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray()) Lifecycle.Send(c, methodName, value);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in GetComponentsInChildren<MonoBehaviour>(true)) Lifecycle.Send(c, methodName, parameter);
        }

        public static GameObject Find(string name) => Host.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && (name.Contains("/") ? Path(g).EndsWith(name.TrimStart('/')) : g.name == name));
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        private static string Path(GameObject g) => g.transform.parent is null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Lifecycle.DestroyGameObject(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
