/*
 * Declares contracts for scheduling actions, optionally delayed, and coroutines on one thread,
 * each stoppable by name or handle.
 */
using System;
namespace PELVENIX.Async
{
    public interface ISingleThreadScheduler
    {
        void Schedule(Action newTask, string taskName = null, float delaySeconds = 0f);
        void Cancel(string taskName);
        V3Coroutine ScheduleCoroutine(System.Collections.IEnumerator enumerator, string coroutineName = null);
        void StopCoroutine(string coroutineName);
        void StopCoroutine(V3Coroutine coroutineObject);
    }
    /// <summary>
    /// Yield instructions expose only a completion check.
    /// </summary>
    public interface V3YieldInstruction
    {
        bool Done();
    }
}
