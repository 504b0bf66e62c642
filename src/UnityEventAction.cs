using System;
using UnityEngine.Events;

namespace Common.Dispatcher
{
    /// <summary>
    /// Raised with the action's type and the action each time the Dispatcher passes one on.
    /// </summary>
    [Serializable]
    public class UnityEventAction : UnityEvent<Type, IAction>
    {
    }
}
