// Stand-in for CommandLibrary: commands that run over time. A CommandDelegate, updated with deltaTime, returns whether it finished.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Playables;

namespace CommandLibrary
{
    public delegate bool CommandDelegate(float deltaTime);

    public static class Commands
    {
        public delegate Tween CommandDoTween();

        public static CommandDelegate Do(Action action) => deltaTime =>
        {
            action();
            return true;
        };

        public static CommandDelegate WaitForSeconds(float seconds)
        {
            var elapsed = 0f;
            return deltaTime => (elapsed += deltaTime) >= seconds;
        }

        /// <summary>Finishes when the condition holds or after timeout seconds.</summary>
        public static CommandDelegate WaitForCondition(Func<bool> condition, float timeout)
        {
            var elapsed = 0f;
            return deltaTime => condition() || (elapsed += deltaTime) >= timeout;
        }

        /// <summary>Runs the commands one after another; one that finishes hands on to the next in the same update.</summary>
        public static CommandDelegate Sequence(params CommandDelegate[] commands)
        {
            var index = 0;
            return deltaTime =>
            {
                for (; index < commands.Length; index++, deltaTime = 0f)
                {
                    if (!commands[index](deltaTime)) return false;
                }
                return true;
            };
        }

        /// <summary>Runs the commands that the coroutine yields, each to its end; a null yield waits one update.</summary>
        public static CommandDelegate Coroutine(Func<IEnumerator<CommandDelegate>> coroutine)
        {
            IEnumerator<CommandDelegate> routine = null;
            CommandDelegate current = null;
            return deltaTime =>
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
                    if (!current(deltaTime)) return false;
                    current = null;
                    deltaTime = 0f;
                }
            };
        }

        /// <summary>Makes the tween when first updated and finishes when it has completed or been killed.</summary>
        public static CommandDelegate DOTween(CommandDoTween tweenMaker)
        {
            Tween tween = null;
            return deltaTime =>
            {
                tween ??= tweenMaker();
                return tween == null || !tween.IsActive || tween.IsComplete;
            };
        }

        /// <summary>Plays the director and finishes when it stops playing.</summary>
        public static CommandDelegate DOTimeline(PlayableDirector director)
        {
            var started = false;
            return deltaTime =>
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

        /// <summary>Updates the front command; when it finishes the next one starts in the same update.</summary>
        public void Update(float deltaTime)
        {
            while (commands.Count > 0)
            {
                if (!commands.Peek()(deltaTime)) return;
                commands.Dequeue();
                deltaTime = 0f;
            }
        }
    }
}
