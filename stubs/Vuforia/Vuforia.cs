// Stand-in for Vuforia's (pre-10) trackable API: a TrackableBehaviour whose tracking status the host sets with
// OnTrackerUpdate, telling its registered ITrackableEventHandlers of each change. Nothing is tracked by a camera.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND = -1, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> m_Handlers = new List<ITrackableEventHandler>();
        Status m_Status = Status.NOT_FOUND;

        public Status CurrentStatus { get { return m_Status; } }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { if (!m_Handlers.Contains(handler)) m_Handlers.Add(handler); }
        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler) { return m_Handlers.Remove(handler); }

        // The host's side: the tracker reports a new status; handlers hear of it when it differs.
        public void OnTrackerUpdate(Status newStatus)
        {
            var previous = m_Status;
            m_Status = newStatus;
            if (previous == newStatus) return;
            foreach (var h in m_Handlers.ToArray()) h.OnTrackableStateChanged(previous, newStatus);
        }
    }
}
