/*
 * A poco that names a set of tags. The tag group extensions use TagsInGroup to decide which of a
 * poco's content or system tags they read or replace.
 */
using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;

namespace ContentEngine.Core
{
    public class TagGroup : IPoco
    {
        /// <summary>
        /// The Set helpers skip a null or empty group; the Get helpers return null for a null one.
        /// </summary>
        public List<string> TagsInGroup;
        
        public virtual Guid UID { get; set; }

        public virtual List<string> ContentTags { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual string CreatedBy { get; set; }

        public virtual DateTime LastUpDate { get; set; }

        public virtual string Name { get; set; }

        public virtual string Owner { get; set; }

        public virtual List<string> SysTags { get; set; }

        public virtual string UpdatedBy { get; set; }
    }
}
