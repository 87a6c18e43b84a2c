using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Interfaces
{
    /// <summary>
    /// A record of the content engine: every asset, setting and app data block is one, keyed by UID.
    /// </summary>
    public interface IPoco
    {
        Guid UID { get; set; }
        List<string> ContentTags { get; set; }
        List<string> SysTags { get; set; }
        DateTime CreateDate { get; set; }
        DateTime LastUpDate { get; set; }
        string CreatedBy { get; set; }
        string UpdatedBy { get; set; }
        string Name { get; set; }
        string Owner { get; set; }
    }
}
