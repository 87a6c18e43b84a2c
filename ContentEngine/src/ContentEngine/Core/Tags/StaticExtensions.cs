/*
 * Extension methods that edit a poco's two tag lists, SysTags and ContentTags. Add and Remove each
 * assign a freshly built list rather than changing the existing one. A null list is created on the
 * first Add. The group methods limit reads and writes to the tags named in a TagGroup, using the
 * same Add and Remove calls.
 */
using ContentEngine.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ContentEngine.Core.Tags
{
    public static class StaticExtensions
    {
        public static void MakeTemporary(this IPoco poco)
        {
            poco.AddSysTags(Tag.sys_temporary);
        }

        #region Sys Tags

        public static void AddSysTags(this IPoco poco, params string[] tags)
        {
            // A null list takes the passed tags as given, duplicates included. The merge branch
            // drops duplicates through Union.
            if (poco.SysTags == null)
            {
                poco.SysTags = tags.ToList();
            }
            else
            {
                // Example: SysTags [a, b] plus tags (b, c) gives [a, b, c], in first-seen order.
                poco.SysTags = poco.SysTags.Union(tags).Distinct().ToList();
            }
        }

        public static void RemoveSysTags(this IPoco poco, params string[] tags)
        {
            // Removing from a null list leaves it null; tags that are not present are ignored.
            if (poco.SysTags != null)
            {
                poco.SysTags = poco.SysTags.Where(t => !tags.Contains(t)).ToList();
            }
        }

        #endregion

        #region Content Tags

        /// <summary>
        /// Same rules as AddSysTags, applied to ContentTags.
        /// </summary>
        public static void AddContentTags(this IPoco poco, params string[] tags)
        {
            if (poco.ContentTags == null)
            {
                poco.ContentTags = tags.ToList();
            }
            else
            {
                poco.ContentTags = poco.ContentTags.Union(tags).Distinct().ToList();
            }
        }

        public static void RemoveContentTags(this IPoco poco, params string[] tags)
        {
            if (poco.ContentTags != null)
            {
                poco.ContentTags = poco.ContentTags.Where(t => !tags.Contains(t)).ToList();
            }
        }

        #endregion

        public static IEnumerable<string> GetContentTagsFromGroup(this IPoco poco, TagGroup group)
        {
            // Returns the group's tags that the poco carries, in group order, or null when either
            // list is null. The result is deferred: when enumerated, it reads the list objects
            // that were held at call time.
            if (group.TagsInGroup != null && poco.ContentTags != null)
            {
                return group.TagsInGroup.Intersect(poco.ContentTags);
            }
            return null;
        }

        public static void SetContentTagsFromGroup(this IPoco poco, TagGroup group, IEnumerable<string> tagsToUse)
        {
            if (group.TagsInGroup != null && group.TagsInGroup.Count > 0)
            {
                if (poco.ContentTags == null)
                {
                    // With no tags yet, the list becomes every distinct tag in tagsToUse, whether
                    // or not it is in the group.
                    poco.ContentTags = tagsToUse.Intersect(tagsToUse).ToList();
                }
                else
                {
                    // Otherwise only group tags change. Example: group [red, blue], ContentTags
                    // [red, big], tagsToUse [blue]. Removing red gives [big], then adding blue
                    // gives [big, blue].
                    for (int i = 0; i < group.TagsInGroup.Count; i++)
                    {
                        string groupedTag = group.TagsInGroup[i];
                        if (!tagsToUse.Contains(groupedTag))
                        {
                            poco.RemoveContentTags(groupedTag);
                        }
                        else
                        {
                            poco.AddContentTags(groupedTag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors GetContentTagsFromGroup over SysTags.
        /// </summary>
        public static IEnumerable<string> GetSysTagsFromGroup(this IPoco poco, TagGroup group)
        {
            if (group.TagsInGroup != null && poco.SysTags != null)
            {
                return group.TagsInGroup.Intersect(poco.SysTags);
            }
            return null;
        }

        /// <summary>
        /// Mirrors SetContentTagsFromGroup over SysTags, with the same null-list and group-only
        /// rules.
        /// </summary>
        public static void SetSysTagsFromGroup(this IPoco poco, TagGroup group, IEnumerable<string> tagsToUse)
        {
            if (group.TagsInGroup != null && group.TagsInGroup.Count > 0)
            {
                if (poco.SysTags == null)
                {
                    poco.SysTags = tagsToUse.Intersect(tagsToUse).ToList();
                }
                else
                {
                    for (int i = 0; i < group.TagsInGroup.Count; i++)
                    {
                        string groupedTag = group.TagsInGroup[i];
                        if (!tagsToUse.Contains(groupedTag))
                        {
                            poco.RemoveSysTags(groupedTag);
                        }
                        else
                        {
                            poco.AddSysTags(groupedTag);
                        }
                    }
                }
            }
        }
    }
}
