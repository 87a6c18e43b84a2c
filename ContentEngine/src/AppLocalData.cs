/*
 * Keeps app-wide local data as a single record in the CE data store, found by its "@AppLocalData"
 * system tag and created on first use if missing. LastSyncTime is a plain field, while the other
 * members are virtual properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.App;
using ContentEngine.Core.Interfaces;

public class AppLocalData : IPoco
{
    private static AppLocalData _ref = null;
    public static AppLocalData Get() {
        // The store is queried only while _ref is null, so every call after the first returns the
        // cached instance without reading the store again.
        if(_ref == null) {
            _ref = CE.Data.GetAllWithTag<AppLocalData>("@AppLocalData").FirstOrDefault();
            if(_ref == null) {
                // A newly created record gets both tags, so the next tag lookup finds it, and it
                // is added to the store at once.
                _ref = new AppLocalData { SysTags = new List<string> { "sys_local", "@AppLocalData" } };
                CE.Data.Add(_ref);
            }
        }
        return _ref;
    }

    public virtual Guid UID { get; set; }
    public virtual List<string> ContentTags { get; set; }
    public virtual DateTime CreateDate { get; set; }
    public virtual string CreatedBy { get; set; }
    public virtual DateTime LastUpDate { get; set; }
    public virtual string Name { get; set; }
    public virtual string Owner { get; set; }
    public DateTime? LastSyncTime;
    public virtual List<string> SysTags { get; set; }
    public virtual string UpdatedBy { get; set; }
}
