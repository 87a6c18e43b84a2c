/*
 * Metadata record for one stored file, carrying the common IPoco bookkeeping fields alongside file
 * details. It points back to an asset and to a variant through references. It records the
 * language, target platforms, whether it is the source file, a revision GUID, the size in bytes
 * and a remote URL. Media-specific subclasses add their own measurements.
 */
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.References;
using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Assets
{
    public class FileInfo : IPoco
    {
        public bool IsSource { get; set; }

        public List<string> Platforms { get; set; }

        public ScalarReference<Variant> Variant { get; set; }

        public string LanguageCode { get; set; }

        public string FileName;

        public string Extension;

        public Guid Revision;

        public long Bytes;

        public string RemoteURL;

        public ScalarReference<Asset> Asset;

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
