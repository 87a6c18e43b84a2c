/*
 * The single-result counterpart of the list query. Get picks HomeCache, else ActiveCache. It
 * returns the first poco of type T, in repository order, that passes ShouldPocoBeInResults. It
 * returns default(T) when no cache is set or nothing matches. Results wraps that one value as
 * IPoco and is kept out of Json.NET output.
 */
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.

using ContentEngine.Core.Interfaces;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;

namespace ContentEngine.Core.Queries
{
    public abstract class SingleQueryBase<T> : QueryBase<T>, ISingleQuery<T> where T : IPoco
    {

        protected SingleQueryBase() { }
        
        #region Properties

        [JsonIgnore]
        public T Value
        {
            get { return this.Get(); }
        }
        
        #endregion

        #region Methods

        public T Get()
        {
            var cache = HomeCache ?? ActiveCache;
            
            return cache == null ? 
                default(T) : 
                Get(cache.Repository);
        }

        public virtual T Get(IRepo<IPoco, Guid> repo)
        {
            return repo.GetAllOfType<T>()
                .Where(p => this.ShouldPocoBeInResults(p))
                .FirstOrDefault();
        }

        [JsonIgnore]
        public override IList<IPoco> Results
        {
            // Always a one-entry list, holding null when nothing matched, so its Count is never
            // zero.
            get
            {
                return new List<IPoco>
                {
                    this.Get()
                };
            }
        }
        public bool ShouldSerializeResults()
        {
            return false;
        }
        #endregion
    }
}
