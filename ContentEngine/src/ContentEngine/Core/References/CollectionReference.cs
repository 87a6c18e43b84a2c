/*
 * Holds an ordered list of content ids and resolves them through the list query base.
 * ShouldPocoBeInResults keeps a candidate of type T whose CID is in the list. Sort orders the
 * matches by their position in that list. As a result, Results follows the stored order, while
 * Value returns repository order.
 */
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using Newtonsoft.Json;
using System.Linq;
using System;
using System.Collections.Generic;

namespace ContentEngine.Core.References
{
    public class CollectionReference<T> : ListQueryBase<T> where T : class, IPoco
    {
        public CollectionReference()
        {
            this.CIDs = new List<Guid>();
        }
        public CollectionReference(IList<Guid> CIDs)
        {
            this.CIDs = new List<Guid>(CIDs);
        }

        public CollectionReference(IList<T> items)
        {
            // Each item's CID is read once here; later changes to the items are not tracked.
            this.CIDs = new List<Guid>(items.Select(i => i.GetCID()));
        }

        public bool ShouldSerializeValue()
        {
            return false;
        }
        [JsonIgnore]
        new public List<T> Value
        {
            get
            {
                return this.Get() ?? new List<T>();
            }
        }

        List<Guid> _cids;
        public List<Guid> CIDs
        {
            get {
                if (_cids == null)
                {
                    _cids = new List<Guid>();
                }
                return _cids; }
            set { _cids = value; }
        }

        #region Guids

        public static CollectionReference<T> Set(IList<Guid> cids)
        {
            return new CollectionReference<T>(cids);
        }
        #endregion

        #region Items

        public static CollectionReference<T> Set(IList<T> items)
        {
            return new CollectionReference<T>(items);
        }

        #endregion

        #region Overrides

        public override bool ShouldPocoBeInResults(IPoco candidate)
        {
            return CIDs != null && candidate != null && CIDs.Contains(candidate.GetCID()) && candidate is T;
        }

        public override List<T> Sort(List<T> list)
        {
            // Example: with CIDs [b, a] and matches found as a, b, the result is b, a. IndexOf
            // uses the first position, so a repeated id counts only where it first appears.
            return list.OrderBy(i => CIDs.IndexOf(i.GetCID())).ToList();
        }
        #endregion
    }
}
