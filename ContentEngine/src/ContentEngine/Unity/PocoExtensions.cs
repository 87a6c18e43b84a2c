/*
 * Builds a display label for a poco from an optional state prefix taken from its system tags, its
 * name, and its CID in parentheses.
 */
using System;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;

namespace ContentEngine.Unity
{
    public static class PocoExtensions
    {
        public static string GetDetailedName(this IPoco poco)
        {
            var state = string.Empty;

            if (poco.SysTags != null)
            {
                // When both tags are present, sys_local wins; for example a local poco named Hero
                // becomes "[LOCAL] Hero (cid)".
                if (poco.SysTags.Contains("sys_local")) state = "[LOCAL] ";
                else if (poco.SysTags.Contains("sys_temporary")) state = "[TEMP] ";
            }

            return string.Format("{0}{1} ({2})", state, poco.Name, ContextualizationService.GetCID(poco));
        }
    }
}
