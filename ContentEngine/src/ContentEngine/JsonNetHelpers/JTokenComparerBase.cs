using System.Collections.Generic;
using ContentEngine.Core.Helpers;
using Newtonsoft.Json.Linq;

namespace ContentEngine.JsonNetHelpers
{
    /// <summary>
    /// Base of the per-kind comparers that JTokenComparer dispatches to; each gets only tokens of
    /// its own kind.
    /// </summary>
    public abstract class JTokenComparerBase<TJToken> : IComparer<JToken> where TJToken : JToken
    {
        public int Compare(JToken x, JToken y)
        {
            return CompareDerived((TJToken)x, (TJToken)y);
        }

        protected abstract int CompareDerived(TJToken x, TJToken y);

        /// <summary>
        /// Compares the children pairwise in order, then the number of children.
        /// </summary>
        protected int CompareItemsInOrder(JContainer x, JContainer y)
        {
            var comparedItems = x.Children().ZipB4(y.Children(), (xi, yi) => JTokenComparer.Instance.Compare(xi, yi));

            foreach (int c in comparedItems)
            {
                if (c != 0)
                    return c;
            }

            return x.Count.CompareTo(y.Count);
        }
    }
}
