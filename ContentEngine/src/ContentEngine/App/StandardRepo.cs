namespace ContentEngine.App
{
    using ContentEngine.Core.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;


    // StandardRepo provides synchronous get/add/delete/update operations that reflect local device state.
    // When Sync() is called, a StandardRepo will use its syncer object to try to align the local device
    // state with the remote service state. IMPORTANT: This frequently involves a 2 step process: first, the syncer
    // sends data to or receives data from a service, then it notifies the repo that its state has changed
    // to reflect the new posts that have arrived.

    // This means that changes made during sync to the device won't show up synchronously. Instead, they'll show up
    // through the events that are used to manage the local cache of documents.
    public class StandardRepo : IRepo<IPoco, Guid>, ISyncable
    {
        public StandardRepo()
        {
            ContextFlags = new List<string>();
        }

        private bool _initialized = false;

        public IList<string> ContextFlags { get; private set; }

        public ICache<IPoco, Guid> Cache
        {
            get; private set;
        }

        /// <summary>
        /// Loads the cache and marks the repo initialized; reading Syncer before this throws.
        /// </summary>
        public void Initialize( ICache<IPoco, Guid> cache )
        {
            Cache = cache;
            cache.Load();
            _initialized = true;
        }

        /// <summary>
        /// Closes every store and drops the cache and syncer; setting Syncer to null also cancels
        /// any running sync.
        /// </summary>
        public void Dispose()
        {
            foreach( var store in Cache.Stores )
            {
                store.Close();
            }
            Cache = null;
            Syncer = null;
        }

        public T Get<T>( Guid CID ) where T : class, IPoco
        {
            return
                Cache.ContainsKey( CID ) && Cache[ CID ] is T ?
                Cache[ CID ] as T :
                null;
        }

        public IList<T> GetAllOfType<T>() where T : IPoco
        {
            return
                Cache.CacheItems.
                Where( p => ( p is T ) ).
                Cast<T>().
                ToList();
        }

        public IList<T> GetAllWithTag<T>( string tag ) where T : IPoco
        {
            // Only items of type T are matched, so an item of another type carrying the tag is
            // left out.
            return Cache.CacheItems.
                Where( p => p is T && ( ( p.SysTags != null && p.SysTags.Contains( tag ) ) || ( p.ContentTags != null && p.ContentTags.Contains( tag ) ) ) ).
                Cast<T>().
                ToList();
        }

        public IList<IPoco> GetAll()
        {
            return Cache.CacheItems.ToList();
        }

        public void Add( params IPoco[] pocos )
        {
            for( var i = 0; i < pocos.Length; ++i )
            {
                Add( pocos[ i ] );
            }
        }
        public void Add( IPoco poco )
        {
            // An empty UID gets a fresh one, and a CreateDate of DateTime.MinValue gets the
            // current UTC time, so callers may pass new items without setting either.
            if( poco.UID == Guid.Empty )
            {
                poco.UID = Guid.NewGuid();
            }
            if( poco.CreateDate == DateTime.MinValue )
            {
                poco.CreateDate = DateTime.UtcNow;
            }

            // The cache call saves and publishes, so a cache-backed repo announces the addition
            // with no extra step.
            Cache.Add( poco.UID, poco );

        }

        public void Delete( params IPoco[] pocos )
        {
            for( var i = 0; i < pocos.Length; ++i )
            {
                Delete( pocos[ i ] );
            }
        }
        public void Delete( IPoco item )
        {
            Cache.Remove( item.UID );
        }

        /// <summary>
        /// Edits to an item already in the cache go through Commit so they are saved and announced;
        /// Update on an uncached item saves it without adding it to the cache.
        /// </summary>
        public void Update( params IPoco[] pocos )
        {
            Cache.Commit( pocos );
        }

        public event Action SyncStarted;
        public event Action<float> SyncProgress;
        public event Action SyncFailed;
        public event Action SyncFinished;
        public event Action<string> SyncLog;

        private ISyncable _syncer;
        public ISyncable Syncer
        {
            // The getter throws before Initialize, so IsSyncActive, SyncPercentComplete, Sync and
            // CancelSync all throw in that state too.
            get
            {
                if( !_initialized )
                {
                    throw new Exception( "Cannot attach a syncer to a StandardRepo before it is initialized." );
                }
                return _syncer;
            }
            set
            {
                // unlisten from previous syncer, if any 
                if( _syncer != null )
                {
                    _syncer.CancelSync();
                    _syncer.SyncStarted -= HandleSyncStarted;
                    _syncer.SyncProgress -= HandleSyncProgress;
                    _syncer.SyncFailed -= HandleSyncFailed;
                    _syncer.SyncFinished -= HandleSyncFinished;
                    _syncer.SyncLog -= HandleSyncLog;
                }

                // switch to new syncer, and listen to its events
                _syncer = value;
                if( _syncer != null )
                {
                    _syncer.SyncStarted += HandleSyncStarted;
                    _syncer.SyncProgress += HandleSyncProgress;
                    _syncer.SyncFailed += HandleSyncFailed;
                    _syncer.SyncFinished += HandleSyncFinished;
                    _syncer.SyncLog += HandleSyncLog;
                }
            }
        }

        public bool IsSyncActive
        {
            get { return Syncer != null && Syncer.IsSyncActive; }
        }

        public float SyncPercentComplete
        {
            get { return ( Syncer != null ? Syncer.SyncPercentComplete : 0.0f ); }
        }

        public void Sync(SyncParams p)
        {
            if( Syncer != null )
            {
                Syncer.Sync(p);
            }
            else
            {
                throw new Exception("Syncer is not configured for this Repo");
            }
        }

        public void CancelSync()
        {
            if( Syncer != null)
            {
                Syncer.CancelSync();
            }
            else
            {
                throw new Exception("Syncer is not configured for this Repo");
            }
        }

        private void HandleSyncStarted()
        {
            if( SyncStarted != null )
            {
                SyncStarted();
            }
        }

        private void HandleSyncProgress( float prog )
        {
            if( SyncProgress != null )
            {
                SyncProgress( prog );
            }
        }

        private void HandleSyncFailed()
        {
            if( SyncFailed != null )
            {
                SyncFailed();
            }
        }

        private void HandleSyncFinished()
        {
            if( SyncFinished != null )
            {
                SyncFinished();
            }
        }

        private void HandleSyncLog( string msg )
        {
            if( SyncLog != null )
            {
                SyncLog( msg );
            }
        }

        public void Update( IPoco item )
        {
            Cache.Commit( item );
        }

        public List<R> GetByType<R>()
        {
            return Cache.CacheItems.Where( p => p is R ).Cast<R>().ToList();
        }

        //==================================================
    }
}
