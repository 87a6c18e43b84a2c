/*
 * Pairs a visited page and its state with the local time it was recorded, which NavigationHistory
 * uses to order entries across layers.
 */
using System;
using ContentEngine.Services.Navigation;
using UnityEngine;

/// <summary>
/// Navigation History Item
/// </summary>
public class NavigationHistoryItem {
	public NavigationHistoryItem(NavigationPage page, PageState state)
	{
		this.page = page;
		this.state = state;
		this.navTime = DateTime.Now;
	}

	public NavigationPage page { get; private set; }
	public PageState state { get; private set; }
	public DateTime navTime { get; private set; }
}
