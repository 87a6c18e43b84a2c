using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.References;

namespace ContentEngine.Core.Assets
{
    /// <summary>
    /// Asset is the base class for all assets in the content engine.
    /// </summary>
    public abstract class Asset : IPoco
    {
        public virtual Guid UID { get; set; }
        public virtual List<string> ContentTags { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual string CreatedBy { get; set; }
        public virtual DateTime LastUpDate { get; set; }
        public virtual string Name { get; set; }
        public virtual string Owner { get; set; }
        public virtual List<string> SysTags { get; set; }
        public virtual string UpdatedBy { get; set; }

        /// <summary>
        /// The roles this Asset can assume within the context of an experience.
        /// </summary>
        public CollectionReference<AssetRole> Roles { get; set; }
    }

    public class AssetRole : IPoco
    {
        public virtual Guid UID { get; set; }
        public virtual List<string> ContentTags { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual string CreatedBy { get; set; }
        public virtual DateTime LastUpDate { get; set; }
        public virtual string Name { get; set; }
        public virtual string Owner { get; set; }
        public virtual List<string> SysTags { get; set; }
        public virtual string UpdatedBy { get; set; }

        /// <summary>
        /// The variants available for this role. 
        /// </summary>
        public CollectionReference<Variant> Variants;
    }
}
