/*
 * A Unity component that forwards scheduling calls to a DotNetThreadScheduler and pumps it from
 * its own Update, so work queued here runs on Unity's main thread. Instance finds or creates a
 * GameObject named goName, attaches the component and gives it a new scheduler. The first thread
 * to read Instance is recorded as the main thread, which RunningOnMainThread compares against.
 * ExecuteInEditMode lets the component run in the editor as well.
 */
using UnityEngine;

using System;
using System.Threading;
using System.Collections.Generic;
using System.Collections;
using PELVENIX.Async;


// Accessible anywhere using:
//   - RunOnMainThread.Instance.Schedule(() => {})
//   - RunOnMainThread.Instance.ScheduleCoroutine(IEnumerator enumerator);
//
// And Scheduler can be created anywhere with this:
// ISingleThreadScheduler scheduler = new DotNetThreadScheduler();

[ExecuteInEditMode]
public class RunOnMainThread : MonoBehaviour, ISingleThreadScheduler
{
	private DotNetThreadScheduler _scheduler;

	private static RunOnMainThread _instance;
	private static Thread mainThread;

	public static string goName = "ThreadHelper";
	public static void Prepare()
	{
		// Reading Instance creates the helper object and captures the calling thread as the main
		// thread, so this should be called from the main thread first.
		var instance = Instance;
	}

	public static RunOnMainThread Instance
	{
		get
		{
			if (mainThread == null)
			{
				// Set only once, by whichever thread first reads Instance.
				mainThread = Thread.CurrentThread;
			}

			if (_instance == null)
			{
				var go = GameObject.Find(RunOnMainThread.goName);

				// Try to use old ThreadHelper instead...
				if (go != null && go.GetComponent<RunOnMainThread>() != null)
				{
					_instance = go.GetComponent<RunOnMainThread>();
				}
				else
				{
					if (go == null)
					{
						go = new GameObject();
						go.name = RunOnMainThread.goName;
					}

					_instance = go.AddComponent<RunOnMainThread>();
				}

				// DontSave keeps the helper object out of saved scenes.
				_instance.gameObject.hideFlags = HideFlags.DontSave;


				// Each time an instance is found or created it gets a fresh scheduler, so any
				// tasks queued on an earlier one are not carried over.
				_instance._scheduler = new DotNetThreadScheduler();
			}
			return _instance;
		}
		set
		{
			// Assignment takes effect only when an instance already exists.
			if (_instance != null)
			{
				_instance = value;
			}
		}
	}

	public static bool RunningOnMainThread
	{
		get { return Thread.CurrentThread == mainThread; }
	}

	private void Update()
	{
		// Pumps the scheduler held by Instance rather than this component's own field.
		Instance._scheduler.Update();
	}

	public void Schedule(Action newAction, string name = null, float delaySeconds = 0)
	{
		Instance._scheduler.Schedule(newAction, name, delaySeconds);
	}

	public void Cancel(string taskName)
	{
		Instance._scheduler.Cancel(taskName);
	}

	public V3Coroutine ScheduleCoroutine(IEnumerator coroutine, string coroutineName = null)
	{
		return Instance._scheduler.ScheduleCoroutine(coroutine, coroutineName);
	}

	public void StopCoroutine(string coroutineName)
	{
		Instance._scheduler.StopCoroutine(coroutineName);
	}

	public void StopCoroutine(V3Coroutine coroutine)
	{
		Instance._scheduler.StopCoroutine(coroutine);
	}
}
