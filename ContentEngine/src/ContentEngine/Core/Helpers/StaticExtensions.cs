/*
 * Extension and factory helpers for IPoco objects and a few general types. GetTemporary and
 * MakeTemporaryCopy follow the same path: get a poco with a fresh UID (built by reflection, or
 * cloned through Copy), add the Tag.sys_temporary system tag if it is missing, then add it to the
 * given repo. The remaining methods are independent utilities for interface checks, list
 * iteration, pairwise zipping and enum flag tests.
 */
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Tags;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ContentEngine.Core.Helpers
{
    public static class StaticExtensions
    {
        /// <summary>
        /// Typed wrapper over the Type overload below; the cast back to T cannot fail, because the
        /// instance is built from typeof(T).
        /// </summary>
        public static T GetTemporary<T>(IRepo<IPoco, Guid> repo) where T : class, IPoco
        {
            return (T)GetTemporary(typeof(T), repo);
        }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on t, and the cast
        /// throws if t does not implement IPoco.
        /// </summary>
        public static IPoco GetTemporary(Type t, IRepo<IPoco, Guid> repo)
        {
            IPoco poco = (IPoco)Activator.CreateInstance(t);

            poco.UID = Guid.NewGuid();

            if (poco != null)
            {
                if (poco.SysTags == null || !poco.SysTags.Contains(Tag.sys_temporary))
                {
                    // The check above keeps the temporary tag from being added a second time by
                    // this method.
                    poco.AddSysTags(new string[] { Tag.sys_temporary });
                }
            }

            // The poco is stored in the repo before it is returned, so callers get an object the
            // repo already holds.
            repo.Add(poco);

            return poco;
        }

        /// <summary>
        /// What gets duplicated depends entirely on the type's own Clone implementation; any type
        /// that is not ICloneable throws here.
        /// </summary>
        public static IPoco Copy(this IPoco poco)
        {
            if (!(poco is ICloneable))
            {
                throw new Exception($"Cannot Copy() a {poco.GetType().Name} because it doesn't implement ICloneable.");
            }

            IPoco copy = (IPoco)((ICloneable)poco).Clone();

            // The clone is given a new UID so it does not share its identity with the original
            // when both sit in the same repo.
            copy.UID = Guid.NewGuid();

            return copy;
        }

        /// <summary>
        /// Same tagging and repo steps as GetTemporary, but applied to a clone from Copy, so a
        /// non-ICloneable poco throws before anything is added.
        /// </summary>
        public static IPoco MakeTemporaryCopy(this IPoco poco, IRepo<IPoco, Guid> repo)
        {
            IPoco copy = poco.Copy();

            if (copy != null)
            {
                if (copy.SysTags == null || !copy.SysTags.Contains(Tag.sys_temporary))
                {
                    copy.AddSysTags(new string[] { Tag.sys_temporary });
                }
            }

            repo.Add(copy);

            return copy;
        }

        public static bool IsImplementationOf(this Type baseType, Type interfaceType)
        {
            // GetInterfaces lists every interface the type implements, including inherited ones,
            // but only closed ones. So List<int> matches IList<int> and not the open IList<>.
            return baseType.GetInterfaces().Any(interfaceType.Equals);
        }

        /// <summary>
        /// Count is read again on each pass, so items added to the list by the action are visited
        /// too.
        /// </summary>
        public static void ForEach<T>(this IList<T> list, Action<T> action)
        {
            for (int i = 0; i < list.Count; i++)
            {
                action(list[i]);
            }
        }

        /// <summary>
        /// The arguments are checked here, outside the iterator, so a null argument throws at the
        /// call and not at the first enumeration.
        /// </summary>
        public static IEnumerable<TResult> ZipB4<TFirst, TSecond, TResult>(
            this IEnumerable<TFirst> first, IEnumerable<TSecond> second,
            Func<TFirst, TSecond, TResult> resultSelector)
        {
            if (first == null) throw new ArgumentNullException("first");
            if (second == null) throw new ArgumentNullException("second");
            if (resultSelector == null) throw new ArgumentNullException("resultSelector");
            return ZipIterator(first, second, resultSelector);
        }

        static IEnumerable<TResult> ZipIterator<TFirst, TSecond, TResult>(
            IEnumerable<TFirst> first, IEnumerable<TSecond> second,
            Func<TFirst, TSecond, TResult> resultSelector)
        {
            using (IEnumerator<TFirst> e1 = first.GetEnumerator())
                using (IEnumerator<TSecond> e2 = second.GetEnumerator())
                    while (e1.MoveNext() && e2.MoveNext())
                        yield return resultSelector(e1.Current, e2.Current);
        }

        public static bool HasFlag(this Enum variable, Enum value)
        {
            // check if from the same type.
            if (variable.GetType() != value.GetType())
            {
                throw new ArgumentException("The checked flag is not from the same type as the checked variable.");
            }

            // Both values are widened to their underlying numbers so the test works whatever the
            // enum's base type is.
            var numValue = Convert.ToUInt64(value);
            var numVariable = Convert.ToUInt64(variable);

            // True only when every bit of value is set in variable. For variable 6 (0110): value 2
            // (0010) gives 6&2=2, true; value 10 (1010) gives 6&10=2, false. A value of 0 is
            // always true.
            return (numVariable & numValue) == numValue;
        }
    }
}
