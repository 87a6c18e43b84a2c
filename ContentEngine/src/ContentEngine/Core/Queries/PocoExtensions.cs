/*
 * Finds the pocos a poco refers to through its query members. For each poco type, reflection picks
 * out the public instance fields and non-indexer properties that hold an IQuery, an IList or array
 * of queries, or an IDictionary with query values. The three member sets are cached per type.
 * GetReferencedPocos reads those members and flattens every query's Results into one distinct
 * array, and ReferencesPoco tests membership in that array.
 */
using ContentEngine.Core.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ContentEngine.Core.Queries
{
    public static class PocoExtensions
    {
        const BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public;

        /// <summary>
        /// Per-type reflection caches, each created on first use and filled once per type.
        /// </summary>
        static Dictionary<Type, MemberInfo[]> _queryMembers;
        static Dictionary<Type, MemberInfo[]> _queryIListMembers;
        static Dictionary<Type, MemberInfo[]> _queryIDictionaryMembers;

        public static bool ReferencesPoco(this IPoco poco, IPoco other)
        {
            // Builds the full reference list on every call. Contains uses the default equality of
            // the pocos.
            return GetReferencedPocos(poco).Contains(other);
        }

        public static IList<IPoco> GetReferencedPocos(this IPoco poco)
        {
            // The member lookups hit their caches after the first call for a type; only the value
            // reads below run each time.
            var queryMembers = GetQueryMembers(poco.GetType());
            var queryIListMembers = GetQueryIListMembers(poco.GetType());
            var queryIDictionaryMembers = GetQueryIDictionaryMembers(poco.GetType());

            // traverse query members
            var queryValues = from m in queryMembers
                               select GetValue(poco, m) into o
                               where o != null
                               select (IQuery)o;

            // traverse querylist members
            var queryListValues = from m in queryIListMembers
                               select (IEnumerable)GetValue(poco, m) into e
                               where e != null
                               from o in e.Cast<IQuery>()
                               where o != null
                               select o;

            // traverse queryiDictionary members
            var queryDictionaryValues = from m in queryIDictionaryMembers
                               select (IDictionary)GetValue(poco, m) into d
                               where d != null
                               from o in d.Values.Cast<IQuery>()
                               where o != null
                               select o;

            // combine all queries, then traverse results lists, converting each into IPoco[]
            // then Distinct(), then filter nulls out
            return queryValues.Concat(queryListValues).Concat(queryDictionaryValues)
                            .Where(q => q.Results != null)
                            .SelectMany(q => q.Results)
                            .Distinct()
                            .Where(p => p != null)
                            .ToArray();
        }

        static MemberInfo[] GetQueryMembers(Type t)
        {
            if (_queryMembers == null)
            {
                _queryMembers = new Dictionary<Type, MemberInfo[]>();
            }

            if (!_queryMembers.ContainsKey(t))
            {
                // Indexers are excluded because GetValue reads properties with no index arguments.
                // Example: a public field of a type derived from IQuery is kept, while a property
                // of type List<IQuery> is left to the list scan.
                _queryMembers[t] = t.GetFields(bindingFlags).Cast<MemberInfo>()
                    .Concat(t.GetProperties(bindingFlags)
                    .Where(p => p.GetIndexParameters().Length == 0).ToArray())
                    .Where(mi =>
                    typeof(IQuery).IsAssignableFrom(mi.GetUnderlyingType()))
                    .ToArray();
            }

            return _queryMembers[t];
        }

        static MemberInfo[] GetQueryIListMembers(Type t)
        {
            if (_queryIListMembers == null)
            {
                _queryIListMembers = new Dictionary<Type, MemberInfo[]>();
            }

            if (!_queryIListMembers.ContainsKey(t))
            {
                _queryIListMembers[t] = t.GetFields(bindingFlags).Cast<MemberInfo>()
                    .Concat(t.GetProperties(bindingFlags)
                    .Where(p => p.GetIndexParameters().Length == 0).ToArray())
                    .Where(m =>
                    {
                        var type = m.GetUnderlyingType();

                        if (type.IsGenericType)
                        {
                            var genType = type.GetGenericTypeDefinition();
                            var test = new Func<Type, bool>(ta =>
                                ta.IsGenericType &&
                                ta.GetGenericTypeDefinition() == typeof(IList<>));

                            // Matches a type whose generic definition is IList<> itself or
                            // implements IList<>. For List<MyQuery>, List<> implements IList<>, so
                            // the single generic argument MyQuery is then tested against IQuery.
                            if (test(genType) || genType.GetInterfaces().Any(test))
                            {
                                var genArgs = type.GetGenericArguments();
                                // A generic list type with more than one type argument is rejected
                                // even if it implements IList<>.
                                return genArgs.Length == 1 && typeof(IQuery).IsAssignableFrom(genArgs[0]);
                            }
                        }
                        else if (type.IsArray)
                        {
                            var elType = type.GetElementType();
                            return typeof(IQuery).IsAssignableFrom(elType);
                        }

                        return false;
                    })
                    .ToArray();
            }

            return _queryIListMembers[t];
        }

        static MemberInfo[] GetQueryIDictionaryMembers(Type t)
        {
            if (_queryIDictionaryMembers == null)
            {
                _queryIDictionaryMembers = new Dictionary<Type, MemberInfo[]>();
            }

            if (!_queryIDictionaryMembers.ContainsKey(t))
            {
                _queryIDictionaryMembers[t] = t.GetFields(bindingFlags).Cast<MemberInfo>()
                    .Concat(t.GetProperties(bindingFlags)
                    .Where(p => p.GetIndexParameters().Length == 0).ToArray())
                    .Where(m =>
                    {
                        var type = m.GetUnderlyingType();

                        if (type.IsGenericType)
                        {
                            var genType = type.GetGenericTypeDefinition();
                            var test = new Func<Type, bool>(ta =>
                                ta.IsGenericType &&
                                ta.GetGenericTypeDefinition() == typeof(IDictionary<,>));

                            if (test(genType) || genType.GetInterfaces().Any(test))
                            {
                                var genArgs = type.GetGenericArguments();
                                // Only the value type, the second generic argument, must be an
                                // IQuery. Dictionary<string, MyQuery> qualifies, but
                                // Dictionary<MyQuery, string> does not.
                                return genArgs.Length == 2 && typeof(IQuery).IsAssignableFrom(genArgs[1]);
                            }
                        }
                        return false;
                    })
                    .ToArray();
            }

            return _queryIDictionaryMembers[t];
        }

        static object GetValue(object obj, MemberInfo member)
        {
            if (member is PropertyInfo)
            {
                return ((PropertyInfo)member).GetValue(obj, null);
            }
            else if (member is FieldInfo)
            {
                return ((FieldInfo)member).GetValue(obj);
            }

            // Unreachable from the member scans above, which return only fields and properties.
            return null;
        }

        /// <summary>
        /// Used by the scans to read a member's declared type; the scans pass only fields and
        /// properties, so the throwing branch is not reached from them.
        /// </summary>
        static Type GetUnderlyingType(this MemberInfo member)
        {
            switch (member.MemberType)
            {
                case MemberTypes.Event: return ((EventInfo)member).EventHandlerType;
                case MemberTypes.Field: return ((FieldInfo)member).FieldType;
                case MemberTypes.Method: return ((MethodInfo)member).ReturnType;
                case MemberTypes.Property: return ((PropertyInfo)member).PropertyType;
                default:
                    throw new ArgumentException("Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo");
            }
        }
    }
}
