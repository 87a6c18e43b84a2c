/*
 * Keeps back-and-forward navigation history separately for each FlowLayers value, with one stack
 * per layer created on first use. Each stack is a list with a cursor at the current page:
 * recording cuts off forward entries and caps the length, while back and forward steps only move
 * the cursor. Calls passing FlowLayers.Any pick a layer by comparing item timestamps, so a back
 * step goes to the layer whose previous page was visited most recently. Repair rewinds stacks past
 * pages the navigation map no longer resolves. Several query methods create an empty stack for a
 * layer as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.Services.Navigation;
using UnityEngine;

/// <summary>
/// Navigation History (Forward + Backwards) History
/// </summary>
public class NavigationHistory {
	/// <summary>
	/// items runs oldest to newest. currentIndex is the current page's position, -1 when empty, and
	/// entries after it are forward history.
	/// </summary>
	public class NavigationHistoryStack {
		public List<NavigationHistoryItem> items;
		public int currentIndex;

		public NavigationHistoryStack() {
			this.items = new List<NavigationHistoryItem>();
			this.currentIndex = -1;
		}
		/// <summary>
		/// Example with maxLength 3: items A,B,C at index 0 lose B and C, then D is appended,
		/// giving A,D at index 1. Items A,B,C at index 2 drop A, the index becomes 1, and D lands
		/// at index 2. With maxLength 0 the empty list's RemoveAt(0) throws, so the limit needs to
		/// be positive.
		/// </summary>
		public void RecordNavigate(NavigationPage page, PageState newState, int maxLength) {
			// remove forward items
			int extraItems = (this.items.Count - 1) - this.currentIndex;
			if(extraItems > 0 ) this.items.RemoveRange(this.currentIndex+1, extraItems);

			// remove oldest if we exceed the maximum
			if(this.items.Count >= maxLength) {
				this.items.RemoveAt(0);
				this.currentIndex--;
			}

			this.items.Add(new NavigationHistoryItem(page, newState));
			this.currentIndex++;
		}
		public bool CanGoBack { get { return this.BackItem != null; } }
		/// <summary>
		/// At index 0 there is no earlier page, so this is null.
		/// </summary>
		public NavigationHistoryItem BackItem {
			get {
				if(this.currentIndex > 0) return this.items[this.currentIndex-1];
				return null;
			}
		}

		public NavigationHistoryItem NavigateBack() {
			if(this.CanGoBack) {
				this.currentIndex--;
				return this.items[this.currentIndex];
			}
			return null;
		}

		public bool CanGoBackTo(NavigationPage page) {
			return this.GetBackToItem(page) != null; 
		}
		/// <summary>
		/// The search runs backward from the page before the current one, so it finds the nearest
		/// earlier visit, compared with ==. The current entry itself never matches.
		/// </summary>
		public NavigationHistoryItem GetBackToItem(NavigationPage page) {
			for(int i = this.currentIndex-1; i >= 0; i--) {
				if(this.items[i].page == page) return this.items[i];
			}

			return null;
		}

		public NavigationHistoryItem NavigateBackTo(NavigationPage page) {
			if(this.CanGoBackTo(page)) {
				// IndexOf finds this same item object, since each entry is a separate object from
				// RecordNavigate. Forward entries are kept and can still be reached with
				// NavigateForward.
				this.currentIndex = this.items.IndexOf(this.GetBackToItem(page));
				return this.items[this.currentIndex];
			}
			return null;
		}
		public bool CanGoForward { get { return this.ForwardItem != null; } }
		public NavigationHistoryItem ForwardItem {
			get {
				if(this.currentIndex < this.items.Count-1) return this.items[this.currentIndex+1];
				return null;
			}
		}

		public NavigationHistoryItem NavigateForward() {
			if(this.CanGoForward){
				this.currentIndex++;
				return this.items[this.currentIndex];
			}
			return null;
		}

		/// <summary>
		/// This makes the item current and discards everything after it. An item not in the list
		/// leaves the stack unchanged.
		/// </summary>
		public void RewindTo(NavigationHistoryItem item) {
			int historyIndex = this.items.IndexOf(item);
			if(historyIndex >= 0){
				this.currentIndex = historyIndex;

				if(historyIndex < this.items.Count - 1){
					this.items.RemoveRange(historyIndex+1, this.items.Count - historyIndex - 1);
				}
			}
		}
	}
	/// <summary>
	/// maxHistoryLength caps each layer's stack on its own, not the total across layers.
	/// </summary>
	Dictionary<FlowLayers, NavigationHistoryStack> stacks;
	int currentIndex;
	int maxHistoryLength;
	
	public NavigationHistory(int maxHistoryLength) {
		this.stacks = new Dictionary<FlowLayers, NavigationHistoryStack>();
		this.maxHistoryLength = maxHistoryLength;
	}

	public void RecordNavigate(NavigationPage page, PageState state, FlowLayers layer) {
		if(!this.stacks.ContainsKey(layer)) this.stacks[layer] = new NavigationHistoryStack();
		this.stacks[layer].RecordNavigate(page, state, this.maxHistoryLength);
	}

	/// <summary>
	/// With Any, this is true when at least one layer can step back.
	/// </summary>
	public bool CanGoBack(FlowLayers layer = FlowLayers.Any)
	{
		if(layer != FlowLayers.Any){
			if(!this.stacks.ContainsKey(layer)) return false;
			return this.stacks[layer].CanGoBack;
		}

		foreach(var kv in stacks) {
			if(kv.Value.CanGoBack) return true;
		}
		return false;
	}

	public bool CanGoBackTo(NavigationPage page, FlowLayers layer = FlowLayers.Any){
		if(layer != FlowLayers.Any){
			if(!this.stacks.ContainsKey(layer)) return false;
			return this.stacks[layer].CanGoBackTo(page);
		}

		foreach(var kv in stacks) {
			if(kv.Value.CanGoBackTo(page)) return true;
		}
		return false;
	}

	/// <summary>
	/// Naming a layer creates its stack if it is missing, so this lookup can add an empty entry to
	/// stacks.
	/// </summary>
	public NavigationPage GetNavigateBackTarget(FlowLayers layer = FlowLayers.Any){
		NavigationHistoryItem result = null;
		if(layer != FlowLayers.Any){
			if(!this.stacks.ContainsKey(layer)) this.stacks[layer] = new NavigationHistoryStack();
			result = this.stacks[layer].BackItem;
		}else{
			FlowLayers newestLayer = this.GetLayerWithNewestBackItem();
			// When no layer has a back item, this falls back to Content, which may have no stack.
			result = this.stacks.ContainsKey(newestLayer) ? this.stacks[newestLayer].BackItem : null;
		}
		
		return result != null ? result.page : null;
	}
	
	/// <summary>
	/// The loop keeps stepping back over pages whose request PageType is in skipPageTypes. Example:
	/// with A, B of a listed type, and C current, B is skipped and A is returned at index 0. If
	/// every earlier page is listed, the cursor ends at index 0 and null is returned.
	/// </summary>
	public NavigationHistoryItem NavigateBack(FlowLayers layer = FlowLayers.Any, string[] skipPageTypes = null){
		NavigationHistoryItem result = null;
		if(layer == FlowLayers.Any){
			layer = this.GetLayerWithNewestBackItem();
		}
		if(!this.stacks.ContainsKey(layer)) {
			this.stacks[layer] = new NavigationHistoryStack();
		}

		do{
			result = this.stacks[layer].NavigateBack();
		} while( result != null && skipPageTypes != null && skipPageTypes.Contains(result.page.Request.PageType));

		return result;
	}

	/// <summary>
	/// Because the comparison is strict, a tie keeps the layer seen first in dictionary order. With
	/// no back item anywhere, the result is Content.
	/// </summary>
	public FlowLayers GetLayerWithNewestBackItem() {
		var layerType = FlowLayers.Content;
		var newest = DateTime.MinValue;
		foreach(var kv in stacks) {
			var backItem = kv.Value.BackItem;
			if(backItem != null) {
				if(backItem.navTime.Ticks > newest.Ticks) {
					newest = backItem.navTime;
					layerType = kv.Key;
				}
			}
		}
		return layerType;
	}

	/// <summary>
	/// With Any, layers are tried in dictionary order, and only the first one holding an earlier
	/// visit of page is moved.
	/// </summary>
	public NavigationHistoryItem NavigateBackTo(NavigationPage page, FlowLayers layer = FlowLayers.Any){
		if(layer != FlowLayers.Any){
			if(!this.stacks.ContainsKey(layer)) this.stacks[layer] = new NavigationHistoryStack();
			return this.stacks[layer].NavigateBackTo(page);
		}

		foreach(var kv in stacks) {
			var item = kv.Value.NavigateBackTo(page);
			if(item != null) return item;
		}
		return null;
	}

	public bool CanGoForward(FlowLayers layer = FlowLayers.Any) {
		if(layer != FlowLayers.Any){
			if(!this.stacks.ContainsKey(layer)) return false;
			return this.stacks[layer].CanGoForward;
		}

		foreach(var kv in stacks) {
			if(kv.Value.CanGoForward) return true;
		}
		return false;
	}

	public NavigationPage GetNavigateForwardTarget(FlowLayers layer = FlowLayers.Any) {
		NavigationHistoryItem result = null;
		if(layer != FlowLayers.Any){
			if(!this.stacks.ContainsKey(layer)) this.stacks[layer] = new NavigationHistoryStack();
			result = this.stacks[layer].ForwardItem;
		}else{
			FlowLayers oldestLayer = this.GetLayerWithOldestForwardItem();
			result = this.stacks.ContainsKey(oldestLayer) ? this.stacks[oldestLayer].ForwardItem : null;
		}
		
		return result != null ? result.page : null;
	}

	public NavigationHistoryItem NavigateForward(FlowLayers layer = FlowLayers.Any) {
		if(layer != FlowLayers.Any){
			if(!this.stacks.ContainsKey(layer)) this.stacks[layer] = new NavigationHistoryStack();
			return this.stacks[layer].NavigateForward();
		}

		// If no layer has a forward item, the recursion targets Content, creating its stack if
		// needed, and returns null.
		return this.NavigateForward(this.GetLayerWithOldestForwardItem());
	}

	/// <summary>
	/// Starting from the current time lets any recorded forward item qualify. The layer whose next
	/// page was visited earliest wins, which mirrors the back-step choice.
	/// </summary>
	public FlowLayers GetLayerWithOldestForwardItem() {
		var layerType = FlowLayers.Content;
		var oldest = DateTime.Now;
		foreach(var kv in stacks) {
			var forwardItem = kv.Value.ForwardItem;
			if(forwardItem != null) {
				if(forwardItem.navTime.Ticks < oldest.Ticks) {
					oldest = forwardItem.navTime;
					layerType = kv.Key;
				}
			}
		}
		return layerType;
	}

	public void Clear() {
		this.stacks.Clear();
	}
	/// <summary>
	/// A removed layer is recreated empty by the next call that records to it or names it.
	/// </summary>
	public void Clear(FlowLayers layer) {
		this.stacks.Remove(layer);
	}

	/// <summary>
	/// Returns the pages that rewound stacks now stand on. Example: with times t1, t2, t3 and t2's
	/// page gone, earliest becomes t2. The backward scan passes t3 and t2, rewinds to t1, drops t2
	/// and t3, and reports t1's page. A stack with no item older than earliest is left as it is.
	/// </summary>
	public List<NavigationPage> Repair(INavigationMap map) {
		var skipped = new List<NavigationPage>();
		var earliest = DateTime.Now;
		var needRepair = false;

		// Check if stack contains page that no lnoger exists; if so set the earliest time to its navtime
		foreach(var kv in stacks) {
			var stack = kv.Value;
			for(int i = 0; i < stack.items.Count; i++) {
				var item = stack.items[i];
				// A null from map.Get is what marks a page as gone.
				if(map.Get(item.page.Request) == null) {
					needRepair = true;
					if(item.navTime < earliest) {
						earliest = item.navTime;
					}
				}
			}
		}

		// Check each stack for nav times older than the set earliest time, which also means
		// that the page it goes to no longer exists; if found, navigate to last item of the stack
		// and all of the extraneous items are removed.
		if(needRepair) {
			foreach(var kv in stacks) {
				var stack = kv.Value;
				for(int i = stack.items.Count - 1; i >= 0; i--) {
					var item = stack.items[i];
					if(item.navTime < earliest) {
						// When even the stack's last item is older, the whole stack is valid, so
						// it is not rewound or reported.
						if(i == stack.items.Count - 1) break;
						stack.RewindTo(item);
						skipped.Add(item.page);
						break;
					}
				}
			}
		}

		return skipped;
	}
}
