/*
 * Picks, for each content ID, the version of a poco that best fits the current context tags. Pocos
 * are filtered by type and optionally by tag, then grouped by the Guid that GetCID returns. Each
 * group is reduced to one winner by scoring every version against the repo's
 * ContextualizationSettings tag groups. The shared ContextFlags list supplies the context tags,
 * position by position, to the GetContextualized and GetAllContextualized methods.
 */
using ContentEngine.Core.Caches;
using ContentEngine.Core.Configuration;
using ContentEngine.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ContentEngine.Core.Queries
{
    public static class ContextualizationService
    {
        /// <summary>
        /// Shared static context, read by position: entry i is the current tag for tag group i
        /// during scoring.
        /// </summary>
        public static List<string> ContextFlags = new List<string>();
        public static string CID_PREFIX = "CID:";

        public static Guid GetCID(this IPoco poco)
        {
            // A null poco yields Guid.Empty rather than throwing.
            if (poco == null)
            {
                return Guid.Empty;
            }

            return poco.UID;
        }

        public static void SetCID(this IPoco poco, Guid CID)
        {

        }

        public static T GetContextualized<T>(IRepo<IPoco, Guid> repo, IList<IPoco> allPocos, Guid CID) where T : IPoco
        {
            var versions = GetVersions<T>(allPocos, CID);
            return SelectMostRelevantFromVersions(repo, versions.ToList(), ContextFlags);
        }

        public static IList<T> GetAllContextualizedOfType<T>(IRepo<IPoco, Guid> repo, IList<IPoco> allPocos) where T : IPoco
        {
            return SelectRelevant<T>(repo, allPocos.ToList(), ContextFlags);
        }

        public static IList<T> GetAllContextualizedWithTag<T>(IRepo<IPoco, Guid> repo, IList<IPoco> allPocos, string tag) where T : IPoco
        {
            // A poco matches if the tag is in either SysTags or ContentTags; a null list counts as
            // not containing it.
            var filteredPocos = allPocos.Where(p => p is T && ((p.SysTags != null && p.SysTags.Contains(tag)) || (p.ContentTags != null && p.ContentTags.Contains(tag))));
            return SelectRelevant<T>(repo, filteredPocos.ToList(), ContextFlags);
        }

        public static IList<T> GetVersions<T>(IList<IPoco> allPocos, Guid CID) where T : IPoco
        {
            return allPocos.Where(p => p is T && GetCID(p) == CID).Cast<T>().ToList();
        }

        public static IDictionary<Guid, IList<T>> GetAllVersionsOfType<T>(IList<IPoco> allPocos) where T : IPoco
        {
            var pocos = allPocos.Where(p => p is T).Cast<T>().ToList();
            return GroupPocosByCID<T>(pocos);
        }

        public static IDictionary<Guid, IList<T>> GetAllVersionswithTag<T>(IList<IPoco> allPocos, string tag) where T : IPoco
        {
            var pocos = allPocos.Where(p => p is T && ((p.SysTags != null && p.SysTags.Contains(tag)) || (p.ContentTags != null && p.ContentTags.Contains(tag)))).Cast<T>().ToList();
            return GroupPocosByCID<T>(pocos);
        }

        public static IDictionary<Guid, IList<T>> GroupPocosByCID<T>(IList<T> pocos) where T : IPoco
        {
            var dict = new Dictionary<Guid, IList<T>>();
            for (int index = 0; index < pocos.Count; index++)
            {
                T poco = pocos[index];
                Guid CID = poco.GetCID();
                // Keeps input order within each group, so versions appear in the order they were
                // listed.
                if (!dict.ContainsKey(CID))
                {
                    dict[CID] = new List<T>();
                }
                dict[CID].Add(poco);
            }
            return dict;
        }

        public static T SelectMostRelevantFromVersions<T>(IRepo<IPoco,Guid> repo, IList<T> versions, List<string> currentContextTags) where T : IPoco
        {
            // A lone version is kept only if it scores above zero; a score of zero or less means
            // no version fits.
            if (versions.Count == 1)
            {
                return GetVersionRelevanceScore(repo, currentContextTags, versions[0]) > 0 ? versions[0] : default(T);
            }
            if (versions.Count == 0)
            {
                return default(T);
            }
            // With two or more versions, the highest score wins even when it is zero or negative,
            // and equal scores go to the version whose UID compares larger. For example, scores 4,
            // 10 and 10 keep whichever of the two tens has the greater UID.
            return versions.Aggregate((i1, i2) =>
            {
                var i1Score = GetVersionRelevanceScore(repo, currentContextTags, i1);
                var i2Score = GetVersionRelevanceScore(repo, currentContextTags, i2);
                return (i1Score > i2Score || (i1Score == i2Score && i1.UID.CompareTo(i2.UID) > 0)) ? i1 : i2;
            });
        }

        public static IList<T> SelectRelevant<T>(IRepo<IPoco, Guid> repo, IList<IPoco> pocos, List<string> currentContextTags) where T : IPoco
        {
            var pocosOfType = pocos.Where(p => p is T).Cast<T>().ToList();
            var groupedByCID = GroupPocosByCID<T>(pocosOfType);
            var rVal = new List<T>();
            foreach (var kvp in groupedByCID)
            {
                var it = SelectMostRelevantFromVersions<T>(repo, kvp.Value.ToList(), currentContextTags);
                // A null result means the group produced no relevant version, so it is left out.
                if (it != null)
                {
                    rVal.Add(it);
                }
            }
            return rVal;
        }

        public static int GetVersionRelevanceScore(IRepo<IPoco, Guid> repo, List<string> currentContextTags, IPoco poco)
        {
            // Settings are fetched from the repo on each call; without settings or tag groups,
            // every poco scores 0.
            var settings = ContextualizationSettings.Get(repo);
            int returnVal = 0;
            if (settings == null) { return returnVal; }
            if (settings.TagGroups == null) { return returnVal; }
            int value = 1;
            for (int i = 0; i < settings.TagGroups.Count; i++)
            {
                // Weights double per group index (2, 4, 8, ...), and the doubling happens before
                // the null check, so a missing group still shifts the weights of later groups.
                value = value * 2;
                TagGroup tagGroup = settings.TagGroups[i].Get();
                if (tagGroup == null)
                {
                    continue;
                }

                string currentEngineTag = null;
                // Groups past the end of the context list have no current tag and add nothing.
                if (currentContextTags.Count > i)
                {
                    currentEngineTag = currentContextTags[i];
                }

                if (currentEngineTag != null)
                {
                    bool containsCurrentEngineTag = false;
                    bool containsOtherEngineTags = false;
                    for (int j = 0; poco.SysTags != null && j < poco.SysTags.Count; j++)
                    {
                        string tag = poco.SysTags[j];
                        // Only SysTags that belong to this group count; ContentTags are never
                        // scored.
                        if (!tagGroup.TagsInGroup.Contains(tag))
                        {
                            continue;
                        }
                        if (tag == currentEngineTag)
                        {
                            containsCurrentEngineTag = true;
                        }
                        else
                        {
                            containsOtherEngineTags = true;
                        }

                        if (containsOtherEngineTags && containsCurrentEngineTag)
                        {
                            break;
                        }
                    }

                    // An exact match adds weight+2, the current tag plus other group tags adds
                    // weight+1, only other tags returns -1 at once, and no tags from the group
                    // ends scoring with the total so far. With context [en, mobile], en in group 0
                    // and mobile in group 1: SysTags {en, mobile} give 2+2, then 4+2, so 10;
                    // SysTags {en} give 4 and stop at group 1.
                    if (containsCurrentEngineTag && !containsOtherEngineTags)
                    {
                        returnVal += value + 2;
                    }
                    else if (containsCurrentEngineTag && containsOtherEngineTags)
                    {
                        returnVal += value + 1;
                    }
                    else if (!containsCurrentEngineTag && containsOtherEngineTags)
                    {
                        return -1;
                    }
                    else
                    {
                        return returnVal;
                    }
                }
            }

            return returnVal;
        }
    }
}
