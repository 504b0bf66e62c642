// Stand-in for Unity's UnityEngine API: internal message dispatch (Awake, OnEnable, …) used by the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, bool), MethodInfo> Cache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, bool withArg = false)
        {
            lock (Cache)
            {
                if (Cache.TryGetValue((type, name, withArg), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == (withArg ? 1 : 0))
                        ?? (withArg ? null : t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && x.GetParameters().All(p => p.IsOptional)));
                }
                Cache[(type, name, withArg)] = m;
                return m;
            }
        }

        internal static bool Has(Object target, string name) => Find(target.GetType(), name) != null;

        internal static object Call(Object target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length == 1);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) return m.Invoke(target, null);
                return m.Invoke(target, ps.Length == args.Length ? args : ps.Select(p => p.DefaultValue).ToArray());
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        internal static object Send(Object target, string name, object value)
        {
            var m = value == null ? Find(target.GetType(), name) ?? Find(target.GetType(), name, true) : Find(target.GetType(), name, true);
            if (m == null) return null;
            return Call(target, name, m.GetParameters().Length == 1 ? new[] { value } : Array.Empty<object>());
        }

        internal static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Call(c, "Awake");
            }
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!(c is Behaviour b) || b.enabled) SetEnabled(c, true);
        }

        internal static void SetEnabled(Component c, bool on)
        {
            if (c is MonoBehaviour mb)
            {
                if (on && !mb.started) Host.QueueStart(mb);
                Call(c, on ? "OnEnable" : "OnDisable");
            }
            c.OnEngineEnable(on);
        }

        internal static List<(GameObject, bool)> Snapshot(GameObject root)
        {
            var list = new List<(GameObject, bool)>();
            void Walk(Transform t)
            {
                list.Add((t.gameObject, t.gameObject.activeInHierarchy));
                foreach (var c in t.children) Walk(c);
            }
            Walk(root.transform);
            return list;
        }

        internal static void Apply(List<(GameObject, bool)> before)
        {
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (was == now || go.destroyed) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (now)
                    {
                        if (!go.activeInHierarchy) break;
                        Activate(c);
                        continue;
                    }
                    if (c.awoken && (!(c is Behaviour b) || b.enabled)) SetEnabled(c, false);
                    if (c is MonoBehaviour mb) Host.StopCoroutines(mb, r => true);
                }
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            var all = Snapshot(go).Select(x => x.Item1).ToList();
            foreach (var g in all)
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray())
                {
                    if (c.awoken && !c.destroyed && (!(c is Behaviour b) || b.enabled)) SetEnabled(c, false);
                }
            }
            foreach (var g in all)
            {
                foreach (var c in g.components.ToArray()) Finish(c);
                g.destroyed = true;
                Host.Unregister(g);
            }
            go.transform.parent?.children.Remove(go.transform);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.awoken && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) SetEnabled(c, false);
            Finish(c);
            c.gameObject.components.Remove(c);
        }

        private static void Finish(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (c.awoken) Call(c, "OnDestroy");
                Host.StopCoroutines(mb, r => true);
                Host.CancelInvoke(mb, null);
            }
            c.destroyed = true;
            Host.Unregister(c);
        }
    }
}
