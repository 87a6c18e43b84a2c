/*
 * Tracks whether the Vuforia marker on this GameObject is currently found and broadcasts each
 * change. Start publishes this component as the static instance and registers it with the
 * TrackableBehaviour on the same object. That behaviour then calls OnTrackableStateChanged, which
 * stores the found flag and passes it to StateChanged subscribers.
 */
using UnityEngine;
using Vuforia;

public class ActiveStateAnnouncer : MonoBehaviour, ITrackableEventHandler
{

    private TrackableBehaviour _mTrackableBehaviour;
    /// <summary>
    /// Looks up the TrackableBehaviour on first access and caches it; while none is attached the
    /// lookup returns null and is repeated on every later access.
    /// </summary>
    public TrackableBehaviour mTrackableBehaviour
    {
        get
        {
            if (_mTrackableBehaviour == null)
                _mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            return _mTrackableBehaviour;
        }
    }

    /// <summary>
    /// Set in Start, so it stays null until a Start has run, and the last announcer to start
    /// replaces any earlier one.
    /// </summary>
    private static ActiveStateAnnouncer _instance;
    public static ActiveStateAnnouncer instance
    {
        get { return _instance; }
    }

    public System.Action<bool> StateChanged;

    private bool _markerIsFound = false;
    public bool markerIsFound
    {
        get
        {
            return _markerIsFound;
        }
    }

    void Start()
    {
        _instance = this;

        mTrackableBehaviour.RegisterTrackableEventHandler(this);
    }

    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // DETECTED, TRACKED and EXTENDED_TRACKED all count as found and every other status clears
        // the flag; StateChanged fires on every callback, even when the flag keeps its value.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            _markerIsFound = true;
            Debug.Log("OnEnable");
            if (StateChanged != null)
            {
                StateChanged(true);
            }
        }
        else
        {
            _markerIsFound = false;
            Debug.Log("OnDisable");
            if (StateChanged != null)
            {
                StateChanged(false);
            }
        }
    }
}
