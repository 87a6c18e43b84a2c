/*
 * Static checks that map a field value to PASSED or an issue code, holding no state beyond
 * constants. Each rule other than Required recurses into a query's Results, then checks the value
 * itself by type. The text rules check strings and TextAsset localized values, the list rules
 * check ICollection counts, and the role rule checks Asset roles. A value whose type a rule does
 * not test passes that rule.
 */
using ContentEngine.Core.Assets;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using ContentEngine.Core.References;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;

namespace ContentEngine.Core.Validation
{
    /// <summary>
    /// Each rule returns PASSED or one ISSUE_ code. For a query value, each result is checked as a
    /// value of its own, and the first failing code is returned; a query whose Results is null is
    /// not found.
    /// </summary>
    public static class ValidationRules
    {
        /// <summary>
        /// Email pattern for TextMatchesRegex; how it treats letter case depends on the
        /// RegexOptions passed, such as IgnoreCase.
        /// </summary>
        public const string REGEX_EMAIL = @"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+(?:[A-Z]{2}|com|org|net|edu|gov|mil|biz|info|mobi|name|aero|asia|jobs|museum)$";

        /// <summary>
        /// The same address pattern, wrapped in an alternative that also accepts empty text.
        /// </summary>
        public const string REGEX_EMPTY_OR_EMAIL = "(^$|^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+(?:[A-Z]{2}|com|org|net|edu|gov|mil|biz|info|mobi|name|aero|asia|jobs|museum)$)";

        /// <summary>
        /// Codes are plain ints. PASSED is the only success value, and each issue code names one
        /// failing rule.
        /// </summary>
        public const int PASSED = 0;
        public const int ISSUE_NOT_FOUND = 1;
        public const int ISSUE_TEXT_TOO_SHORT = 2;
        public const int ISSUE_TEXT_TOO_LONG = 3;
        public const int ISSUE_TEXT_DOESNT_MATCH_REGEX = 4;
        public const int ISSUE_LIST_TOO_SHORT = 5;
        public const int ISSUE_LIST_TOO_LONG = 6;
        public const int ISSUE_ASSET_NEEDS_ROLE = 7;

        #region Rules

        public static int Required(object value)
        {
            // Fails only for null, or for a query whose Results is null or an IList with Count 0.
            // Any other non-null value passes whatever it holds. Results may be read up to three
            // times here.
            if (value == null || (value is IQuery && (((IQuery)value).Results == null || (((IQuery)value).Results is System.Collections.IList && ((System.Collections.IList)((IQuery)value).Results).Count == 0))))
            {
                return ISSUE_NOT_FOUND;
            }

            return PASSED;
        }

        /// <summary>
        /// maxLength is inclusive: a string exactly maxLength long passes.
        /// </summary>
        public static int TextMaxLength(object value, int maxLength)
        {
            if (value == null)
            {
                return ISSUE_NOT_FOUND;
            }
            // The loop returns only on failure. A passing query then falls through to the type
            // checks on the query object itself.
            if (value is IQuery)
            {
                System.Collections.Generic.IList<IPoco> asList = ((IQuery)value).Results;
                if (asList == null)
                {
                    return ISSUE_NOT_FOUND;
                }

                // A null entry, such as the one a single query yields when nothing matches,
                // recurses with null and returns ISSUE_NOT_FOUND.
                foreach (IPoco item in asList)
                {
                    int itemResult = TextMaxLength(item, maxLength);
                    if (itemResult != ValidationRules.PASSED)
                    {
                        return itemResult;
                    }
                }
            }

            if (value is string)
            {
                if (((string)value).Length > maxLength)
                {
                    return ISSUE_TEXT_TOO_LONG;
                }
            }
            else if (value is TextAsset)
            {
                // Every language must fit, and a null localized value also counts as too long.
                // Example: with maxLength 5 and values "hello" and "hello!", the second returns
                // ISSUE_TEXT_TOO_LONG.
                foreach (KeyValuePair<string, string> kvp in ((TextAsset)value).LocalizedValues)
                {
                    if (kvp.Value == null || kvp.Value.Length > maxLength)
                    {
                        return ISSUE_TEXT_TOO_LONG;
                    }
                }
            }
            return PASSED;
        }
        /// <summary>
        /// Mirrors TextMaxLength with the comparison reversed; a length equal to minLength passes.
        /// </summary>
        public static int TextMinLength(object value, int minLength)
        {
            if (value == null)
            {
                return ISSUE_NOT_FOUND;
            }
            if (value is IQuery)
            {
                System.Collections.Generic.IList<IPoco> asList = ((IQuery)value).Results;
                if (asList == null)
                {
                    return ISSUE_NOT_FOUND;
                }

                foreach (IPoco item in asList)
                {
                    int itemResult = TextMinLength(item, minLength);
                    if (itemResult != ValidationRules.PASSED)
                    {
                        return itemResult;
                    }
                }
            }

            // Example: with minLength 3, "ab" returns ISSUE_TEXT_TOO_SHORT, while a string of
            // length 3 passes.
            if (value is string)
            {
                if (((string)value).Length < minLength)
                {
                    return ISSUE_TEXT_TOO_SHORT;
                }
            }
            else if (value is TextAsset)
            {
                // As in TextMaxLength, a null localized value fails, here as too short.
                foreach (KeyValuePair<string, string> kvp in ((TextAsset)value).LocalizedValues)
                {
                    if (kvp.Value == null || kvp.Value.Length < minLength)
                    {
                        return ISSUE_TEXT_TOO_SHORT;
                    }
                }
            }
            return PASSED;
        }

