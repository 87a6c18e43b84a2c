/*
 * Orders Json.NET tokens first by kind, then with a comparer for that kind. The ranks run JValue,
 * JProperty, JArray, JObject, JConstructor, so any value sorts before any property, and so on. Two
 * tokens of the same kind go to that kind's comparer. The static constructor builds one shared
 * instance, exposed through Instance.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;

namespace ContentEngine.JsonNetHelpers
{
    public class JTokenComparer : IComparer<JToken>
    {
        static JTokenComparer instance;
        readonly Dictionary<Type, KeyValuePair<int, IComparer<JToken>>> dict;
        JTokenComparer()
        {
            this.dict = new Dictionary<Type, KeyValuePair<int, IComparer<JToken>>>
            {
                {typeof(JValue), new KeyValuePair<int, IComparer<JToken>>(0, new JValueComparer() )},
                {typeof(JProperty), new KeyValuePair<int, IComparer<JToken>>(1, new JPropertyComparer())},
                {typeof(JArray), new KeyValuePair<int, IComparer<JToken>>(2, new JArrayComparer())},
                {typeof(JObject), new KeyValuePair<int, IComparer<JToken>>(3, new JObjectComparer())},
                {typeof(JConstructor), new KeyValuePair<int, IComparer<JToken>>(4, new JConstructorComparer())},
            };
        }

        static JTokenComparer()
        {
            instance = new JTokenComparer();
        }

        public static JTokenComparer Instance { get { return instance; } }

        #region IComparer<JToken> Members

        public int Compare(JToken x, JToken y)
        {
            // JRaw derives from JValue but has no dictionary entry, so it is refused here with a
            // clear message.
            if (x is JRaw || y is JRaw)
                throw new InvalidOperationException("Tokens of type JRaw cannot be sorted");

            if (object.ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            // The lookup uses the exact runtime type, so an unlisted token type throws
            // KeyNotFoundException. Example: a JValue against a JArray gives 0.CompareTo(2), which
            // is -1.
            var xPair = dict[x.GetType()];
            var yPair = dict[y.GetType()];
            int result;
            if ((result = xPair.Key.CompareTo(yPair.Key)) != 0)
                return result;
            if (xPair.Value != yPair.Value)
                throw new InvalidOperationException("inconsistent dictionary values");

            return yPair.Value.Compare(x, y);
        }

        #endregion
    }
}
