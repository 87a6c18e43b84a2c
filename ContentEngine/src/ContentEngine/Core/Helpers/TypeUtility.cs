/*
 * Reflection lookups for types. PocoTypes scans the loaded assemblies once for IPoco
 * implementations and caches them sorted by name. GetUniquePocoTypeByName resolves a single type
 * from a class name, optionally loading a named assembly first.
 */
using ContentEngine.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ContentEngine.Core.Helpers
{
    public class TypeUtility
    {
        static Type[] _pocoTypes = null;
        public static Type[] PocoTypes
        {
            get
            {
                // Filled on first read and never refreshed, so assemblies loaded after that first
                // read are not reflected in the list.
                if (_pocoTypes == null)
                {
                    var list = GetTypesDerivedFrom(typeof(IPoco));
                    // Ordered by the short type name only, so two types with the same name in
                    // different namespaces sort next to each other in no fixed order.
                    list.Sort((a, b) => String.Compare(a.Name, b.Name));
                    _pocoTypes = list.ToArray();
                }

                return _pocoTypes;
            }
        }

        public static List<Type> GetTypesDerivedFrom(Type t)
        {
            var types = new List<Type>();
            // Only assemblies already loaded, and whose full name contains "Core", are searched.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.Contains("Core")))
            {
                var assemblyTypes = assembly.GetTypes();

                for (int i = 0; i < assemblyTypes.Length; i++)
                    if (t.IsAssignableFrom(assemblyTypes[i]) && t != assemblyTypes[i])
                        types.Add(assemblyTypes[i]);
            }

            return types;
        }

        /// <summary>
        ///     Gets the poco type defined by className and (if not null) assemblyName.
        /// </summary>
        public static Type GetUniquePocoTypeByName(string className, string assemblyName = null)
        {
            Type type = null;

            if (!String.IsNullOrEmpty(assemblyName))
            {
                try
                {
                    // Any failure to load the assembly or to find the type is swallowed, so the
                    // method returns null instead of throwing.
                    type = Assembly.Load(assemblyName).GetType(className);
                }
                catch
                {
                }
            }
            else
            {
                // Without an assembly-qualified name, Type.GetType searches only the calling
                // assembly and mscorlib, and returns null when nothing matches.
                type = Type.GetType(className);
            }

            return type;
        }
    }
}