        public static int TextMatchesRegex(object value, string pattern, RegexOptions options)
        {

            if (value == null)
            {
                return ISSUE_NOT_FOUND;
            }

            // Built once per call, including each recursive call for query entries. IsMatch
            // succeeds on a match anywhere in the text unless the pattern is anchored.
            Regex regx = new Regex(pattern, options);

            if (value is IQuery)
            {
                System.Collections.Generic.IList<IPoco> asList = ((IQuery)value).Results;
                if (asList == null)
                {
                    return ISSUE_NOT_FOUND;
                }

                foreach (IPoco item in asList)
                {
                    int itemResult = TextMatchesRegex(item, pattern, options);
                    if (itemResult != ValidationRules.PASSED)
                    {
                        return itemResult;
                    }
                }
            }

            if (value is string)
            {
                if (!regx.IsMatch((string)value))
                {
                    return ISSUE_TEXT_DOESNT_MATCH_REGEX;
                }
            }
            else if (value is TextAsset)
            {
                foreach (KeyValuePair<string, string> kvp in ((TextAsset)value).LocalizedValues)
                {
                    // A null localized value fails as not matching.
                    if (kvp.Value == null || !regx.IsMatch(kvp.Value))
                    {
                        return ISSUE_TEXT_DOESNT_MATCH_REGEX;
                    }
                }
            }
            return PASSED;
        }

        /// <summary>
        /// A minCount of zero or less lets every collection pass.
        /// </summary>
        public static int ListMinCount(object value, int minCount)
        {
            if (value == null)
            {
                return ISSUE_NOT_FOUND;
            }

            if (value is IQuery)
            {
                System.Collections.Generic.IList<IPoco> asList = ((IQuery)value).Results;
                if (asList == null)
                {
                    return ISSUE_NOT_FOUND;
                }

                foreach (IPoco item in asList)
                {
                    int itemResult = ListMinCount(item, minCount);
                    if (itemResult != ValidationRules.PASSED)
                    {
                        return itemResult;
                    }
                }
            }

            // Counts apply only to ICollection values; a non-collection passes. Example: minCount
            // 2 with a one-element list returns ISSUE_LIST_TOO_SHORT.
            if (value is ICollection)
            {
                if (((ICollection)value).Count < minCount)
                {
                    return ISSUE_LIST_TOO_SHORT;
                }
            }
            return PASSED;
        }

        public static int ListMaxCount(object value, int maxCount)
        {
            if (value == null)
            {
                return ISSUE_NOT_FOUND;
            }
            
            if (value is IQuery)
            {
                System.Collections.Generic.IList<IPoco> asList = ((IQuery)value).Results;
                if (asList == null)
                {
                    return ISSUE_NOT_FOUND;
                }

                foreach (IPoco item in asList)
                {
                    int itemResult = ListMaxCount(item, maxCount);
                    if (itemResult != ValidationRules.PASSED)
                    {
                        return itemResult;
                    }
                }
            }

            if (value is ICollection)
            {
                // Example: maxCount 3 with four elements returns ISSUE_LIST_TOO_LONG; exactly 3
                // passes.
                if (((ICollection)value).Count > maxCount)
                {
                    return ISSUE_LIST_TOO_LONG;
                }
            }
            return PASSED;
        }

        /// <summary>
        /// Uses the same null and query handling as the text rules, and also walks plain
        /// collections.
        /// </summary>
        public static int AssetHasRole(object value, AssetRole role)
        {
            if (value == null)
            {
                return ISSUE_NOT_FOUND;
            }
            
            if (value is IQuery)
            {
                System.Collections.Generic.IList<IPoco> asList = ((IQuery)value).Results;
                if (asList == null)
                {
                    return ISSUE_NOT_FOUND;
                }

                foreach (IPoco item in asList)
                {
                    int itemResult = AssetHasRole(item, role);
                    if (itemResult != ValidationRules.PASSED)
                    {
                        return itemResult;
                    }
                }
            }

            // Collection elements that are not Asset are skipped; each Asset element must hold the
            // role.
            if (value is ICollection)
            {
                foreach (var item in (ICollection)value)
                {
                    if (item is Asset && !AssetHasRole((Asset)item, role))
                    {
                        return ISSUE_ASSET_NEEDS_ROLE;
                    }
                }
            }

            // A value that is itself an Asset is checked after the collection step and decides the
            // result directly.
            if (value is Asset)
            {
                return AssetHasRole((Asset)value, role) ? PASSED : ISSUE_ASSET_NEEDS_ROLE;
            }

            return PASSED;
        }

        /// <summary>
        /// True when any entry of Roles.Get() equals role by ==. A null Roles means no roles, so
        /// the check fails.
        /// </summary>
        static bool AssetHasRole(Asset value, AssetRole role)
        {
            if (value.Roles != null)
            {
                foreach (var r in value.Roles.Get())
                {
                    if (r == role)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
