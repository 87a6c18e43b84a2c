/*
 * Reads the region tag groups, one per tier, from the repo's contextualization settings and finds
 * which of them a poco carries as system tags. Settings are fetched afresh on each call, and
 * missing settings or groups count as nothing to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.Core;
using ContentEngine.Core.Configuration;
using ContentEngine.Core.Interfaces;

namespace ContentEngine.Services.Contextualization
{
    public static class StaticExtensions
    {
        /// <summary>
        /// Returns null rather than throwing when the settings, their group list or the entry at
        /// tierIndex is missing, or when tierIndex is past the end.
        /// </summary>
        private static TagGroup GetRegionTagGroup(IRepo<IPoco, Guid> repo, int tierIndex)
        {
            var storeSettings = ContextualizationSettings.Get(repo);
            if (storeSettings == null || storeSettings.TagGroups == null || tierIndex >= storeSettings.TagGroups.Count || storeSettings.TagGroups[tierIndex] == null)
            {
                return null;
            }
            return storeSettings.TagGroups[tierIndex].Get();
        }

        public static IList<string> GetAllRegionTags(this IPoco poco, IRepo<IPoco, Guid> repo)
        {
            var storeSettings = ContextualizationSettings.Get(repo);
            // A poco without system tags yields a new empty list, never null.
            if (storeSettings == null || storeSettings.TagGroups == null || poco.SysTags == null || poco.SysTags.Count == 0)
            {
                return new List<string>();
            }
            List<string> regionTags = new List<string>();
            for (int tierIndex = 0; tierIndex < storeSettings.TagGroups.Count; tierIndex++)
            {
                var tagGroup = storeSettings.TagGroups[tierIndex] != null ? storeSettings.TagGroups[tierIndex].Get() : null;
                if (tagGroup != null && tagGroup.TagsInGroup.Count > 0)
                {
                    for (int j = 0; j < tagGroup.TagsInGroup.Count; j++)
                    {
                        string tag = tagGroup.TagsInGroup[j];
                        // Example: groups [eu, fr] and [fr, paris] with sys tags [paris, fr] give
                        // [fr, paris], in tier order, and the second fr is skipped.
                        if (poco.SysTags.Contains(tag) && !regionTags.Contains(tag))
                        {
                            regionTags.Add(tag);
                        }
                    }
                }
            }
            return regionTags;
        }
    }
}
