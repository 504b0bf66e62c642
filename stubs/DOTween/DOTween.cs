// Stand-in for DOTween's DOTween class and shortcut extensions: every live tween advances by Time.deltaTime each frame (UnityEngine.Host.OnFrame).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Host.OnFrame += () => Update(Time.deltaTime);
            Host.OnReset += tweens.Clear;
        }

        private sealed class Init_ : IDOTweenInit
        {
            /// <summary>
            /// The capacities are ignored here, while DOTween uses them to set how many tweeners
            /// and sequences it makes room for.
            /// </summary>
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity) => this;
        }

        public static IDOTweenInit Init() => new Init_();

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            new Tweener(null, duration, () =>
            {
                var start = getter();
                return p => setter(start + (endValue - start) * p);
            });

        /// <summary>Steps only tweens set to UpdateType.Manual; none are, so every tween runs on the frame loop instead.</summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime) { }

        internal static void Add(Tween tween) => tweens.Add(tween);

        internal static void Remove(Tween tween) => tweens.Remove(tween);

        internal static int Kill(object target)
        {
            foreach (var tween in tweens) if (ReferenceEquals(tween.target, target)) tween.Kill();
            return tweens.RemoveAll(t => !t.IsActive);
        }

        private static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.IsActive) tween.Update(deltaTime);
            }
            tweens.RemoveAll(t => !t.IsActive);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.localPosition;
                return p => target.localPosition = start + (endValue - start) * p;
            });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.localPosition.y;
                return p =>
                {
                    var position = target.localPosition;
                    position.y = start + (endValue - start) * p;
                    target.localPosition = position;
                };
            });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.localScale;
                return p => target.localScale = start + (endValue - start) * p;
            });

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.alpha;
                return p => target.alpha = start + (endValue - start) * p;
            });

        /// <summary>Kills the tweens that target this component (not those nested in a sequence).</summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);
    }
}
