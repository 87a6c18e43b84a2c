/*
 * Drives the control panel UI from the shared data store's sync events. Begin hooks the UI's
 * appear event and, when CE.Data implements ISyncable, its four sync events. Finish unhooks
 * exactly the same handlers, so both lists must stay in step or a finished page keeps receiving
 * calls. Sync handlers pass their UI work to RunOnMainThread.Instance.Schedule instead of changing
 * the UI inside the event's own call. When the panel appears with no sync running, the last sync
 * time is shown as a relative age.
 */
using ContentEngine.Core.Interfaces;
using ContentEngine.Services.Navigation;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControlPanelPageController : PageController
{
	public override string[] UIsNeeded()
	{
		return new string[] { "ControlPanelUI" };
	}

	public override IEnumerator DataBind(bool animated)
	{
		var ui = GetUI<ControlPanelUI>();
		var uiData = new ControlPanelUIData();

		var c = ScheduleCoroutine(ui.DataBind(uiData, animated));
		if(!c.Done())
			yield return c;
	}

	public override void Begin()
	{
		GetUI<ControlPanelUI>().OnWillAppear += ControlPanelPageController_OnWillAppear;

		if(ContentEngine.App.CE.Data is ISyncable)
		{
			var s = ContentEngine.App.CE.Data as ISyncable;
			s.SyncStarted += SyncableData_SyncStarted;
			s.SyncProgress += SyncableData_SyncProgress;
			s.SyncFinished += SyncableData_SyncFinished;
			s.SyncFailed += SyncableData_SyncFailed;

			// Calling the start handler directly makes a sync that began before Begin show its
			// indicator at once, since its SyncStarted event has already fired.
			if (s.IsSyncActive)
				SyncableData_SyncStarted();
		}
	}

	public override IEnumerator Finish()
	{
		GetUI<ControlPanelUI>().OnWillAppear -= ControlPanelPageController_OnWillAppear;

		if (ContentEngine.App.CE.Data is ISyncable)
		{
			var s = ContentEngine.App.CE.Data as ISyncable;
			s.SyncStarted -= SyncableData_SyncStarted;
			s.SyncProgress -= SyncableData_SyncProgress;
			s.SyncFinished -= SyncableData_SyncFinished;
			s.SyncFailed -= SyncableData_SyncFailed;
		}

		yield break;
	}

	private void ControlPanelPageController_OnWillAppear()
	{
		var data = ContentEngine.App.CE.Data as ISyncable;
		if(data == null || !data.IsSyncActive)
		{
			// With no recorded sync time, the label is left as it was.
			DateTime? lastSyncTime = AppLocalData.Get().LastSyncTime;
			if(lastSyncTime != null)
			{
				TimeSpan deltaTime = DateTime.Now.Subtract((DateTime)lastSyncTime);

				GetUI<ControlPanelUI>().SetLastUpdateText(ToAgoString(deltaTime));
			}
		}
	}

	private void SyncableData_SyncStarted()
	{
		RunOnMainThread.Instance.Schedule(() =>
		{
			GetUI<ControlPanelUI>().ShowSyncUI();
			GetUI<ControlPanelUI>().SetLastUpdateText("Initializing...");
		});
	}

	/// <summary>
	/// The float argument is ignored; the percentage is re-read from the store when the scheduled
	/// action runs and formatted with at most one decimal. For example, 42.37 shows "Updating:
	/// 42.4%" and 50 shows "Updating: 50%".
	/// </summary>
	private void SyncableData_SyncProgress(float obj)
    {
        RunOnMainThread.Instance.Schedule(() =>
        {
            var data = (ISyncable)ContentEngine.App.CE.Data;
            if (data != null && data.IsSyncActive)
            {
                float percentage = data.SyncPercentComplete;
                GetUI<ControlPanelUI>().ShowSyncUI();
                GetUI<ControlPanelUI>().SetLastUpdateText("Updating: " + string.Format("{0:0.#}", percentage) + "%");
            }
        });
    }

	private void SyncableData_SyncFinished()
	{
		RunOnMainThread.Instance.Schedule(() =>
		{
			GetUI<ControlPanelUI>().HideSyncUI();

			// Shows "Just now" only when a last sync time is recorded; otherwise the label keeps
			// its previous text.
			DateTime? lastSyncTime = AppLocalData.Get().LastSyncTime;
			if (lastSyncTime != null)
				GetUI<ControlPanelUI>().SetLastUpdateText("Just now");
		});
	}

	private void SyncableData_SyncFailed()
	{
		RunOnMainThread.Instance.Schedule(() =>
		{
			GetUI<ControlPanelUI>().HideSyncUI();
			GetUI<ControlPanelUI>().SetLastUpdateText("Update Failed");
		});
	}

	/// <summary>
	/// Picks the first unit the span falls under and truncates toward zero. For example, 90 minutes
	/// has TotalHours 1.5 but TotalDays 0.06, giving "1 hours ago". 13.9 days is cast to 13 before
	/// dividing by 7, giving "1 weeks ago". Negative spans give "Just now".
	/// </summary>
	private string ToAgoString(TimeSpan span)
	{
		if (span.TotalMinutes < 1)
			return "Just now";
		else if (span.TotalHours < 1)
			return string.Format("{0} minutes ago", (int)span.TotalMinutes);
		else if (span.TotalDays < 1)
			return string.Format("{0} hours ago", (int)span.TotalHours);
		else if (span.TotalDays < 7)
			return string.Format("{0} days ago", (int)span.TotalDays);
		else if (span.TotalDays < 30)
			return string.Format("{0} weeks ago", (int)span.TotalDays / 7);
		else if (span.TotalDays < 365)
			return string.Format("{0} months ago", (int)span.TotalDays / 30);
		else
			return string.Format("{0} years ago", (int)span.TotalDays / 365);
	}

	public override Type ContentType()
	{
		return typeof(Client.Navigation.ControlPanelPageContent);
	}

	public override Type StateType()
	{
		return typeof(Client.Navigation.ControlPanelPageState);
	}

	/// <summary>
	/// Typed views of the base content and state; each is null when the base object is of another
	/// type.
	/// </summary>
	private Client.Navigation.ControlPanelPageContent Content
	{
		get { return base.Content as Client.Navigation.ControlPanelPageContent; }
	}
	private Client.Navigation.ControlPanelPageState State
	{
		get { return base.State as Client.Navigation.ControlPanelPageState; }
	}
}
