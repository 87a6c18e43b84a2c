using System;
using System.Collections.Generic;

namespace PELVENIX.Utility
{
	public static class ListExtensions
	{
		/// <summary>
		/// Checks the list on the object using the other list. This does not
		/// modify this or the other list.
		/// </summary>
		/// <typeparam name="T">Generic list type</typeparam>
		/// <param name="list">List that contains all items to check against</param>
		/// <param name="other">List that this check will be based on</param>
		/// <returns>ListDiff containing items found in the first list, in both, and in the other list</returns>
		public static ListDiff<T> Diff<T>(this List<T> list, List<T> other)
		{
			var result = new ListDiff<T>();

			var cloneOther = new List<T>(other);

			for (int i = 0; i < list.Count; i++) {
				//Ignore null items
				if (list[i] == null) continue;

				//Cache some values
				var item = list[i];
				var indexA = i;
				// IndexOf finds the first equal item in other. With duplicates, each copy in list
				// gets the same IndexB, and each match removes only one copy from cloneOther.
				var indexB = other.IndexOf(item);

				//Check if in other, and store both in "inBoth" list, otherwise store in "inFirstListOnly" list
				if (indexB >= 0) {
					result.inBoth.Add(new ListMovedItem<T>(item, indexA, indexB));
					// Removing matched items from the copy leaves only the items found in other
					// alone.
					cloneOther.Remove(item);
				} else result.inFirstListOnly.Add(item);
			}

			for (int i = 0; i < cloneOther.Count; i++) {
				//Ignore null items
				if (cloneOther[i] == null) continue;

				result.inSecondListOnly.Add(cloneOther[i]);
			}

			return result;
		}

		public static void For<T>(this List<T> list, Action<int, T> action)
		{
			for (var i = 0; i < list.Count; i++) {
				action.Invoke(i, list[i]);
			}
		}
	}
}
