using UnityEngine;
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using ContentEngine.Services.Navigation;
using Newtonsoft.Json;
using PELVENIX.Async;
using PELVENIX.Utility;
using System;
using System.Linq;
using ContentEngine.Core.Interfaces;
using ContentEngine.App;

public abstract class V3App : BaseBehavior
{
	public GoogleAnalyticsV4 googleAnalytics;
	
	public delegate void ShellNavigateHandler(NavigationPage p);
	public event ShellNavigateHandler DidNavigate;
	public delegate void ShellNavigationRefreshedHandler(INavigationMap p);
	public event ShellNavigationRefreshedHandler DidRefreshMap;

	public string AppID { get; private set; }
	[FullInspector.ShowInInspector]
	[FullInspector.InspectorDisabled]
	public Dictionary<string, Behaviour> Renderers { get; private set; }
	[ShowInInspector]
	[InspectorDisabled]
	public NavigationPage[] ActivePages { get { return activePageControllers == null ? new NavigationPage[0] : activePageControllers.Values.Select(pc => pc.Page).ToArray(); } }

	[HideInInspector]
	public AppConfigBase Config { get; protected set; }
	[HideInInspector]
	public INavigationMap Map { get; private set; }
	[HideInInspector]
	public AppLocalData AppLocalData { get; private set; }
	[HideInInspector]
	protected Dictionary<FlowLayers, PageController> activePageControllers;
	Dictionary<FlowLayers, V3Coroutine> activeNavigationLogic;
	Dictionary<FlowLayers, V3Coroutine> activePCDataBind;

	WeakReference shellRef;
	NavigationHistory history;
	UIPool pooler;
	PELVENIX.Async.YieldAll UIUnloadYield;

	public abstract INavigationMap CreateMap(IRepo<IPoco, Guid> repo);
	public abstract System.Type GetConfigType();
	public abstract string[] GetChannelsToPull();
	public abstract string[] GetChannelsToPush();
	protected abstract void LoadInitialPages();
	public abstract void Init();
	public abstract void InitializeContentEngine(AppConfigBase config);

	public IEnumerator DoShellInit(Shell s, AppContainer c, AppConfigBase config)
	{
		// The type must match exactly; a subclass of the expected config type is rejected too.
		if (config.GetType() != GetConfigType())
		{
			Debug.LogError("App config is the wrong type.");
			yield break;
		}
			
		Config = config;
		AppID = config.AppName;

		InitializeContentEngine(config);

		// After each sync finishes, the time is stored in the app's local data through the data
		// store.
		if(CE.Data is ISyncable)
			((ISyncable)CE.Data).SyncFinished += delegate
		{
			var localData = AppLocalData.Get();
			localData.LastSyncTime = DateTime.Now;
			CE.Data.Update(localData);
		};


		// Deal with Canvasses
		shellRef = new WeakReference(s);
		Map = CreateMap(CE.Data);

		Renderers = new Dictionary<string, Behaviour>();
		List<Behaviour> foundRenderers = new List<Behaviour>();
		CrawlForRenderers(transform, foundRenderers);
		UIUnloadYield = new PELVENIX.Async.YieldAll();

		// Figure out which renderers are stand-alone, and which are associated with a camera
		for (int i = foundRenderers.Count - 1; i >= 0; i--)
		{
			Behaviour b = foundRenderers[i];

			if (b is Canvas)
			{
				Canvas cv = (Canvas)b;
				if (cv.renderMode == RenderMode.ScreenSpaceOverlay)
					Debug.LogError("Screen overlay canvases not recommended in Shell 4. Shell cannot control the area of the screen they are rendered to.");
				else if (foundRenderers.Contains(cv.worldCamera))
				{
					int idx = foundRenderers.IndexOf(cv.worldCamera);
					foundRenderers.RemoveAt(idx);
					if (idx < i)
						i--;
				}
			}
		}

		// Index the standalone Renderers based on their GameObject names
		for(int i = 0; i < foundRenderers.Count; i++)
		{
			// Renderers are keyed by GameObject name; when two share a name, the later one in the
			// list overwrites the earlier.
			Renderers[foundRenderers[i].gameObject.name] = foundRenderers[i];
		}

		// Navigation history!
		history = new NavigationHistory(Config.MaxHistoryItems);

		// Initialize pooler
		var poolerGO = new GameObject("UIPool");
		poolerGO.transform.parent = transform;
		// The pool object is made at run time and is kept out of saved scenes and builds.
		poolerGO.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
		pooler = poolerGO.AddComponent<UIPool>();
		// Pooling must finish before controllers can ask the pool for UIs.
		yield return Shell.ThreadScheduler.ScheduleCoroutine(pooler.Init(AppID, Config.PrefabsToPoolInitially));

		activePageControllers = new Dictionary<FlowLayers, PageController>();
		activeNavigationLogic = new Dictionary<FlowLayers, V3Coroutine>();
		activePCDataBind = new Dictionary<FlowLayers, V3Coroutine>();
		yield return null;

		// Move renderers to their new parent
		foreach (var renderer in Renderers)
		{
			// Only canvases are moved into the container; cameras stay under the app.
			if (renderer.Value is Canvas)
				renderer.Value.transform.SetParent(c.transform);
		}

		// Initialize the app itself
		Init();
		if (googleAnalytics != null)
			googleAnalytics.LogEvent("startup", "startup", "appInitialized", 0);
		LoadInitialPages();
	}

