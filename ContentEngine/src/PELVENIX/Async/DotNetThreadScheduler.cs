/*
 * Runs delayed actions and coroutines step by step on whichever thread calls Update. Scheduling
 * adds entries to lists and, when a name is given, also keys them in a dictionary. Reusing a name
 * replaces the earlier entry, and Cancel or StopCoroutine can find an entry by its name. Each
 * Update runs the actions whose time has passed, then advances each active coroutine once and
 * removes those that finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PELVENIX.Async
{
	/// <summary>
	/// A scheduler that runs all registered actions and Coroutines on the thread that calls it.
	/// </summary>
	public class DotNetThreadScheduler : ISingleThreadScheduler
    {
		private Dictionary<string, DelayedAction> namedTasks;
		private List<DelayedAction> delayedTasks;

		private Dictionary<string, V3Coroutine> namedCoroutines;
		private List<V3Coroutine> activeCoroutines;

        public DotNetThreadScheduler()
		{
			this.namedTasks = new Dictionary<string, DelayedAction>();
			this.delayedTasks = new List<DelayedAction>();

			this.namedCoroutines = new Dictionary<string, V3Coroutine>();
			this.activeCoroutines = new List<V3Coroutine>();
		}

        public void Update()
		{
			// Do delayed tasks 
			for (int i = 0; i < delayedTasks.Count; i++)
			{
				var t = delayedTasks[i];

				if (t != null)
				{
					// An action runs on the first Update whose clock reading is later than its
					// execute time; a zero delay runs on the next Update.
					if (DateTime.Now.CompareTo(t.executeTime) > 0)
					{
						// Execute action
						t.action();

						if (t.actionName != null)
						{
							namedTasks.Remove(t.actionName);
						}

						delayedTasks.RemoveAt(i);
						// Stepping the index back keeps the loop from skipping the element that
						// shifted into the removed slot.
						i--;
					}
				}
				else
				{
					// Null entries are dropped without running anything.
					delayedTasks.RemoveAt(i);
					i--;
				}

			}

			// Update coroutines
			for (int i = 0; i < activeCoroutines.Count; i++)
			{
				var t = activeCoroutines[i];

				// A true result from the coroutine's Update means it has finished.
				if (t.Update())
				{
					// Coroutine done!
					if (t.name != null)
					{
						namedCoroutines.Remove(t.name);
					}

					activeCoroutines.RemoveAt(i);
					// Same index adjustment as for delayed tasks after a removal.
					i--;
				}
				
			}
		}

		#region Run Delayed Actions

		class DelayedAction
		{
			public DateTime executeTime;
			public Action action;
            public string actionName;

            public DelayedAction(Action action, float delaySeconds, string actionName = null)
			{
				// The execute time is fixed when the action is scheduled, from the local clock.
				this.executeTime = DateTime.Now.AddSeconds(delaySeconds);
				this.action = action;
                this.actionName = actionName;
            }
		}

		public void Schedule(Action action, string taskName = null, float delaySeconds = 0)
		{
			var delayedAction = new DelayedAction(action, delaySeconds, taskName);

			if (taskName != null)
			{
				if (namedTasks.ContainsKey(taskName))
				{
					// The earlier task with the same name is removed, so only the latest one runs.
					delayedTasks.Remove(namedTasks[taskName]);
				}

				namedTasks[taskName] = delayedAction;
			}

			delayedTasks.Add(delayedAction);
		}

		/// <summary>
		/// Only named tasks can be cancelled; an unknown name does nothing.
		/// </summary>
		public void Cancel(string taskName)
		{
			if (namedTasks.ContainsKey(taskName))
			{
				delayedTasks.Remove(namedTasks[taskName]);
				namedTasks.Remove(taskName);
			}
		}

		#endregion Run Delayed Actions

		#region Run Coroutines

		public V3Coroutine ScheduleCoroutine(IEnumerator enumerator, string coroutineName = null)
		{
			var coroutine = new V3Coroutine(enumerator, coroutineName);

			if (coroutineName != null)
			{
				if (namedCoroutines.ContainsKey(coroutineName))
				{
					// Scheduling under an existing name replaces the running coroutine with this
					// name.
					activeCoroutines.Remove(namedCoroutines[coroutineName]);
				}

				namedCoroutines[coroutineName] = coroutine;
			}

			activeCoroutines.Add(coroutine);

			return coroutine;
		}

		public void StopCoroutine(string coroutineName)
		{
			if (namedCoroutines.ContainsKey(coroutineName))
			{
				StopCoroutine(namedCoroutines[coroutineName]);
			}
		}

		public void StopCoroutine(V3Coroutine coroutine)
		{
			var name = coroutine.name;
			// Unnamed coroutines skip the dictionary and are only removed from the active list.
			if (name != null && namedCoroutines.ContainsKey(name))
			{
				namedCoroutines.Remove(name);
			}

			activeCoroutines.Remove(coroutine);
		}



		#endregion Run Coroutines
	}

}
