using ContentEngine.Core.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Queries
{
    public abstract class QueryBase<T> : IQuery
        where T : IPoco
    {
        /// <summary>
        /// This field is excluded from serialization.
        /// </summary>
        [NonSerialized]
        protected internal ICache<IPoco, Guid> HomeCache;
        [JsonIgnore]
        public abstract IList<IPoco> Results { get; }
        private static ICache<IPoco, Guid> currentCache;

        /// <summary>
        /// Captures ActiveCache at this moment, so later changes to it do not move existing
        /// queries.
        /// </summary>
        public QueryBase() 
        {
            HomeCache = ActiveCache;
        }

        public QueryBase(ICache<IPoco, Guid> cache)
        {
            HomeCache = cache;
        }

        public abstract bool ShouldPocoBeInResults(IPoco candidate);

        /// <summary>
        /// This is static per closed type, so each QueryBase&lt;T&gt; may keep its own cache. Until
        /// one is set for T, reads fall back to the cache of QueryBase&lt;IPoco&gt;, so a new cache
        /// set there reaches that T too.
        /// </summary>
        public static ICache<IPoco, Guid> ActiveCache
        {
            get
            {
                return currentCache ?? QueryBase<IPoco>.currentCache;
            }
            set
            {
                currentCache = value;
            }
        }
    }
}
