/*
 * Base class for the controller behind one navigation page, holding the app, map, page, state and
 * UI instances the shell hands it. ShellInit must run before any UI lookup, since it creates the
 * UI list and the by-type index those lookups read. Subclasses declare which UIs and which content
 * and state types they need, and implement data binding, Begin and Finish. The scheduling helpers
 * forward to the shared main-thread scheduler exposed by Shell.
 */
using PELVENIX.Async;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ContentEngine.Services.Events;
using ContentEngine.Services.Navigation;

public abstract class PageController {

	public        V3App                   App               { get; private set; }
	public        INavigationMap          Map               { get; private set; }
	public        NavigationPage          Page              { get; set; }
	public        PageContext             NavContext {
		get {
			// Gives null when no page is set instead of throwing.
			return Page != null ? Page.Context : null;
		}
	}
	protected     PageContent             Content {
		get {
			return Page != null ? Page.Content : null;
		}
	}
	protected     PageState               State { get; set; }
	DataEvents.Subscription changeSubscription;
	/// <summary>
	/// Kept in the order received, so GetUIs&lt;UI&gt; returns them in that order.
	/// </summary>
	List<UI> UIs { get; set; }

	public        V3YieldInstruction	YieldForUnloadingUIs { get; set; }
	Dictionary<Type, List<UI>> UIsByType { get; set; }

	#region - Public Abstract Methods

	public        abstract  string[]      UIsNeeded   ();
	public        abstract  Type          ContentType ();
	public        abstract  Type          StateType   ();
	public   abstract  IEnumerator   DataBind    (bool animated);
	public        abstract  void          Begin       ();
	public        abstract  IEnumerator   Finish      (); 

	#endregion

	public void ShellInit(V3App app,
	                      INavigationMap map,
	                      NavigationPage page,
	                      PageState state,
	                      List<UI> uis) {
		this.App = app;
		this.Map = map;
		this.Page  = page;
		this.State = state;
		// Store ui's in order
		this.UIs = new List<UI>(uis);
		// store uis by type
		this.UIsByType = new Dictionary<Type, List<UI>>();//for quick retrieval
		// Indexed by exact runtime type, so a UI of a subclass is not listed under its base type,
		// and GetUI for a base type finds nothing.
		for (int i = 0; i < uis.Count; i++) {
			Type t = uis[i].GetType();
			if(!UIsByType.ContainsKey(t)) {
				UIsByType[t] = new List<UI>();
			}
			UIsByType[t].Add(uis[i]);
		}
	}

	public void ShellRevokeUI(UI ui) {
		// Removes the UI only from the ordered list; it stays in the by-type index, so GetUI and
		// GetUIs for its exact type can still return it.
		UIs.Remove(ui);
	}

	public void ShellFinish() {
	}

	#region - UI Management
	public List<T> GetUIs<T>() where T : UI {
		// Asking for the UI base type returns every UI in order; other types use the exact-type
		// index, and an unknown type gives an empty list.
		if (typeof(T) == typeof(UI)) {
			return new List<T>(UIs.Cast<T>());
		} else if (UIsByType.ContainsKey (typeof(T))) {
			return new List<T>(UIsByType[typeof(T)].Cast<T>());
		} else {
			return new List<T>();
		}
	}

	public T GetUI<T>() where T : UI {
		if (UIsByType.ContainsKey (typeof(T))) {
			// Returns the first UI registered under that exact type, or null when there is none.
			return ((T)(UIsByType[typeof(T)][0]));
		} else {
			return null;
		}
	}
	#endregion

	#region - Scheduling
	protected void ScheduleTask(Action newTask, string taskName = null, float delaySeconds = 0f) {
		// The optional name is what CancelTask later uses to find the task.
		Shell.ThreadScheduler.Schedule(newTask, taskName, delaySeconds);
	}

	protected void CancelTask(string taskName) {
		Shell.ThreadScheduler.Cancel(taskName);
	}

	protected V3Coroutine ScheduleCoroutine(IEnumerator enumerator, string coroutineName = null) {
		return Shell.ThreadScheduler.ScheduleCoroutine(enumerator, coroutineName);
	}

	protected void StopCoroutine(string coroutineName) {
		Shell.ThreadScheduler.StopCoroutine(coroutineName);
	}

	protected void StopCoroutine(V3Coroutine coroutineObject) {
		Shell.ThreadScheduler.StopCoroutine(coroutineObject);
	}
	#endregion
}
