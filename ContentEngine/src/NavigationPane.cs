/*
 * Shows the app's navigation map as a tree in a Unity UI panel and keeps the tree's selection in
 * step with where the app has navigated. Start finds the nearest AppContainer up the transform
 * hierarchy and schedules DoInit, which waits until that container's app and its map exist before
 * wiring buttons and events. GenerateTreeNodes and CrawlForNodes build the tree from the map's
 * root pages and rebuild pagesToNodes, which maps each request string to its node. selectedItems
 * holds one selected request per flow layer. HandleShellDidNavigate updates it and the tree
 * selection when the app navigates, and OnNodeSelected turns a click into a navigation request.
 */
using UnityEngine;
using System.Collections;
using UIWidgets;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;


using ContentEngine.Services.Events;
using ContentEngine.Services.Navigation;
using PELVENIX.Async;

public class NavigationPane : MonoBehaviour {
	private V3App app;
	public TreeView treeView;
	public Button resetButton;
	public Button refreshButton;
	public Button backButton;
	public Button forwardButton;
	public Button pageEditButton;

	/// <summary>
	/// Keyed by the request's ToString value and replaced with a new dictionary on every tree
	/// rebuild, so it only holds nodes of the current tree.
	/// </summary>
	public Dictionary<string, TreeNode<TreeViewItem>> pagesToNodes;

	/// <summary>
	/// The request string currently selected on each flow layer, so there is at most one selection
	/// per layer; it is created in DoInit and stays null until the app's map is ready.
	/// </summary>
	Dictionary<FlowLayers, string> selectedItems;
	/// <summary>
	/// Tree item that carries the page it stands for, so a selected node can be traced back to a
	/// navigation request.
	/// </summary>
	private class PageTreeViewItem : TreeViewItem {
		public NavigationPage page;
		/// <summary>
		/// The label falls back to the request's text when the page has no name.
		/// </summary>
		public PageTreeViewItem(NavigationPage page) : base(page.Name == null ? page.Request.ToString() : page.Name) {
			this.page = page;
		}
	}

	AppContainer c;
	// Use this for initialization
	void Start () {
		// Walks from this object up through its parents and stops at the first AppContainer found;
		// c stays null if none is found.
		for(Transform t = this.transform; t != null; t = t.parent) {
			c = t.GetComponent<AppContainer>();
			if(c != null) {
				break;
			}
		}
		// Without a container the pane never initializes, so no listeners are added and no tree is
		// built.
		if(c != null) {
			app = c.CurrentApp;
			Shell.ThreadScheduler.ScheduleCoroutine(DoInit());
		}
	}

	IEnumerator DoInit() {
		// Polls once per frame until both the app and its map exist, since the tree is built from
		// the map.
		while(c.CurrentApp == null || c.CurrentApp.Map == null) {
			yield return null;
		}

		// Read again because the container's app may have been set or replaced while waiting.
		app = c.CurrentApp;

		resetButton.onClick.AddListener(ResetButtonPressed);
		refreshButton.onClick.AddListener(RefreshButtonPressed);
		backButton.onClick.AddListener(BackButtonPressed);
		forwardButton.onClick.AddListener(ForwardButtonPressed);
		pageEditButton.onClick.AddListener(EditButtonPressed);

		RefreshButtonState();
		// Must exist before RefreshList, which iterates it, and before the navigation handler,
		// which writes to it.
		selectedItems = new Dictionary<FlowLayers, string>();
		RefreshList();
		treeView.NodeSelected.AddListener(OnNodeSelected);
		// Subscribed after the first tree build so the handler can already look pages up in
		// pagesToNodes.
		app.DidNavigate += HandleShellDidNavigate;
		treeView.ScrollRect.horizontalNormalizedPosition = 0;
	}

	void RefreshList() {
		treeView.Nodes = GenerateTreeNodes(app);
		treeView.Refresh();
		// Rebuilding the nodes does not carry the selection across, so it is restored from
		// selectedItems by request string.
		treeView.SelectedNodes.Clear();
		foreach(KeyValuePair<FlowLayers, string> kvp in selectedItems) {
			treeView.SelectedNodes.Add(pagesToNodes[kvp.Value]);
		}
	}

	void OnNodeSelected(TreeNode<TreeViewItem> node) {
		NavigationPage p = ((PageTreeViewItem)node.Item).page;
		// Skips navigation when the clicked page's request is already the one recorded for its
		// flow layer, so clicking the current page does nothing.
		if(!selectedItems.ContainsKey((FlowLayers)p.Context.FlowLayer) || selectedItems[(FlowLayers)p.Context.FlowLayer] != p.Request.ToString()) {
			app.Navigate(p.Request);
		}
	}

