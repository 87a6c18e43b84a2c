/*
 * A data record implementing IPoco: virtual record-keeping properties (identifier, tags, creation
 * and update stamps, owner) followed by public fields for a hotspot's mode, hologram id, text
 * references, position, index and message.
 */
using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.References;
using ContentEngine.Core.Assets;

namespace Client.Data
{
    public class ARHotspotItem : IPoco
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

        public string mode;
        public string hologramID;
        /// <summary>
        /// Text fields are held as ScalarReference&lt;TextAsset&gt;, so each one holds a reference
        /// to a text asset rather than the text itself.
        /// </summary>
        public ScalarReference<TextAsset> buttonTitle;
        public float hotspotX;
        public float hotspotY;
        public float hotspotZ;
        public ScalarReference<TextAsset> infoTitle;
        public ScalarReference<TextAsset> infoBodyA;
        public ScalarReference<TextAsset> infoBodyB;
        public int index;
        public string message;
    }
}
