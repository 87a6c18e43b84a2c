/*
 * Waits for an asynchronous request to finish and then runs a completion callback. Outside the
 * editor, a coroutine polls the request from a hidden scene object that is created on first use.
 * In the editor, the callback is handed to the request itself instead. On the coroutine path the
 * callback is queued to the main thread rather than run inline.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Amazon.Runtime.Internal.Transform
{
    public class AmazonCoroutiner : MonoBehaviour
    {
        static AmazonCoroutiner _instance;

        static string goName = "AmazonCoroutiner";

        public static AmazonCoroutiner Instance
        {
            get
            {
                // An existing object with this name and component is reused; otherwise the
                // component is added to a found or newly created object. DontSave keeps the object
                // out of saved scenes.
                if (_instance == null)
                {
                    GameObject go = GameObject.Find(goName);
                    if (go != null
                        && go.GetComponent<AmazonCoroutiner>() != null)
                    {
                        _instance = go.GetComponent<AmazonCoroutiner>();
                    }
                    else
                    {
                        if (go == null)
                        {
                            go = new GameObject();
                            go.name = goName;
                        }
                        _instance = go.AddComponent<AmazonCoroutiner>();
                    }
                    _instance.gameObject.hideFlags = HideFlags.DontSave;
                }
                return _instance;
            }
            set
            {
                if (_instance != null)
                {
                    _instance = value;
                }
            }
        }

        public static void StartRoutine(IAsyncResult asyncResult, Action onDone)
        {
            if (AmazonWebServiceClient.IsEditor)
            {
                WaitForResponseEditor(asyncResult, onDone);
            }
            else
            {
                Instance.StartCoroutine(WaitForResponse(asyncResult, onDone));
            }
        }

        static IEnumerator WaitForResponse(IAsyncResult asyncResult, Action onDone)
        {
            // A null result skips waiting, so onDone is queued on the first step; otherwise
            // IsCompleted is polled every 0.1 seconds.
            if (asyncResult != null)
            {
                while (!asyncResult.IsCompleted)
                {
                    yield return new PELVENIX.Async.V3WaitForSeconds(0.1f);
                }
            }

            if (onDone != null)
            {
                AWSThreader.QueueOnMainThread(() =>
                {
                    onDone();
                });
            }
        }

        /// <summary>
        /// Use this for editor calls otherwise editor can not use co-routines.
        /// </summary>
        static void WaitForResponseEditor(IAsyncResult asyncResult, Action onDone)
        {
            // Set the action callback.
            var requestResult = asyncResult as AsyncResult;
            // The result must be an AsyncResult; onDone is stored on it as its completion
            // callback, and nothing polls.
            requestResult.IsCompletedCallback = onDone;
        }
    }
}
