// Stand-in for Unity's UnityEngine API: Animator (keeps the triggers set on it) and AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void SetTrigger(int id) => parameters[id] = true;
    }

    /// <summary>Holds no key (no asset gives it one here), so it evaluates to 0 everywhere.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public float Evaluate(float time) => 0f;
    }
}