	// Recursively crawl the TreeViewItem to build the TreeView
	ObservableList<TreeNode<TreeViewItem>> GenerateTreeNodes(V3App app, bool isExpanded = true) {
		// Starts a fresh lookup that CrawlForNodes fills as it visits each page.
		pagesToNodes = new Dictionary<string, TreeNode<TreeViewItem>>();
		ObservableList<TreeNode<TreeViewItem>> result = new ObservableList<TreeNode<TreeViewItem>>(true);
		List<NavigationPage> rootList = app.Map.Get(app.Map.RootPages);
		// Shared across all roots and the whole recursion, so a page reachable from several roots
		// or parents appears only once, at the first place a depth-first walk reaches it.
		List<NavigationPage> prevPages = new List<NavigationPage>();
		for (int i = 0; i < rootList.Count; i++) {
			TreeNode<TreeViewItem> node = CrawlForNodes(app, rootList[i], prevPages);
			// Null when this root was already placed under an earlier root.
			if(node != null) {
				result.Add(node); //Recurse through TreeItem
			}
		}
		return result;
	}

	TreeNode<TreeViewItem> CrawlForNodes(V3App app, NavigationPage p, List<NavigationPage> prevPages) {
		// Stops at pages already placed, which also prevents endless recursion when the map has
		// cycles.
		if(prevPages.Contains(p)) {
			return null;
		}
		PageTreeViewItem pItem = new PageTreeViewItem(p);
		ObservableList<TreeNode<TreeViewItem>> nodes = new ObservableList<TreeNode<TreeViewItem>>(true);
		TreeNode<TreeViewItem> result = new TreeNode<TreeViewItem>(pItem, nodes, true, true);
		// Registered before the children are crawled, so the node can be found by request string
		// as soon as it exists.
		pagesToNodes[p.Request.ToString()] = result;
		prevPages.Add(p);
		for (int i = 0; i < p.Context.DownstreamPages.Count; i++) {
			// Children are resolved through the map by request; a request the map cannot resolve
			// is logged and skipped instead of ending the crawl.
			NavigationPage downstreamPage = app.Map.Get(p.Context.DownstreamPages[i]);
			if(downstreamPage == null) {
				Debug.LogError("Crawl Failed for request: "+p.Context.DownstreamPages[i]);
				continue;
			}
			TreeNode<TreeViewItem> childResult = CrawlForNodes(app, downstreamPage, prevPages);
			if(childResult != null) {
				nodes.Add(childResult);
			}
		}
		return result;
	}

	void HandleShellDidNavigate(NavigationPage p)
	{
		string ps = p.Request.ToString();
		// A request already selected on any layer, or one the tree does not list (a hotspot page),
		// leaves the selection alone, but the button state still refreshes.
		if(!selectedItems.Values.Contains(ps) && pagesToNodes.ContainsKey(ps)) {
			// Deselects the page previously recorded for this flow layer first, so each layer
			// keeps a single highlighted node.
			if(selectedItems.ContainsKey((FlowLayers)p.Context.FlowLayer)) {
				string old = selectedItems[(FlowLayers)p.Context.FlowLayer];
				TreeNode<TreeViewItem> n = pagesToNodes[old];
				// Tree selection works by position in the data source, so the node's item is
				// turned into an index first.
				treeView.Deselect(GetIndexForItem(n.Item));
			}
			selectedItems[(FlowLayers)p.Context.FlowLayer] = ps;
			treeView.Select(GetIndexForItem(pagesToNodes[ps].Item));
		}
		RefreshButtonState();
	}

	int GetIndexForItem(TreeViewItem item) {
		// Linear search by reference over the tree's data source; returns -1 when the item is not
		// in it.
		for (int i = 0; i < treeView.DataSource.Count; i++) {
			if(treeView.DataSource[i].Node.Item == item) {
				return i;
			}
		}
		return -1;
	}

	void RefreshButtonState() {
		// Back and forward are enabled only when the app reports history in that direction; this
		// runs at init and after every navigation.
		backButton.interactable = app.CanNavigateBack;
		forwardButton.interactable = app.CanNavigateForward;
	}

	void ResetButtonPressed()
	{
		app.Reset();
	}

	void RefreshButtonPressed()
	{
		Refresh();
	}

	public void Refresh() {
		// Rebuilds the tree from the current map before asking the app itself to refresh.
		RefreshList();
		app.Refresh();
	}

	void BackButtonPressed()
	{
		app.NavigateBack(FlowLayers.Any, null);
	}

	void ForwardButtonPressed()
	{
		app.NavigateForward(FlowLayers.Any);
	}

	void EditButtonPressed () {
	}

}
