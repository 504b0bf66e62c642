// Stand-in for UniRx's main-thread schedulers: virtual clocks that UnityEngine.Host's frame loop advances (game seconds, and frames).
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;

namespace UniRx
{
    internal sealed class FrameClock : VirtualTimeScheduler<double, double>
    {
        private static FrameClock time = new FrameClock(() => UnityEngine.Time.time, false);
        private static FrameClock frames = new FrameClock(() => UnityEngine.Time.frameCount, true);

        static FrameClock()
        {
            UnityEngine.Host.OnFrame += () =>
            {
                frames.Tick();
                time.Tick();
            };
            UnityEngine.Host.OnReset += () =>
            {
                time = new FrameClock(() => UnityEngine.Time.time, false);
                frames = new FrameClock(() => UnityEngine.Time.frameCount, true);
            };
        }

        /// <summary>Scaled game time (Time.time), in seconds.</summary>
        public static IScheduler Time => time;

        /// <summary>Time.frameCount: a TimeSpan of n ticks is n frames.</summary>
        public static IScheduler Frames => frames;

        public static TimeSpan FrameSpan(int frameCount) => TimeSpan.FromTicks(Math.Max(0, frameCount));

        private readonly Func<double> now;
        private readonly bool countsFrames;

        private FrameClock(Func<double> now, bool countsFrames) : base(now(), Comparer<double>.Default)
        {
            this.now = now;
            this.countsFrames = countsFrames;
        }

        private void Tick()
        {
            var target = now();
            if (target > Clock && !IsEnabled) AdvanceTo(target);
        }

        // Work scheduled between frames counts from the current frame's time; work scheduled by due work counts from its due time.
        private double Current(double absolute) => IsEnabled ? absolute : Math.Max(absolute, now());

        protected override double Add(double absolute, double relative) => Current(absolute) + relative;

        protected override DateTimeOffset ToDateTimeOffset(double absolute) => DateTimeOffset.UnixEpoch.AddSeconds(Current(absolute));

        protected override double ToRelative(TimeSpan timeSpan) => countsFrames ? timeSpan.Ticks : timeSpan.TotalSeconds;
    }
}
