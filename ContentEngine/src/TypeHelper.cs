/*
 * Finds loaded types assignable to a given type and caches a name-sorted list of IPoco types.
 */
using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;

public static class TypeHelper
{
	static Type[] _pocoTypes;

	public static Type[] PocoTypes
	{
		get
		{
			// The list is built once, so assemblies loaded later are left out.
			if (_pocoTypes == null)
			{
				var l = GetTypesDerivedFrom(typeof(IPoco));
				l.Sort(delegate(Type a, Type b) { return String.Compare(a.Name, b.Name); });
				_pocoTypes = l.ToArray();
			}
			return _pocoTypes;
		}
	}

	public static List<Type> GetTypesDerivedFrom(Type t)
	{
		List<Type> list = new List<Type>();
		
		foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
			Type[] types = a.GetTypes();
			for (int i = 0; i < types.Length; i++) {
				// Matching interfaces and abstract types are included, and only t itself is
				// excluded.
				if (t.IsAssignableFrom(types[i]) && t != types[i]) {
					list.Add(types[i]);
				}
			}
		}

		return list;
	}
}
