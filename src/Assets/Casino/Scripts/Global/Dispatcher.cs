/*
 * Queues actions added through Invoke and runs them in Update, once per frame, on the object's own
 * frame loop. The pending list is guarded by a lock, so adding and the copy-and-clear in
 * InvokePending can't interleave. Awake points the static Instance at the latest dispatcher and
 * keeps it across scene loads. Update drains the queue through Instance, not through this.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Casino.Scripts.Global
{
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
            // Pairs with the lock in InvokePending, so an action added mid-drain lands in the
            // fresh list rather than in the copy.
            lock (_lock)
            {
                Debug.Log("Adding action..." + fn);
                pending.Add(fn);
            }
        }

        public void InvokePending()
        {
            List<Action> actions;
            lock (_lock)
            {
                // With nothing queued, the frame returns here without copying or logging.
                if (pending.Count == 0)
                {
                    return;
                }
                // Taken off the list before they run, so an action may queue another one (it runs
                // next frame).
                actions = new List<Action>(pending);
                pending.Clear();
            }
            Debug.Log("Invoke Pending");
            foreach (Action a in actions)
            {
                Debug.Log("Invoke Pending:" + a);
                // One that throws is reported and the rest still run; none runs again.
                try
                {
                    a.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
