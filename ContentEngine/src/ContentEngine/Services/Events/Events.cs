/*
 * An in-process change-notification bus for pocos, plus live queries that keep their results
 * current from it. DataEvents keeps a list of subscriptions per listener object. Publish hands
 * each subscription only the non-null pocos that pass its event-type flags and its predicate.
 * LiveQueryBase registers two subscriptions under itself: one filtered by the wrapped query's
 * predicate, which adds matching pocos to the cached results, and one filtered by membership in
 * those results, which drops pocos that were deleted or no longer match. The cached results are
 * filled on first read, and ResultsChanged reports each addition and removal.
 */
using ContentEngine.Core;
using ContentEngine.Core.Assets;
using ContentEngine.Core.Helpers;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using ContentEngine.Core.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace ContentEngine.Services.Events
{
    //queries
    public class CustomSingleQuery<T> : SingleQueryBase<T> where T:class, IPoco
    {
        Func<T, bool> selector;
        public CustomSingleQuery(Func<T, bool> selector)
        {
            this.selector = selector;
        }
        /// <summary>
        /// Candidates that are not T are rejected without calling the selector, so the selector
        /// only ever sees a T.
        /// </summary>
        public override bool ShouldPocoBeInResults(IPoco candidate)
        {
            return candidate is T? selector((T)candidate):false;
        }
    }
    public class CustomListQuery<T> : ListQueryBase<T> where T : class, IPoco
    {
        Func<T, bool> selector;
        public CustomListQuery(Func<T, bool> selector)
        {
            this.selector = selector;
        }
        /// <summary>
        /// Same type guard as CustomSingleQuery: the selector runs only for a T.
        /// </summary>
        public override bool ShouldPocoBeInResults(IPoco candidate)
        {
            return candidate is T ? selector((T)candidate) : false;
        }
    }



    public class DataEvents
    {
        /// <summary>
        /// Keyed by listener object, using the listener's own equality. Each entry holds that
        /// listener's subscriptions in the order they were added.
        /// </summary>
        Dictionary<object, IList<Subscription>> subscriptions;

        /// <summary>
        /// The values are distinct powers of two, so they combine with |. All sets all five bits,
        /// value 31.
        /// </summary>
        [Flags]
        public enum EventTypes
        {
            PocoAdded = 16,
            PocoChanged = 1,
            PocoDeleted = 2,

            QueryResultsChanged = 4,
            QueryResultUpdated = 8,       

            All = PocoAdded | PocoChanged | PocoDeleted | QueryResultsChanged | QueryResultUpdated

        }
        
        public DataEvents() {
            subscriptions = new Dictionary<object, IList<Subscription>>();
        }

        /// <summary>
        /// Creates the listener's list on first use. Adding the same subscription twice keeps both
        /// entries, and it then receives each event twice.
        /// </summary>
        public void Subscribe(object listener, Subscription s)
        {
            if (!subscriptions.ContainsKey(listener))
            {
                subscriptions.Add(listener, new List<Subscription>());
            }
            subscriptions[listener].Add(s);
        }
        /// <summary>
        /// Drops every subscription of the listener; an unknown listener is ignored.
        /// </summary>
        public void Unsubscribe(object listener)
        {
            if (subscriptions.ContainsKey(listener))
            {
                subscriptions.Remove(listener);
            }
        }
        /// <summary>
        /// Removes one occurrence of the subscription and forgets the listener once its list is
        /// empty.
        /// </summary>
        public void Unsubscribe(object listener, Subscription s)
        {
            if (subscriptions.ContainsKey(listener))
            {
                subscriptions[listener].Remove(s);
                if (subscriptions[listener].Count == 0)
                {
                    subscriptions.Remove(listener);
                }
            }
        }

        /// <summary>
        /// Filtering happens per subscription, just before its callback runs. A callback fires only
        /// when at least one poco passed, and it receives only those. Example: pocos [A, null, B]
        /// where only B passes gives callback(type, [B]). The dictionary and each list are
        /// enumerated while callbacks run, so callbacks must not subscribe or unsubscribe during
        /// Publish.
        /// </summary>
        public void Publish(IList<IPoco> pocos, EventTypes type)
        {
            foreach(var sub in subscriptions){
                foreach (var subscription in sub.Value)
                {
                    var filteredPocos = pocos.Where(p =>  p != null && subscription.PassesFilters(type, p) ).ToList();
                    if (filteredPocos != null && filteredPocos.Count > 0)
                    {
                        subscription.callback(type, filteredPocos);
                    }
                }
            }
        }

        public class Subscription
        {
            public Action<EventTypes, IList<IPoco>> callback;
            public Func<IPoco, bool> customFilter;
            public EventTypes eventTypeFilter;

            public Subscription(Action<EventTypes, IList<IPoco>> callback, Func<IPoco,bool> customFilter, EventTypes typesToListenFor = EventTypes.All)
            {
                this.callback = callback;
                this.customFilter = customFilter;
                this.eventTypeFilter = typesToListenFor;
            }

            /// <summary>
            /// HasFlag is true only when every bit of typeOfEvent is set in the filter. For
            /// example, a filter of PocoChanged | PocoDeleted (3) passes PocoDeleted (2) but not
            /// PocoAdded (16). A null customFilter makes every poco fail.
            /// </summary>
            public bool PassesFilters(EventTypes typeOfEvent, IPoco poco)
            {
                return eventTypeFilter.HasFlag(typeOfEvent) && customFilter != null && customFilter(poco);
            }
        }
    }


    public class LiveSingleQuery<T> : LiveQueryBase<T>, ISingleQuery<T> where T:class,IPoco
    {
        public LiveSingleQuery(ISingleQuery<T> q, IRepo<IPoco, Guid> repo, DataEvents events) : base(q,repo,events)
        {
        }
        /// <summary>
        /// Returns the first cached result, or null when there is none; the first read triggers
        /// Refresh.
        /// </summary>
        public T Get()
        {
            return Results.FirstOrDefault();
        }
        /// <summary>
        /// The repo argument is ignored; the result comes from the cached live set.
        /// </summary>
        public T Get(IRepo<IPoco, Guid> repo)
        {
            return Get();
        }

    }

    public class LiveListQuery<T> : LiveQueryBase<T>, IListQuery<T> where T : class, IPoco
    {

        public LiveListQuery(IListQuery<T> q, IRepo<IPoco, Guid> repo, DataEvents events) : base(q, repo, events) {
        }
        /// <summary>
        /// Returns a new list on each call, so callers can modify it without touching the cached
        /// results.
        /// </summary>
        public List<T> Get()
        {
            return Results.ToList();
        }
        public List<T> Get(IRepo<IPoco, Guid> repo)
        {
            return Get();
        }

    }


    public class LiveQueryBase<T> : IQuery where T:class,IPoco
    {
        /// <summary>
        /// Weak references keep this query from holding the repo and the event bus alive. Once
        /// either is collected, Data or Events reads as null.
        /// </summary>
        WeakReference repoRef;
        WeakReference eventsRef;

        protected IQuery query;
        IList<T> _value;

        DataEvents.Subscription newObjSub;
        DataEvents.Subscription existingObjSub;
        /// <summary>
        /// Raised with just the pocos added or removed, not the full result set.
        /// </summary>
        public event Action<DataEvents.EventTypes, IList<IPoco>> ResultsChanged;

        /// <summary>
        /// Subscribes the candidate filter at once so that new matches are tracked. The membership
        /// subscription waits until Refresh has filled the results.
        /// </summary>
        public LiveQueryBase(IQuery q, IRepo<IPoco, Guid> repo, DataEvents events)
        {
            this.query = q;
            this.Data = repo;
            this.Events = events;
            this.ChangeCandidateObjEventSubscription(q.ShouldPocoBeInResults);
        }

        /// <summary>
        /// Explicit IQuery view: a fresh list of the cached results, cast to IPoco.
        /// </summary>
        IList<IPoco> IQuery.Results
        {
            get
            {
                return this.Results.Cast<IPoco>().ToList();
            }
        }

        IRepo<IPoco, Guid> Data
        {
            get
            {
                return repoRef != null ? (IRepo<IPoco, Guid>)repoRef.Target : null;
            }
            set {
                repoRef = value != null? new WeakReference(value) : null;
            }
        }

        DataEvents Events
        {
            get
            {
                return eventsRef != null ? (DataEvents)eventsRef.Target : null;
            }
            set {
                eventsRef = value != null ? new WeakReference(value) : null;
            }
        }

        public bool ShouldPocoBeInResults(IPoco candidate)
        {
            return query.ShouldPocoBeInResults(candidate);
        }


        /// <summary>
        /// Refreshes lazily on first read. Stays null if the repo was collected before any refresh.
        /// </summary>
        protected IList<T> Results
        {   
            get
            {
                if (_value == null)
                    Refresh();
                return _value != null ? _value : null;
            }
        }

        /// <summary>
        /// Does nothing while the repo is gone. The repo only gates the rebuild: the items come
        /// from the wrapped query's Results, keeping those that are T. The membership subscription
        /// is then replaced so that it filters against the new list.
        /// </summary>
        public void Refresh()
        {
            if (Data != null)
            {
                _value = new List<T>();
                foreach (var poco in query.Results)
                {
                    if(poco is T)
                        _value.Add((T)poco);
                }
                ChangeExistingResultEventSubscription(IsPocoInResults);
            }
        }

        /// <summary>
        /// Membership uses List.Contains, so it follows T's equality. _value is non-null here
        /// because this filter is subscribed only after Refresh fills it.
        /// </summary>
        bool IsPocoInResults(IPoco poco)
        {
           return poco is T && _value.Contains((T)poco);
        }

        /// <summary>
        /// Replaces any earlier candidate subscription. Both subscriptions are registered with this
        /// instance as the listener, so Unsubscribe(this, ...) removes only the one named.
        /// </summary>
        protected virtual void ChangeCandidateObjEventSubscription(Func<IPoco, bool> filter)
        {
            if (newObjSub != null) { Events.Unsubscribe(this, newObjSub); };
            newObjSub = new DataEvents.Subscription(onCandidateObjChanged,filter, DataEvents.EventTypes.All);
            Events.Subscribe(this, newObjSub);
        }
        protected virtual void ChangeExistingResultEventSubscription(Func<IPoco, bool> filter)
        {
            if (existingObjSub != null) { Events.Unsubscribe(this, existingObjSub);  };
            existingObjSub = new DataEvents.Subscription(onResultsObjectChanged, filter, DataEvents.EventTypes.All);
            Events.Subscribe(this, existingObjSub);
        }


        /// <summary>
        /// Receives only pocos that were in the results when the event was published; PocoAdded is
        /// ignored. The condition groups as (non-null and deleted) or no longer matching the query.
        /// So a deleted poco is dropped even if it still matches, but a changed one only if the
        /// query now rejects it. Removal casts with as T, so it relies on the same equality as
        /// IsPocoInResults.
        /// </summary>
        protected virtual void onResultsObjectChanged(DataEvents.EventTypes type, IList<IPoco> changed)
        {
            if (type == DataEvents.EventTypes.PocoChanged ||
                type == DataEvents.EventTypes.PocoDeleted ||
                type == DataEvents.EventTypes.QueryResultsChanged ||
                type == DataEvents.EventTypes.QueryResultUpdated)
            {
                List<IPoco> removedPocos = null;
                for (int i = 0; i < changed.Count; i++)
                {
                    if (changed[i] != null && type == DataEvents.EventTypes.PocoDeleted ||
                    !query.ShouldPocoBeInResults(changed[i]))
                    {
                        _value.Remove(changed[i] as T);

                        if (removedPocos == null)
                            removedPocos = new List<IPoco>();
                        removedPocos.Add(changed[i]);
                   }
                }
                if( removedPocos != null && ResultsChanged != null)
                ResultsChanged(type, removedPocos);
            }
        }
        /// <summary>
        /// Receives only pocos that the wrapped query accepts. Each T is appended unless it is
        /// already contained or another result has the same UID. Every T, new or already present,
        /// is reported through ResultsChanged. Example: results [A] and PocoChanged with [A2, B],
        /// where A2 shares A's UID but is not equal to A. A2 is not added and B is, so the results
        /// become [A, B], and ResultsChanged gets [A2, B].
        /// </summary>
        protected virtual void onCandidateObjChanged(DataEvents.EventTypes type, IList<IPoco> changed)
        {
            // Before the first read there are no results to follow; that read finds the poco.
            if (_value != null && (type == DataEvents.EventTypes.PocoAdded ||
                type == DataEvents.EventTypes.PocoChanged))
            { 
                bool includesCandidate = false;
                List<IPoco> addedPocos = null;
                for (int i = 0; i < changed.Count; i++)
                {
                    if (changed[i] is T)
                    {
                        T thisOne = (T)changed[i];
                        includesCandidate = true;
                        if( !IsPocoInResults(changed[i]) ){
                            var copy = _value.Where(p => p.UID == thisOne.UID).FirstOrDefault();
                            if (copy != null)
                            {
                                Console.Write("stop");
                            }
                            else
                                _value.Add(thisOne);
                        }

                        if (addedPocos == null)
                            addedPocos = new List<IPoco>();

                        addedPocos.Add(thisOne);
                    }
                }
                // addedPocos is non-null whenever includesCandidate is true, so the Count check
                // never meets null.
                if (includesCandidate && ResultsChanged != null && addedPocos.Count > 0)
                    ResultsChanged(type, addedPocos);
            }
        }

    }
}
