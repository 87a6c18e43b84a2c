using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using PELVENIX.Async.Unity;
using Debug = UnityEngine.Debug;


namespace PELVENIX.Async
{
    /// <summary>
    /// Wall-clock timer. It ignores Time.timeScale and also counts time while the app is suspended.
    /// </summary>
    public class V3WaitForSeconds : V3YieldInstruction {

        private double pausedDuration;
        private bool isPaused;
        private DateTime endTime;

        public V3WaitForSeconds(float seconds) {
            ChangeRemainingTime(seconds);
        }

        /// <summary>
        /// Changes the time that this coroutine should wait in the future, as of right now.
        /// </summary>
        /// <param name="seconds"></param>
        public void ChangeRemainingTime(float seconds) {
            // While paused, the new value replaces the time left and is applied to the end time on
            // resume.
            if(isPaused) {
                pausedDuration = seconds;
            }
            else {
                endTime = DateTime.Now.AddSeconds(seconds);
            }
        }

        public bool Paused {
            get {
                return isPaused;
            }
            set {
                if(isPaused != value) {
                    isPaused = value;
                    if(isPaused) {
                        // The time left is frozen on pause and turned back into an end time on
                        // resume. It can be negative if the timer had already run out.
                        pausedDuration = (endTime - DateTime.Now).TotalSeconds;
                    }
                    else {
                        endTime = DateTime.Now.AddSeconds(pausedDuration);
                    }
                }
            }
        }

        #region V3YieldInstruction implementation

        public float SecondsRemaining {
            get {

                if(isPaused) return (float)pausedDuration;
                // Clamped at zero so an expired timer never reports negative time.
                return (float)Math.Max(0.0, (endTime - DateTime.Now).TotalSeconds);
            }
        }

        public bool Done() {
            if(isPaused) return pausedDuration <= 0;
            return DateTime.Now.CompareTo(this.endTime) >= 0;
        }

        #endregion
    }

    public class AsyncYield : V3YieldInstruction
    {
        private bool _isDone;
        public AsyncYield() { }

        public void SetDone()
        {
            _isDone = true;
        }

        public bool Done()
        {
            return _isDone;
        }
    }

    /// <summary>
    /// Done only when every item is done. An empty list counts as done straight away.
    /// </summary>
    public class YieldAll : V3YieldInstruction
    {
        private List<V3YieldInstruction> thingsToWaitFor;
        public YieldAll(params V3YieldInstruction[] thingsToWaitFor)
        {
            this.thingsToWaitFor = new List<V3YieldInstruction>(thingsToWaitFor);
        }

        public bool Done()
        {
            for (int i = 0; i < thingsToWaitFor.Count; i++)
            {
                if (!thingsToWaitFor[i].Done()) return false;
            }
            return true;
        }

        public void Clear()
        {
            thingsToWaitFor.Clear();
        }

        public void Add(V3YieldInstruction i)
        {
            thingsToWaitFor.Add(i);
        }
    }
    /// <summary>
    /// Done when any one item is done. An empty array is never done.
    /// </summary>
    public class YieldAny : V3YieldInstruction
    {
        V3YieldInstruction[] thingsToWaitFor;
        public YieldAny(params V3YieldInstruction[] thingsToWaitFor)
        {
            this.thingsToWaitFor = thingsToWaitFor;
        }

        public bool Done()
        {
            for(int i = 0; i < thingsToWaitFor.Length; i++)
            {
                if (thingsToWaitFor[i].Done()) return true;
            }
            return false;
        }
    }


    // This coroutine wrapper lets you track the run-time
    // state of an IEnumerator. Let's say you wanted
    // to wait for a non-return IEnumerator method to 
    // complete before some action, using lambda syntax
    // this is the only way to determine if the IEnumerator
    // has really returned.
    // 
    // It's smart enough to automatically convert Unity
    // coroutines into the native V3 coroutines.
    //
    // Usage: 
    // 
    //
    // IEnumerator func(){
    //   yield return MyPlugin.WaitForSomething();
    // }
    //
    // var c = new V3Coroutine(func(), "A Named Coroutine");
    // // .. Time passes
    // if(c.Done()) {
    //  // Actually finished, sorry.
    // } else {
    //  // Not done.
    // }
    public class V3Coroutine : V3YieldInstruction
    {
        public readonly string name;

        IEnumerator seq;
        V3YieldInstruction current;
        bool _isDone;

        public V3Coroutine(IEnumerator enumerator, string name = null)
        {
            this.name = name;
            seq = enumerator;

            // The first step runs eagerly inside the constructor, so code before the first yield
            // runs at construction.
            if (seq.MoveNext())
            {
                // A null yield waits for exactly one Update. Any other type throws.
                if (seq.Current != null &&
                    !(seq.Current is V3YieldInstruction) &&
                    !(seq.Current is AsyncOperation)) // Allow coroutines to yield on Unity's yield instructions / coroutines
                {
                    throw new Exception("Thread Scheduler only supports V3YieldInstructions and UnityEngine.AsyncOperations, not " + seq.Current.GetType());
                }
                else if (seq.Current is AsyncOperation)
                {
                    current = new UnityAsyncYield((AsyncOperation)seq.Current);
                }
                else
                {
                    current = (V3YieldInstruction)seq.Current;
                }                    
            }
            else
            {
                _isDone = true;
            }
        }

        /// <summary>
        /// Iterates the current function.
        /// </summary>
        /// <returns><c>true</c>, if current iteration is done, <c>false</c> otherwise.</returns>
        public bool Update()
        {
            // The sequence advances only once the current wait has finished, and at most one step
            // runs per call.
            if (current == null || current.Done())
            {
                if (!seq.MoveNext())
                    _isDone = true;
                else
                {
                    if (seq.Current != null &&
                        !(seq.Current is V3YieldInstruction) &&
                        !(seq.Current is AsyncOperation)) // Allow coroutines to yield on Unity's yield instructions / coroutines
                    {
                        throw new Exception("Thread Scheduler only supports V3YieldInstructions and UnityEngine.AsyncOperations, not " + seq.Current.GetType());
                    }
                    else if (seq.Current is AsyncOperation)
                    {
                        current = new UnityAsyncYield((AsyncOperation)seq.Current);
                    }
                    else
                    {
                        current = (V3YieldInstruction)seq.Current;
                    }
                }
            }
            return _isDone;
        }

        #region V3YieldInstruction implementation

        /// <summary>
        /// Determines if this coroutine is done.
        /// </summary>
        /// <returns><c>true</c>, if done was ised, <c>false</c> otherwise.</returns>
        public bool Done()
        {
            return _isDone;
        }

        #endregion
    }

}
