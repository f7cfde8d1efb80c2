using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Casino.Scripts.Global
{
    /// <summary>
    /// Runs actions queued from any thread on the Unity main thread, once per frame in Update.
    /// </summary>
    public class Dispatcher : MonoBehaviour
    {
        private List<Action> pending = new List<Action>();
        private object _lock = new object();

        public static Dispatcher Instance
        {
            get { return instance; }
        }

        private static Dispatcher instance = null;

        private void Awake()
        {
            instance = this;
            DontDestroyOnLoad(this);
        }

        void Start()
        {

        }

        void Update()
        {
            Instance.InvokePending();
        }

        public void Invoke(Action fn)
        {
            lock (_lock)
            {
                Debug.Log("Adding action..." + fn);
                pending.Add(fn);
            }
        }

        public void InvokePending()
        {
            lock (_lock)
            {
                if (pending.Count == 0)
                {
                    return;
                }
                Debug.Log("Invoke Pending");
                // Actions run while the lock is held, so one that calls Invoke on this same thread
                // adds to the list mid-loop, which throws.
                foreach (Action a in pending)
                {
                    Debug.Log("Invoke Pending:" + a);
                    a.Invoke();
                }
                // Cleared only after every action ran; if one throws, all are kept and run again
                // next frame.
                pending.Clear();
            }
        }
    }
}
