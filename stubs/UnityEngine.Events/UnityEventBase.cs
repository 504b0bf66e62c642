// Stand-in for UnityEngine.Events.UnityEventBase: the listeners of a UnityEvent. Persistent calls (a target
// and the name of one of its public methods, as the inspector stores them) run first and are copied with the
// event on Instantiate; listeners added at run time are not.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null) listeners.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            listeners.RemoveAll(l => l.Equals(call));
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // Runs the persistent calls, then returns the run-time listeners to call. Listeners added or removed
        // meanwhile take effect from the next Invoke.
        protected Delegate[] Calls(params object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(args);
            return listeners.ToArray();
        }

        [Serializable]
        private class PersistentCall
        {
            [SerializeField] private Object m_Target;
            [SerializeField] private string m_MethodName;

            public void Invoke(object[] args)
            {
                if (m_Target == null) return;
                var methods = m_Target.GetType().GetMethods().Where(m => m.Name == m_MethodName).ToArray();
                var method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length)
                             ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                method?.Invoke(m_Target, method.GetParameters().Length == 0 ? null : args);
            }
        }
    }
}
