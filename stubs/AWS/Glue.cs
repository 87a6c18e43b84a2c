// Stands in for the legacy AWS-Unity glue that src/Amazon/** calls: AWSThreader (runs queued actions on the main thread), AmazonWebServiceClient.IsEditor, AsyncResult.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Amazon.Runtime
{
    /// <summary>Runs queued actions on the main thread, in the Update of a helper object.</summary>
    public class AWSThreader : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> s_Queue = new ConcurrentQueue<Action>();
        static AWSThreader s_Instance;

        public static void QueueOnMainThread(Action action)
        {
            s_Queue.Enqueue(action);
        }

        // Makes the helper object; called on the main thread before work that queues from another thread.
        internal static void Prepare()
        {
            if (s_Instance == null) s_Instance = new GameObject("AWSThreader").AddComponent<AWSThreader>();
        }

        void Update()
        {
            while (s_Queue.TryDequeue(out Action action))
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class AmazonWebServiceClient
    {
        public static bool IsEditor { get { return Application.isEditor; } }
    }

    /// <summary>An async result whose IsCompletedCallback the editor path sets.</summary>
    public class AsyncResult : IAsyncResult
    {
        public Action IsCompletedCallback { get; set; }
        public bool IsCompleted { get; set; }
        public object AsyncState { get; set; }
        public WaitHandle AsyncWaitHandle { get { return null; } }
        public bool CompletedSynchronously { get { return false; } }
    }
}
