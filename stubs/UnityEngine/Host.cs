// Stand-in for Unity's UnityEngine API: Host, the player loop that the example and the tests drive.
//
// Host.Frame() runs one frame: Time advances by 1/30 s (scaled by Time.timeScale);
// pending Start calls run (once, for behaviours enabled since); trigger colliders get OnTriggerEnter/Stay/Exit
// from bounds overlaps; then Update, the OnFrame hooks, coroutines, due Invoke calls, LateUpdate,
// WaitForEndOfFrame coroutines, and last the pending Destroys.
// Host.Frames(n) runs n frames. Host.RunUntil(condition, maxFrames) runs frames until condition holds
// (checked before each frame) and returns whether it held. Host.Reset() destroys every object, clears the
// registry, coroutines and invokes, resets Time, Input, PlayerPrefs' cache and Application's quit state
// and handlers, then raises OnReset.
// Host.Pause(paused) sends OnApplicationPause to live behaviours (a pause also saves PlayerPrefs, as Quit does).
// Input: Host.Tap(screenPosition) presses mouse button 0 there in the next frame and releases it the frame
// after; Host.PressKey(key) holds a key down for the next frame.
// Other stand-ins tick themselves by adding a handler to Host.OnFrame (raised once per frame, after Update)
// and drop their state by adding one to Host.OnReset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<Object> objects = new List<Object>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        private static bool inEndOfFrame;

        /// <summary>Raised once per frame after Update, for stand-ins that tick on the frame loop.</summary>
        public static event Action OnFrame;

        /// <summary>Raised by Reset after everything is destroyed, for stand-ins that hold state.</summary>
        public static event Action OnReset;

        public static void Frame()
        {
            Time.Advance();
            Input.NextFrame();
            RunStarts();
            Physics.Simulate();
            ForEachLive("Update");
            foreach (var tick in OnFrame?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    ((Action)tick)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            RunCoroutines(false);
            RunInvokes();
            ForEachLive("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void Tap(Vector2 screenPosition) => Input.QueueTap(screenPosition);

        public static void PressKey(KeyCode key) => Input.QueueKey(key);

        public static void Pause(bool paused)
        {
            foreach (var b in LiveBehaviours()) Lifecycle.Call(b, "OnApplicationPause", paused);
            if (paused) PlayerPrefs.Save();
        }

        public static void Reset()
        {
            foreach (var g in objects.OfType<GameObject>().Where(g => g.transform.parent is null).ToArray()) g.DestroyNow();
            foreach (var o in objects.ToArray()) o.DestroyNow();
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Time.Reset();
            Application.ResetState();
            PlayerPrefs.Reset();
            Physics.Reset();
            Input.Reset();
            OnReset?.Invoke();
        }

        internal static void Register(Object o)
        {
            objects.Add(o);
            if (o is MonoBehaviour mb) behaviours.Add(mb);
        }

        internal static void Unregister(Object o)
        {
            objects.Remove(o);
            if (o is MonoBehaviour mb) behaviours.Remove(mb);
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.OfType<GameObject>().Where(g => !g.destroyed).ToArray();

        internal static IEnumerable<MonoBehaviour> LiveBehaviours() => behaviours.Where(b => b.isActiveAndEnabled && b.awoken).ToArray();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive) =>
            objects.Where(o => type.IsInstanceOfType(o) && !o.destroyed
                && (includeInactive || !(o is Component c) || c.gameObject.activeInHierarchy)
                && (includeInactive || !(o is GameObject g) || g.activeInHierarchy)).ToArray();

        internal static void QueueStart(MonoBehaviour mb) => pendingStart.Add(mb);

        private static void RunStarts()
        {
            for (int i = 0; i < pendingStart.Count; i++)
            {
                var mb = pendingStart[i];
                if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                if (Lifecycle.Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
            }
            pendingStart.Clear();
        }

        private static void ForEachLive(string message)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled && Lifecycle.Has(b, message)) Lifecycle.Call(b, message);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => destroys.Add((obj, Time.time + delay));

        private static void RunDestroys()
        {
            var due = destroys.Where(d => d.time <= Time.time).ToArray();
            destroys.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) d.obj.DestroyNow();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines.Where(c => ReferenceEquals(c.owner, owner) && match(c)).ToArray()) Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        private static void Step(Coroutine c)
        {
            c.wait = null;
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    Finish(c);
                    foreach (var w in coroutines.Where(w => w.wait == c).ToArray()) Step(w);
                    return;
                }
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (y is Coroutine other && other.done) continue;
                if (y is AsyncOperation op && op.isDone) continue;
                c.wait = y;
                c.waitFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) c.waitUntil = Time.time + ws.seconds;
                if (y is WaitForEndOfFrame && inEndOfFrame) c.waitFrame = Time.frameCount + 1;
                else if (y is WaitForEndOfFrame) c.waitFrame = Time.frameCount;
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && Time.frameCount >= c.waitFrame;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WaitForSeconds _: return !endOfFrame && Time.frameCount >= c.waitFrame && Time.time >= c.waitUntil;
                default: return !endOfFrame && Time.frameCount >= c.waitFrame;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            inEndOfFrame = endOfFrame;
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !Ready(c, endOfFrame)) continue;
                // A coroutine is finished here only once its owner is destroyed, and this loop
                // does not check whether the owner's object is still active, whereas Unity also
                // stops a behaviour's coroutines when its GameObject is deactivated.
                if (c.owner.destroyed) { Finish(c); continue; }
                Step(c);
            }
            inEndOfFrame = false;
        }

        private sealed class InvokeCall
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay) =>
            invokes.Add(new InvokeCall { target = target, method = method, time = Time.time + delay });

        internal static void CancelInvoke(MonoBehaviour target, string method) =>
            invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));

        private static void RunInvokes()
        {
            foreach (var call in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                if (!invokes.Contains(call)) continue;
                invokes.Remove(call);
                if (call.target.destroyed) continue;
                Lifecycle.Call(call.target, call.method);
            }
        }
    }
}
