using System;
using System.Collections.Generic;
using UnityEngine;

namespace StarUtil
{
    /// <summary>
    /// A one-shot timer on game time: Register(duration, onComplete) calls onComplete once, when
    /// duration seconds have passed, or at once through CompleteRightNow. The timers run on a
    /// manager object of the current level, so loading another level drops the pending ones.
    /// </summary>
    public class Timer
    {
        private static TimerManager manager;

        private readonly float fireTime;
        private readonly Action onComplete;

        /// <summary>
        /// True once the callback has run, on time or through CompleteRightNow.
        /// </summary>
        public bool isDone { get; private set; }

        private Timer(float duration, Action onComplete)
        {
            this.fireTime = Time.time + duration;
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

        /// <summary>
        /// Runs the callback now rather than at its time; a done timer does nothing.
        /// </summary>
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

        private class TimerManager : MonoBehaviour
        {
            public readonly List<Timer> timers = new List<Timer>();

            void Update()
            {
                // A callback may register further timers; they wait for their own time.
                foreach (Timer timer in timers.ToArray())
                {
                    if (!timer.isDone && Time.time >= timer.fireTime)
                    {
                        timer.CompleteRightNow();
                    }
                }
                timers.RemoveAll(timer => timer.isDone);
            }
        }
    }
}
