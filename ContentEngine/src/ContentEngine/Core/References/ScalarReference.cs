/*
 * Refers to one poco by its content id. ShouldPocoBeInResults accepts a candidate of type T whose
 * CID equals the stored one. Value and Get therefore return the first such poco in the cache's
 * repository, or null. Value is recomputed on each read and excluded from serialization, which
 * leaves CID as the stored state.
 */
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using Newtonsoft.Json;
using System;

namespace ContentEngine.Core.References
{
    public class ScalarReference<T> : SingleQueryBase<T> where T : class, IPoco
    {
        public ScalarReference()
        {

        }
        /// <summary>
        /// Copies the poco's CID at construction; the poco itself is not kept.
        /// </summary>
        public ScalarReference(IPoco poco) : this(poco.GetCID()) { }
        public ScalarReference(Guid CID)
        {
            this.CID = CID;
        }
        
        public Guid CID { get; set; }
        
        public bool ShouldSerializeValue()
        {
            return false;
        }

        [JsonIgnore]
        new public T Value => this.Get();

        #region Assignment

        /// <summary>
        /// Create a reference to the poco with the given content id.
        /// </summary>
        public static ScalarReference<T> Set(Guid guid)
        {
            return new ScalarReference<T>(guid);
        }
        /// <summary>
        /// Create a reference using the syntax Reference = ScalarReference&lt;Story&gt;.Set(story1),
        /// </summary>
        public static ScalarReference<T> Set(T Item)
        {
            return new ScalarReference<T>(Item);
        }

        #endregion

        #region Overrides

        public override bool ShouldPocoBeInResults(IPoco candidate)
        {
            return candidate != null && candidate.GetCID() == CID && candidate is T;
        }

        #endregion
    }
}
