// Stand-in for Unity's UnityEngine API: GameObject, the holder of components in a hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            new Transform().Attach(this);
            Host.Register(this);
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
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) => this.tag == tag;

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
                foreach (var rt in req.types)
                {
                    if (!rt.IsAbstract && typeof(Component).IsAssignableFrom(rt) && GetComponent(rt) is null) AddComponent(rt);
                }
            }
            if (activeInHierarchy) Lifecycle.Activate(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found) return found;
            }
            return default;
        }

        private IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in GetComponents<T>()) yield return c;
            foreach (var child in transform.children.ToArray())
            {
                foreach (var c in child.gameObject.InChildren<T>(includeInactive)) yield return c;
            }
        }

        public void SendMessage(string methodName, object value)
        {
            // No error is logged when no component has the method; Unity's SendMessage defaults to
            // RequireReceiver and logs an error in that case.
            foreach (var c in GetComponents<MonoBehaviour>()) Lifecycle.Send(c, methodName, value);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            foreach (var c in GetComponentsInChildren<MonoBehaviour>(true)) Lifecycle.Send(c, methodName, null);
        }

        /// <summary>
        /// A tag that matches nothing gives null in this stub; Unity throws for a tag that is not
        /// defined in its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Host.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Lifecycle.DestroyGameObject(this);
        }
    }

    public enum SendMessageOptions { DontRequireReceiver }
}
