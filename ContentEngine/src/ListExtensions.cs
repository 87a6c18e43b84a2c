/*
 * Adds an in-place Fisher–Yates shuffle to any IList, drawing indexes from ThreadSafeRandom's
 * per-thread generator.
 */
using System.Collections.Generic;

public static class ListExtensions
{
	public static void Shuffle<T>(this IList<T> list)
	{
		int n = list.Count;
		while (n > 1)
		{
			n--;

			int k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}
}
