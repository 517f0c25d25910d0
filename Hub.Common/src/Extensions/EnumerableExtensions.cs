/*
 * Helpers over sequences that copy items into ObservableCollections or reusable arrays, run
 * actions over items and find an item's position; the NoAlloc variants fill a caller-supplied
 * target and return how many items they added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Hub.Common.Extensions
{
	public static class EnumerableExtensions
	{
		public static ObservableCollection<T> AsObservableCollection<T>(this IEnumerable<T> source) => new ObservableCollection<T>(source);
		/// <summary>
		/// Appends to target without clearing it, so earlier contents stay in front of the new
		/// items.
		/// </summary>
		public static int AsObservableCollectionNoAlloc<T>(this IEnumerable<T> source, ref ObservableCollection<T> target)
		{
			int count = 0;
			foreach (var item in source)
			{
				target.Add(item);
				count++;
			}
			return count;
		}
		public async static Task<ObservableCollection<T>> AsObservableCollectionAsync<T>(this IAsyncEnumerable<T> source)
		{
			var result = new ObservableCollection<T>();
			await using (var enumerator = source.GetAsyncEnumerator())
			{
				while (await enumerator.MoveNextAsync())
				{
					result.Add(enumerator.Current);
				}
			}
			return result;
		}
		public async static Task<int> AsObservableCollectionNoAllocAsync<T>(this IAsyncEnumerable<T> source, ObservableCollection<T> target)
		{
			int count = 0;
			await using (var enumerator = source.GetAsyncEnumerator())
			{
				while (await enumerator.MoveNextAsync())
				{
					// Locking on target itself keeps each Add apart from other code that locks the
					// same collection.
					lock (target)
						target.Add(enumerator.Current);
					count++;
				}
			}
			return count;
		}

		public static IEnumerable<T> Then<T>(this IEnumerable<T> source, Action<IEnumerable<T>> action)
		{
			action?.Invoke(source);
			return source;
		}
		/// <summary>
		/// Lazy: action runs for an item only when that item is enumerated, just before it is
		/// yielded, and again on every new enumeration.
		/// </summary>
		public static IEnumerable<T> Each<T>(this IEnumerable<T> source, Action<T> action)
		{
			using var iter = source.GetEnumerator();
			while (iter.MoveNext())
			{
				action?.Invoke(iter.Current);
				yield return iter.Current;
			}
		}
		public static void Each(this System.Collections.IEnumerable source, Action<object> action)
		{
			foreach (var item in source)
			{
				action(item);
			}
		}

		/// <summary>
		/// Grows the array to 6 when it is empty, then doubles it: 7 items into an empty array
		/// resize it to 6, then to 12, and return 7. Slots past the returned count are not cleared.
		/// </summary>
		public static int ToArrayNoAlloc<T>(this IEnumerable<T> source, ref T[] array)
		{
			int count = 0;
			foreach (var item in source)
			{
				if (array.Length == count)
					Array.Resize(ref array, count == 0 ? 6 : count * 2);
				array[count++] = item;
			}
			return count;
		}

		public static int IndexOf(this IEnumerable source, object obj)
		{
			int idx = 0;
			foreach (var item in source)
			{
				if (item == null && obj == null)
					return idx;
				if (item != null && item.Equals(obj))
					return idx;
				idx++;
			}
			return -1;
		}

		/// <summary>
		/// Null matches null; otherwise item.Equals(obj) decides, and -1 means nothing matched.
		/// </summary>
		public static int IndexOf<T>(this IEnumerable<T> source, T obj)
		{
			int idx = 0;
			foreach (var item in source)
			{
				if ((item == null) && (obj == null))
					return idx;
				if ((item != null) && item.Equals(obj))
					return idx;
				idx++;
			}
			return -1;
		}

	}
}
