/*
 * Fills an existing poco from JSON while keeping its identity and audit data. CopyFrom first saves
 * the UID, CID, owner, dates, author fields and both tag lists. It then populates the poco through
 * Json.settings from a JSON string, a JToken, or any other object serialized to JSON. Finally it
 * writes the saved values back, so the source can change only the other properties and, with
 * overwriteTags, the tags.
 */
using System;
using ContentEngine.Core.Queries;
using ContentEngine.Core.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.Core.Tags;

namespace ContentEngine.JsonNetHelpers
{
    public static class PocoExtensions
    {
        /// <summary>
        /// Tags a poco keeps through a tag overwrite.
        /// </summary>
        static string[] NonOverwriteTags = new string[]
        {
            "sys_local",
            "sys_temporary",
            "sys_internal"
        };
        public static void CopyFrom(this IPoco poco, object jsonStringOrJObjectToCopyFrom, bool overwriteTags = false)
        {
            Guid UIDstore = poco.UID;
            Guid CIDstore = poco.GetCID();
            string ownerstore = poco.Owner;
            DateTime createDatestore = poco.CreateDate;
            DateTime lastUpDatestore = poco.LastUpDate;
            string createdBystore = poco.CreatedBy;
            string updatedBystore = poco.UpdatedBy;
            List<string> sysTagsStore = poco.SysTags;
            List<string> contentTagsStore = poco.ContentTags;
            
            if (jsonStringOrJObjectToCopyFrom is String)
            {
                JsonConvert.PopulateObject((string)jsonStringOrJObjectToCopyFrom, poco, Json.settings);
            }
            else if (jsonStringOrJObjectToCopyFrom is JToken)
            {
                JsonSerializer.Create(Json.settings).Populate(((JToken)jsonStringOrJObjectToCopyFrom).CreateReader(), poco);
            }
            else
            {
                string jString = JsonConvert.SerializeObject(jsonStringOrJObjectToCopyFrom, Formatting.None, Json.settings);
                JsonConvert.PopulateObject(jString, poco, Json.settings);
            }

            poco.UID = UIDstore;
            poco.Owner = ownerstore;
            poco.CreateDate = createDatestore;
            poco.LastUpDate = lastUpDatestore;
            poco.CreatedBy = createdBystore;
            poco.UpdatedBy = updatedBystore;

            // Without overwrite, the original list objects are put back, discarding any tags the
            // source supplied.
            if (!overwriteTags)
            {
                poco.SysTags = sysTagsStore;
                poco.ContentTags = contentTagsStore;
            }
            else
            {
                // With overwrite, the source's tags stand, and any protected tags the poco held
                // before are added back. Example: SysTags that held sys_local regain it even when
                // the source omits it.
                if (sysTagsStore != null)
                {
                    poco.AddSysTags(sysTagsStore.Intersect(NonOverwriteTags).ToArray());
                }
                if (contentTagsStore != null)
                {
                    poco.AddContentTags(contentTagsStore.Intersect(NonOverwriteTags).ToArray());
                }
            }

            // CID is restored through SetCID, paired with the GetCID read above.
            poco.SetCID(CIDstore);
        }
    }
}
