using System.Collections.Generic;

namespace PELVENIX.Utility
{
	/// <summary>
	/// Result of List.Diff. All three lists are always created, even when empty.
	/// </summary>
	public class ListDiff<T>
	{
		// Items that are in both lists
		public List<ListMovedItem<T>> inBoth;

		// Items in the first list only
		public List<T> inFirstListOnly;

		// Items in the second list only
		public List<T> inSecondListOnly;

		public ListDiff()
		{
			inBoth = new List<ListMovedItem<T>>();
			inFirstListOnly = new List<T>();
			inSecondListOnly = new List<T>();
		}
	}

	/// <summary>
	/// IndexA is the item's position in the first list. IndexB is its first position in the second
	/// list.
	/// </summary>
	public class ListMovedItem<T>
	{
		public T Item;
		public int IndexA;
		public int IndexB;

		public ListMovedItem(T item, int indexA, int indexB)
		{
			Item = item;
			IndexA = indexA;
			IndexB = indexB;
		}
	}
}
