using System;
using System.Collections.Generic;
using UnityEngine;

namespace StarUtil
{
    /// <summary>
    /// A one-shot timer on game time: Register(duration, onComplete) calls onComplete once duration
    /// seconds have passed. The timers run on a "TimerManager" object of the current level, so the
    /// pending ones go with the level (their callbacks touch its objects). CompleteRightNow ends a
    /// timer early and calls its callback at once, e.g. when the player skips a win show.
    /// </summary>
    public class Timer
    {
        private static TimerManager manager;

        private readonly float duration;
        private readonly Action onComplete;
        private float elapsed;

        public bool isDone { get; private set; }

        private Timer(float duration, Action onComplete)
        {
            this.duration = duration;
            this.onComplete = onComplete;
        }

        public static Timer Register(float duration, Action onComplete)
        {
            if (manager == null)
            {
                manager = new GameObject("TimerManager").AddComponent<TimerManager>();
            }
            Timer timer = new Timer(duration, onComplete);
            manager.timers.Add(timer);
            return timer;
        }

        public void CompleteRightNow()
        {
            if (isDone)
            {
                return;
            }
            isDone = true;
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private void Tick(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed >= duration)
            {
                CompleteRightNow();
            }
        }

        private class TimerManager : MonoBehaviour
        {
            public readonly List<Timer> timers = new List<Timer>();

            void Update()
            {
                // A callback may register the next timer, so the list is walked as it was.
                foreach (Timer timer in timers.ToArray())
                {
                    timer.Tick(Time.deltaTime);
                }
                timers.RemoveAll(t => t.isDone);
            }
        }
    }
}
