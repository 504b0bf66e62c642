// Stand-in for CommandLibrary: commands that run over time. A CommandDelegate, updated with deltaTime, returns whether it finished; a finished command leaves in deltaTime the time it did not use.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Playables;

namespace CommandLibrary
{
    public delegate bool CommandDelegate(ref double deltaTime);

    public static class Commands
    {
        public delegate Tween CommandDoTween();

        public static CommandDelegate Do(Action action) => (ref double deltaTime) =>
        {
            action();
            return true;
        };

        public static CommandDelegate WaitForSeconds(double duration)
        {
            var elapsed = 0.0;
            return (ref double deltaTime) =>
            {
                elapsed += deltaTime;
                deltaTime = Math.Max(0.0, elapsed - duration);
                return elapsed >= duration;
            };
        }

        /// <summary>Finishes when the condition holds, or after timeout seconds.</summary>
        public static CommandDelegate WaitForCondition(Func<bool> condition, double timeout)
        {
            var wait = WaitForSeconds(timeout);
            return (ref double deltaTime) => condition() || wait(ref deltaTime);
        }

        /// <summary>Runs the commands one after another; time one leaves goes to the next.</summary>
        public static CommandDelegate Sequence(params CommandDelegate[] commands)
        {
            var index = 0;
            return (ref double deltaTime) =>
            {
                for (; index < commands.Length; index++)
                {
                    if (!commands[index](ref deltaTime)) return false;
                }
                return true;
            };
        }

        /// <summary>Runs each command the coroutine yields to its end; a null yield waits one update.</summary>
        public static CommandDelegate Coroutine(Func<IEnumerator<CommandDelegate>> coroutine)
        {
            IEnumerator<CommandDelegate> routine = null;
            CommandDelegate current = null;
            return (ref double deltaTime) =>
            {
                routine ??= coroutine();
                while (true)
                {
                    if (current == null)
                    {
                        if (!routine.MoveNext()) return true;
                        current = routine.Current;
                        if (current == null) return false;
                    }
                    if (!current(ref deltaTime)) return false;
                    current = null;
                }
            };
        }

        /// <summary>Makes the tween when first updated and finishes once it has completed or been killed.</summary>
        public static CommandDelegate DOTween(CommandDoTween tweenMaker)
        {
            Tween tween = null;
            var made = false;
            return (ref double deltaTime) =>
            {
                if (!made)
                {
                    made = true;
                    tween = tweenMaker();
                }
                return tween == null || !tween.IsActive || tween.IsComplete;
            };
        }

        /// <summary>Plays the director and finishes when it stops playing.</summary>
        public static CommandDelegate DOTimeline(PlayableDirector director)
        {
            var started = false;
            return (ref double deltaTime) =>
            {
                if (!started)
                {
                    started = true;
                    director.Play();
                }
                return director == null || director.state != PlayState.Playing;
            };
        }
    }

    public class CommandQueue
    {
        private readonly Queue<CommandDelegate> commands = new Queue<CommandDelegate>();

        public void Enqueue(params CommandDelegate[] newCommands)
        {
            foreach (var command in newCommands) commands.Enqueue(command);
        }

        /// <summary>Updates the front command; when it finishes, the next one runs on the time left.</summary>
        public void Update(double deltaTime)
        {
            while (commands.Count > 0 && commands.Peek()(ref deltaTime))
            {
                commands.Dequeue();
            }
        }
    }
}
