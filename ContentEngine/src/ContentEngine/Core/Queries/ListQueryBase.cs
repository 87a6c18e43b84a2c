/*
 * Lists every poco of type T, from the repository of HomeCache (or of ActiveCache when HomeCache
 * is null), that passes ShouldPocoBeInResults. Subclasses override ShouldPocoBeInResults to define
 * the query. Results passes that list through the overridable Sort hook and exposes it as IPoco.
 * JsonIgnore and ShouldSerializeResults keep the computed values out of Json.NET output.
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
    public abstract class ListQueryBase<T> : QueryBase<T>, IListQuery<T> where T : IPoco
    {
        protected ListQueryBase() { }
        
        #region Properties

        [JsonIgnore]
        public List<T> Value
        {
            get { return this.Get(); }
        }

        #endregion

        #region Methods

        public List<T> Get()
        {
            var cache = HomeCache ?? ActiveCache;

            // With neither cache set, the result is empty and the repository is not touched.
            return cache == null ?
                new List<T>() :
                Get(cache.Repository);
        }

        /// <summary>
        /// Each call reruns the repository scan and caches nothing, so Value, Get and Results each
        /// query afresh.
        /// </summary>
        public virtual List<T> Get(IRepo<IPoco, Guid> repo)
        {
            return repo.GetAllOfType<T>()
                .Where(p => this.ShouldPocoBeInResults(p))
                .ToList();
        }

        [JsonIgnore]
        public override IList<IPoco> Results
        {
            get { return Sort(this.Get()).Cast<IPoco>().ToList(); }
        }

        /// <summary>
        /// The default keeps repository order. Only Results applies Sort; Get and Value do not.
        /// </summary>
        public virtual List<T> Sort(List<T> list)
        {
            return list;
        }

        public bool ShouldSerializeResults()
        {
            return false;
        }

        #endregion
    }
}
