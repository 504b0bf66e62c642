// Stand-in for DOTween's Tween, Tweener and Sequence: a tween reaches its end value over its duration on the frame loop, then runs OnComplete.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float elapsed;
        internal TweenCallback onComplete;
        private bool started;

        internal Tween(object target)
        {
            this.target = target;
            DOTween.Add(this);
        }

        internal bool IsActive { get; private set; } = true;
        internal bool IsComplete { get; private set; }
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        public abstract float Duration();

        /// <summary>
        /// Killing here only marks the tween inactive and never runs OnComplete; DOTween's Kill
        /// also takes a complete flag that jumps the tween to its end first.
        /// </summary>
        public void Kill() => IsActive = false;

        /// <summary>Moves to a time measured from the tween's start (its delay included).</summary>
        internal void Goto(float time)
        {
            if (!IsActive || IsComplete) return;
            if (TargetGone)
            {
                IsActive = false;
                return;
            }
            elapsed = Math.Min(time, delay + Duration());
            if (elapsed < delay) return;
            if (!started)
            {
                started = true;
                Start();
            }
            var duration = Duration();
            Apply(duration <= 0f ? 1f : (elapsed - delay) / duration);
            if (elapsed < delay + duration) return;
            IsComplete = true;
            onComplete?.Invoke();
            IsActive = false;
        }

        internal void Update(float deltaTime) => Goto(elapsed + deltaTime);

        private protected virtual void Start() { }

        private protected abstract void Apply(float progress);
    }

    public class Tweener : Tween
    {
        private readonly float duration;
        private readonly Func<Action<float>> begin;
        private Action<float> apply;

        /// <summary>begin reads the start value when the tween starts and gives the setter for a progress of 0..1.</summary>
        internal Tweener(object target, float duration, Func<Action<float>> begin) : base(target)
        {
            this.duration = duration;
            this.begin = begin;
        }

        public override float Duration() => duration;

        private protected override void Start() => apply = begin();

        // DOTween's default ease, OutQuad.
        private protected override void Apply(float progress) => apply(1f - (1f - progress) * (1f - progress));
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        private float lastPosition;
        private float duration;
        private float applied = -1f;

        internal Sequence() : base(null) { }

        public override float Duration() => duration;

        public Sequence Append(Tween tween) => Insert(duration, tween);

        public Sequence Join(Tween tween) => Insert(lastPosition, tween);

        private Sequence Insert(float atPosition, Tween tween)
        {
            DOTween.Remove(tween);
            lastPosition = atPosition;
            items.Add((atPosition, tween, null));
            duration = Math.Max(duration, atPosition + tween.delay + tween.Duration());
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            lastPosition = duration;
            items.Add((duration, null, callback));
            return this;
        }

        /// <summary>Brings every item up to the sequence's time, in the order they were added.</summary>
        private protected override void Apply(float progress)
        {
            var time = progress * duration;
            foreach (var (at, tween, callback) in items.ToArray())
            {
                if (time < at) continue;
                if (tween != null) tween.Goto(time - at);
                else if (at > applied) callback();
            }
            applied = time;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        /// <summary>Tweens play as soon as they are made.</summary>
        public static T Play<T>(this T tween) where T : Tween => tween;
    }
}