	public void End()
	{
		if (CE.Data is ISyncable && ((ISyncable)CE.Data).IsSyncActive)
		{
			((ISyncable)CE.Data).CancelSync();
		}

		CE.Data.Dispose();
		CE.Data = null;
	}

	public void Reset()
	{
		if (shellRef != null && shellRef.Target != null)
		{
			Shell shell = (Shell)shellRef.Target;
			shell.ResetApp(this);
		}
	}

	public void Refresh()
	{
		bool foundRemovedPage = false;
		// A first pass checks all active pages before any is changed, so either every page is
		// rebound to the refreshed map or the app returns to its initial pages.
		foreach (var pageKV in activePageControllers)
		{
			var page = pageKV.Value.Page;
			var newPage = Map.Get(page.Request);
			if (newPage == null) // If the new map doesn't have the page we're currently on...
			{
				foundRemovedPage = true;
				break;
			}
		}

		if (!foundRemovedPage)
		{
			foreach (var pageKV in activePageControllers)
			{
				pageKV.Value.Page = Map.Get(pageKV.Value.Page.Request);
				Shell.ThreadScheduler.ScheduleCoroutine(pageKV.Value.DataBind(true));
			}
		}
		else
		{
			// Navigate back to the root page
			LoadInitialPages();
		}

		if (DidRefreshMap != null)
			DidRefreshMap(Map);
	}

	/// <summary>
	/// Search stops at the first Canvas or Camera on a branch, so renderers nested inside another
	/// renderer are not collected. A Canvas wins over a Camera on the same object.
	/// </summary>
	private void CrawlForRenderers(Transform root, List<Behaviour> list)
	{
		var c = root.GetComponent<Canvas>();
		if (c != null)
		{
			list.Add(c);
			return;
		}
		var cam = root.GetComponent<Camera>();
		if (cam != null)
		{
			list.Add(cam);
			return;
		}
		
		for (int i = 0; i < root.childCount; i++)
		{
			CrawlForRenderers(root.GetChild(i), list);
		}
	}


	public virtual void OnDidNavigate(NavigationPage newPage)
	{
	}

	public void Navigate(PageRequest targetPage)
	{
		var pageNode = Map.Get(targetPage);

		if (pageNode != null)
			NavigateInternal((FlowLayers)pageNode.Context.FlowLayer, pageNode, NavigationAction.New);
		else
		{
			Debug.LogError("Could not navigate to page " + targetPage.ToString());
			return;
		}
	}

	#region Navigate Back/Forward
	/// <summary>
	/// Can we go back to a different page in the history stack?
	/// </summary>
	public bool CanNavigateBack
	{
		get
		{
			return history.CanGoBack(FlowLayers.Any);
		}
	}

	/// <summary>
	/// What page is the history currently pointing to?
	/// </summary>
	public NavigationPage GetNavigateBackTarget(FlowLayers layer = FlowLayers.Any)
	{
		return history.GetNavigateBackTarget(layer);
	}

	/// <summary>
	/// Navigates back to the previous page in the history stack.
	/// </summary>
	/// <param name="layer">Layer.</param>
	/// <param name="skipPageTypes">A list of NavigationPage types to skip. For example, passing typeof(ProductPage) into here while going back from a CategoriesPage will cause subsequent Go Back calls to go through HistoryPages with a NavigationPage type of ProductPage (see HistoryPage constructor)</param>
	[FullInspector.InspectorButton]
	[FullInspector.InspectorShowIf("isPlayMode")]
	public void NavigateBack(FlowLayers layer = FlowLayers.Any, string[] skipPageTypes = null)
	{
		if (history.CanGoBack(layer))
		{
			// A null page is a dismissed layer, which is dismissed again on its own layer.
			if (layer == FlowLayers.Any)
				layer = history.GetLayerWithNewestBackItem();
			var current = history.NavigateBack(layer, skipPageTypes);
			if (current != null)
			{
				NavigateInternal(current.page != null ? (FlowLayers)current.page.Context.FlowLayer : layer, current.page, NavigationAction.Back, current.state);
			}
		}
	}

	/// <summary>
	/// Can we go back to a specific page in the history stack?
	/// </summary>
	public bool CanNavigateBackTo(NavigationPage page)
	{
		return history.CanGoBackTo(page, FlowLayers.Any);
	}

	/// <summary>
	/// Navigates to a specific page if it is in the history stack. Returns whether the navigation succeeds or not.
	/// </summary>
	public bool NavigateBackTo(NavigationPage target, FlowLayers layer = FlowLayers.Any)
	{
		if (history.CanGoBackTo(target, layer))
		{
			var current = history.NavigateBackTo(target, layer);
			NavigateInternal((FlowLayers)current.page.Context.FlowLayer, current.page, NavigationAction.Back, current.state);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Can we go forward to a different page in the history stack?
	/// </summary>
	public bool CanNavigateForward
	{
		get
		{
			return history.CanGoForward(FlowLayers.Any);
		}
	}

	/// <summary>
	/// What page is the history currently pointing to?
	/// </summary>
	public NavigationPage GetNavigateForwardTarget(FlowLayers layer = FlowLayers.Any)
	{
		return history.GetNavigateForwardTarget(layer);
	}


	/// <summary>
	/// Navigates forward to the next page in the history stack.
	/// </summary>
	[FullInspector.InspectorButton]
	[FullInspector.InspectorShowIf("isPlayMode")]
	public void NavigateForward(FlowLayers layer = FlowLayers.Any)
	{
		if (history.CanGoForward(layer))
		{
			if (layer == FlowLayers.Any)
				layer = history.GetLayerWithOldestForwardItem();
			var current = history.NavigateForward(layer);
			NavigateInternal(current.page != null ? (FlowLayers)current.page.Context.FlowLayer : layer, current.page, NavigationAction.Forward, current.state);
		}
	}
	#endregion

	#region Navigate Up
	/// <summary>
	/// Can we navigate up from the current FlowLayer?
	/// </summary>
	public bool CanNavigateUp(FlowLayers layer)
	{
		if (activePageControllers.ContainsKey(layer))
			return activePageControllers[layer].NavContext.UpstreamPages != null; // If our context specifies an upstream page...
		else
			return false;
	}

	/// <summary>
	/// Navigates to the page specified by the current page's context's UpstreamPage Request..
	/// </summary>
	[FullInspector.InspectorButton]
	[FullInspector.InspectorShowIf("isPlayMode")]
	public void NavigateUp(FlowLayers layer, uint levels = 1)
	{
		if (activePageControllers.ContainsKey(layer))
		{
			var currentPage = activePageControllers[layer].Page;
			NavigationPage upstreamPage = Map.Get(currentPage.Context.UpstreamPages);
			if (upstreamPage == null)
				return;

			// levels 0 and 1 both go up one level. Climbing stops early at the top, so going up 5
			// levels from a page only 2 below the root lands on the root.
			for (int i = 1; i < levels; i++)
			{
				var newUpstreamPage = Map.Get(upstreamPage.Context.UpstreamPages);
				if (newUpstreamPage != null)
					upstreamPage = newUpstreamPage;
				else
					break;
			}
			NavigateInternal((FlowLayers)upstreamPage.Context.FlowLayer, upstreamPage, NavigationAction.New);
		}
	}
	#endregion

	#region Everything else
	/// <summary>
	/// Navigating with a null page closes the layer; the returned instruction completes once that
	/// is done.
	/// </summary>
	public V3YieldInstruction DismissFlow(FlowLayers layer)
	{
		return NavigateInternal(layer, null, NavigationAction.New);
	}

	bool isPlayMode()
	{
		return Application.isPlaying;
	}

	enum NavigationAction
	{
		New,
		Back,
		Forward
	}

	V3YieldInstruction NavigateInternal(FlowLayers layer, NavigationPage targetPage, NavigationAction action, PageState state = null)
	{
		// Navigating to the page already shown in this layer is a no-op, compared by request
		// string, so it neither logs analytics nor records history again. The returned zero-second
		// wait lets callers yield on it either way.
		if (activePageControllers.ContainsKey(layer) && targetPage != null && activePageControllers[layer].Page.Request.ToString() == targetPage.Request.ToString())
			return new V3WaitForSeconds(0f);
		// Dismissing a layer that has no page is also a no-op.
		if (!activePageControllers.ContainsKey(layer) && targetPage == null)
			return new V3WaitForSeconds(0f);

		if (targetPage != null)
		{
			// Google analytics call
			AppViewHitBuilder ahb = new AppViewHitBuilder();
			ahb.SetScreenName(targetPage.Name);
			ahb.SetCustomMetric(1, targetPage.Request.ToString());
			if (googleAnalytics != null)
			{
				googleAnalytics.LogScreen(ahb);
			}
		}

		// Only one navigation may run per layer: starting a new one stops the running navigation
		// and its data binding, leaving that transition wherever it had got to.
		if (activeNavigationLogic.ContainsKey(layer))
		{
			CancelActiveNavigation(layer);
		}

		var navCoroutine = Shell.ThreadScheduler.ScheduleCoroutine(DoNavigate(layer, targetPage, action, state));
		activeNavigationLogic[layer] = navCoroutine;
		return navCoroutine;
	}

	IEnumerator DoNavigate(FlowLayers layer, NavigationPage targetPage, NavigationAction action, PageState state, bool animated = true)
	{
		// Waits one frame before doing any work, so the caller of NavigateInternal gets the
		// coroutine handle back before the transition begins.
		yield return null;
		// Target page looks like it's valid lets do this
		PageController newPC = null;
		if (targetPage != null)
		{
			var controllerType = targetPage.Content.GetPageControllerType();
			if (controllerType == null)
			{
				UnityEngine.Debug.LogWarning("Could not navigate to Content of type " + targetPage.Content.GetType().FullName);
				yield break;
			}

			newPC = (PageController)Activator.CreateInstance(controllerType);

			// Back and forward reuse the state stored in history; only a new navigation gets a
			// fresh state of the type the controller asks for.
			if (state == null)
				state = (PageState)Activator.CreateInstance(newPC.StateType());
		}

		if(newPC != null)
		{
			newPC.YieldForUnloadingUIs = UIUnloadYield;
		}

		PageController pcToUnload = null;
		List<string> UIsToUnload = null;
		List<string> UIsToLoad = null; // The total list of UIs we need to have after the PC transition is completed.
		List<string> UIsToRebind = null;
		// Let us Leave the old page
		if (activePageControllers.ContainsKey(layer))
		{
			pcToUnload = activePageControllers[layer];
			var oldUIReqs = pcToUnload.UIsNeeded().ToList();
			var newUIReqs = newPC != null ? newPC.UIsNeeded().ToList() : new List<string>();
			// Calculate view differences
			var UIReqDiff = oldUIReqs.Diff(newUIReqs);
			UIsToLoad = UIReqDiff.inSecondListOnly;
			UIsToUnload = UIReqDiff.inFirstListOnly;
			UIsToRebind = UIReqDiff.inBoth.Select(di => di.Item).ToList();

			// Perform any of the old page's finishing/exit stuff
			var finishAction = Shell.ThreadScheduler.ScheduleCoroutine(pcToUnload.Finish());

			// Hide old UI components, including ones that will be re-used by new PCs
			if (UIUnloadYield.Done())
				UIUnloadYield.Clear();

			if (pcToUnload != null && UIsToUnload != null)
			{
				var pcToUnloadUIs = pcToUnload.GetUIs<UI>();

				for (int i = 0; i < UIsToUnload.Count; i++)
				{
					for (int j = 0; j < pcToUnloadUIs.Count; j++)
					{
						if (pcToUnloadUIs[j].ID == UIsToUnload[i])
						{
							var ui = pcToUnloadUIs[j];
							UIUnloadYield.Add(Shell.ThreadScheduler.ScheduleCoroutine(HideAndRepool(ui, animated)));
							pcToUnload.ShellRevokeUI(ui);

							// Removing the matched UI ensures that when the old page holds two UIs
							// with the same ID, each unload entry claims a different one.
							pcToUnloadUIs.RemoveAt(j);
							break;
						}
					}
				}
			}

			// Wait for the old page controller's finish actions to complete
			if (!finishAction.Done())
			{
				yield return finishAction;
			}

			// Lets forget about the old controller, dont reference it 
			if(pcToUnload != null)
				activePageControllers.Remove(layer);


			// Perform clean up
			pcToUnload.ShellFinish();
		}
		else
		{
			// There is no old PC to reference, so just use the new one's UI requirements
			UIsToLoad = newPC != null ? newPC.UIsNeeded().ToList() : new List<string>();
		}

		// Spawn new page controller if there is a new page to navigate to, otherwise we just wanted to close the last page
		if (newPC != null)
		{
			List<UI> uisToClaimFromOldPC = new List<UI>();

			if(pcToUnload != null)
			{
				// Move remaining old PC's UIs to new PC
				var pcToUnloadUIs = pcToUnload.GetUIs<UI>();
				// Only rebind IDs the old controller still actually holds can be claimed; any
				// rebind ID it no longer has is added to the load list so the new page still gets
				// it.
				uisToClaimFromOldPC = pcToUnloadUIs.Where(ui => UIsToRebind.Contains(ui.ID)).ToList();
				// Let's see if there are any required UIs that we can't claim from the previous PC
				var UIsClaimable = uisToClaimFromOldPC.Select(ui => ui.ID).ToList();
				var UIsUnclaimable = UIsToRebind.Where(s => !UIsClaimable.Contains(s)).ToList();
				UIsToLoad.AddRange(UIsUnclaimable);
			}
			
			// Grab preferably a cached UI from the pool, else spawn a new one
			List<UI> newUIs = new List<UI>();
			List<UI> freshUIs = new List<UI>();
			if (UIsToLoad != null)
			{
				for (int i = 0; i < UIsToLoad.Count; i++)
				{
					var uiID = UIsToLoad[i];
					bool freshlyCreated;
					// freshlyCreated is true only for newly instantiated UIs, and only those get
					// Init below; pooled UIs were initialised when first made.
					UI newUI = pooler.Get<UI>(uiID,out freshlyCreated); // This will either retrieve from the cache or instantiate if not available yet
					if (newUI != null)
					{
						newUI.ID = uiID;
						newUI.SetPool(pooler);
						if (freshlyCreated)
							freshUIs.Add(newUI);
						newUIs.Add(newUI);
						
					}
					else
						UnityEngine.Debug.LogError("Could not load UI called " + uiID);
				}
			}
			// Active all UIs which must go into this page controller
			for (int i = 0; i < newUIs.Count; i++)
			{
				// UIs are activated before Init so that Init runs on an active GameObject.
				newUIs[i].gameObject.SetActive(true);
				newUIs[i].threadScheduler = Shell.ThreadScheduler;
			}
			// For UIs that are brand new, call Init()
			for(int i = 0; i < freshUIs.Count; i++)
			{
				freshUIs[i].Init();
			}
			// Now parent all UIs to the correct Canvas or Camera
			var uisToBind = newUIs.Union(uisToClaimFromOldPC).ToList(); 
			for (int i = 0; i < uisToBind.Count; i++)
			{
				// A UI whose RendererName is null or not among this app's renderers goes back to
				// the pool and is left out of the new page. The index steps back after the removal
				// so the next item is not skipped.
				if (uisToBind[i].RendererName != null && Renderers.ContainsKey(uisToBind[i].RendererName))
				{
					var renderer = Renderers[uisToBind[i].RendererName];
					// worldPositionStays is false so the UI keeps its local layout under the new
					// canvas or camera.
					uisToBind[i].transform.SetParent(renderer.transform, false);
				}
				else
				{
					Debug.LogError("UI " + uisToBind[i].name + " wants to be added to a renderer called " + uisToBind[i].RendererName + ", but no renderer by that name was found in app " + AppID);
					pooler.Put<UI>(uisToBind[i].ID, uisToBind[i]);
					uisToBind.RemoveAt(i);
					i--;
				}

				
			}

			// The new PageController is now born!
			newPC.ShellInit(this, Map, targetPage, state, uisToBind);
			activePageControllers[layer] = newPC;
			
			// Back and forward move within history and are not recorded again; only new
			// navigations push an entry.
			if (action == NavigationAction.New)
				history.RecordNavigate(targetPage, state, layer);

			activePCDataBind[layer] = Shell.ThreadScheduler.ScheduleCoroutine(newPC.DataBind(animated));
			
			if(!activePCDataBind[layer].Done())
			{
				// Wait for the new page controller's data binding to complete
				yield return activePCDataBind[layer];
			}

			// Entries are removed only after data binding completes, so a cancelled navigation has
			// already been removed by CancelActiveNavigation.
			activePCDataBind.Remove(layer);
			activeNavigationLogic.Remove(layer);

			// DidNavigate fires after data binding and before Begin, so listeners see a bound page
			// that has not started yet.
			if (DidNavigate != null)
				DidNavigate(targetPage);

			newPC.Begin();
		}
		else if (action == NavigationAction.New)
		{
			// Closing a layer records a null page in history, so going back can reopen the
			// dismissed page.
			history.RecordNavigate(null, state, layer);
		}
	}

	/// <summary>
	/// The UI goes back into the pool only after its hide coroutine ends, so a pooled UI is never
	/// handed out while it is still hiding.
	/// </summary>
	IEnumerator HideAndRepool(UI ui, bool animated)
	{
		yield return Shell.ThreadScheduler.ScheduleCoroutine(ui.Hide(animated));
		pooler.Put<UI>(ui.ID, ui);
	}

	/// <summary>
	/// Data binding is stopped only when a navigation was also active on the layer.
	/// </summary>
	void CancelActiveNavigation(FlowLayers layer)
	{
		if (activeNavigationLogic.ContainsKey(layer))
		{
			Shell.ThreadScheduler.StopCoroutine(activeNavigationLogic[layer]);
			activeNavigationLogic.Remove(layer);
			// Also do the same with databind
			if (activePCDataBind.ContainsKey(layer))
			{
				Shell.ThreadScheduler.StopCoroutine(activePCDataBind[layer]);
				activePCDataBind.Remove(layer);
			}
		}
	}
	#endregion

}
