/*
 * Extends sequences with helpers for iterating, filtering, splitting and joining. The splitting
 * helpers are iterators, so their work runs only as the caller enumerates, and that includes their
 * argument checks. Paginate walks the source once and hands out fresh lists, while the count-based
 * Partition counts the source before walking it. The predicate-based Partition makes its two
 * results share one enumerator and two queues through PartitionHelper. ForEach, IsNullOrEmpty,
 * TypedAs and JoinAsText accept a null source and treat it as nothing to do, as empty, or as null
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Zenlero.Extensions
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// A null sequence is a silent no-op. Otherwise the action runs on each element in
		/// enumeration order.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			if (null == items)
			{
				return;
			}

			foreach (var element in items)
			{
				action(element);
			}
		}

		public static void ForEach<T>(this IEnumerable<T> items, Action<T, int> action)
		{
			if (null == items)
			{
				return;
			}

			// The index starts at 0 and counts every element visited, so it matches the element's
			// position in the sequence.
			int index = 0;
			foreach (var element in items)
			{
				action(element, index);
				index++;
			}
		}

		/// <summary>
		/// Function to extract the distinct elements of a sequence by selecting a key from each element.
		/// </summary>
		/// <typeparam name="T">Type of the source sequence.</typeparam>
		/// <typeparam name="TKey">Type of the key to distinguish between.</typeparam>
		/// <returns>Each element's original value, but removing any duplicate keys.</returns>
		public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			// GroupBy reads the whole source before the first result is returned and keeps the
			// groups in the order each key first appears. So the first element per key survives,
			// compared by the key type's default equality.
			return source.GroupBy(keySelector).Select(g => g.First());
		}

		/// <summary>
		/// Returns all items in the source whose value is not null.
		/// </summary>
		/// <remarks>
		/// Uses lazy evaluation: the results of this call won't be calculated until the sequence
		/// is first evaluated (e.g. via ForEach or GetEnumerator()).
		/// </remarks>
		/// <typeparam name="T">Type of the sequence's contents.</typeparam>
		/// <param name="source">The original sequence.</param>
		/// <returns>Each element from the source sequence, except those in which the value is null.</returns>
		public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
		{
			return source.Where(o => o != null);
		}

		/// <summary>
		/// Given a sequence and predicate, returns a 2-element tuple where the
		/// first collection consists of all the items in the sequence that DID match the predicate,
		/// and the second collection consists of all the ones that DID NOT match the predicate.
		/// </summary>
		/// <typeparam name="T">Type of elements in the original collection.</typeparam>
		/// <param name="source">Sequence.</param>
		/// <param name="predicate">Predicate that needs to return true in order to move to the first collection.</param>
		/// <returns>2-item tuple</returns>
		public static Tuple<IEnumerable<T>, IEnumerable<T>> Partition<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			// Both returned sequences draw from the helper's single source enumerator, which is
			// created here at call time. The predicate runs once per source item, whichever side
			// pulls that item.
			var helper = new PartitionHelper<T>(source, predicate);
			return new Tuple<IEnumerable<T>, IEnumerable<T>>(helper.GetMatching(), helper.GetNonMatching());
		}

		/// <summary>
		/// Returns true if the sequence is null or contains no elements.
		/// </summary>
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
		{
			// Any() begins an enumeration and stops at the first element, so the source is
			// enumerated again by whatever uses it next.
			return source == null || !source.Any();
		}

		/// <summary>
		/// Holds the state shared by the two Partition results: one enumerator over the source,
		/// plus a queue per side for items the other side pulled but that have not yet been handed
		/// out.
		/// </summary>
		private class PartitionHelper<T>
		{
			private readonly IEnumerable<T> source;
			private readonly Func<T, bool> predicate;
			private IEnumerator<T> sourceEnumerator;
			
			private readonly Queue<T> matchingPool = new Queue<T>();
			private readonly Queue<T> nonMatchingPool = new Queue<T>();

			public PartitionHelper(IEnumerable<T> source, Func<T, bool> predicate)
			{
				this.source = source;
				this.predicate = predicate;
				this.sourceEnumerator = source.GetEnumerator();
			}

			internal IEnumerable<T> GetMatching()
			{
				return GetEntries(matchingPool, nonMatchingPool, true);
			}

			internal IEnumerable<T> GetNonMatching()
			{
				return GetEntries(nonMatchingPool, matchingPool, false);
			}

			/// <summary>
			/// Each pass first drains the items the other side queued for this side, then pulls one
			/// new source item. A match for this side is yielded and anything else is queued for
			/// the other side. For example, split 1 2 3 4 by evenness and read the odd side first:
			/// it yields 1 and 3 and queues 2 and 4, which the even side later drains in order.
			/// </summary>
			private IEnumerable<T> GetEntries(Queue<T> ourStorage, Queue<T> otherStorage, bool requireMatch)
			{
				while (true)
				{
					// First, get the contents of the internal storage.
					while (ourStorage.Count > 0)
					{
						// Queued items came earlier in the source than anything still unread, so
						// draining them first keeps each side in source order.
						yield return ourStorage.Dequeue();
					}

					// Next, grab the next item from the input sequence
					// if it matches the predicate, otherwise put it into
					// our "other" queue
					if (!sourceEnumerator.MoveNext())
					{
						// The source is used up, so its enumerator is released; MoveNext on it keeps
						// answering false for the other side.
						sourceEnumerator.Dispose();
						yield break;
					}

					T current = sourceEnumerator.Current;
					// Comparing with requireMatch lets the same loop serve both sides: it is true
					// for the matching sequence and false for the other.
					if (predicate(current) == requireMatch)
					{
						yield return current;
					}
					else
					{
						otherStorage.Enqueue(current);
					}
				}
			}
		}

		/// <summary>
		/// Converts an untyped system collection (such as an instance of System.Collections.ArrayList)
		/// into a strongly typed generic enumerable.
		/// </summary>
		/// <remarks>
		/// The current existing extension method called Cast&lt;T&gt; will also cast a non-generic collection into
		/// a typed sequence, but does so by attempting a typecast on every single element in the untyped sequence, which
		/// can cause runtime performance delays at the start of the enumeration. It can also cause runtime InvalidCastExceptions
		/// in cases where one contained item in the collection cannot be converted into the specific type.
		/// 
		/// TypedAs does not perform any typecasting during the starting point of the enumeration, and only typecasts an item
		/// when you actually take it off the sequence for processing. This is almost always safe, in that this method
		/// makes the enumerator strongly-typed by telling the compiler to assume that the list contains the given type; the actual eventual
		/// typecast is still performed by the generic sequence when a call to the IEnumerator.Current property or method is made.
		/// </remarks>
		/// <returns>The typed sequence; empty if the collection is null.</returns>
		/// <param name="untypedCollection">Untyped collection.</param>
		/// <typeparam name="T">Type of element in the untyped collection that we want to use after conversion.</typeparam>
		public static IEnumerable<T> TypedAs<T>(this IEnumerable untypedCollection)
		{
			if (untypedCollection != null)
			{
				// An element of the wrong type throws InvalidCastException when it is reached,
				// after the earlier items have already been yielded.
				foreach (T item in untypedCollection)
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Takes a sequence and returns a sequence of sequences: each outer element consists of (subsets of) the
		/// previous sequence until the overall sequence is completed.
		/// </summary>
		/// <remarks>
		/// For example, a collection of 64 elements with a pageSize of 16 will return a sequence containing 4 collections, each with 16 elements.
		/// Each collection contains the next 16 elements of the original sequence.
		/// </remarks>
		/// <param name="items">Sequence whose contents need to be divided into pages.</param>
		/// <param name="pageSize">Maximum size of each resultant page.</param>
		/// <typeparam name="T">Type of the contents.</typeparam>
		/// <returns>Sequence of sequences.</returns>
		public static IEnumerable<IList<T>> Paginate<T>(this IEnumerable<T> items, int pageSize)
		{
			// Because this is an iterator, these checks run on the first MoveNext, not when
			// Paginate is called.
			if (null == items)
			{
				throw new ArgumentNullException("items");
			}

			if (pageSize <= 0)
			{
				throw new ArgumentOutOfRangeException("pageSize", "Page size must be positive.");
			}

			// After a page is yielded it is replaced rather than cleared, so callers may keep
			// earlier pages while reading later ones.
			List<T> page = new List<T>();

			using (var enumerator = items.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					var item = enumerator.Current;

					page.Add(item);
					if (page.Count == pageSize)
					{
						// Return this pageful of items
						yield return page;

						// And go back to an empty collection
						page = new List<T>();
					}
				}

				// Only a non-empty remainder is yielded. So 10 items with pageSize 4 give pages of
				// 4, 4 and 2, and an empty source gives no pages at all.
				if (page.Count > 0)
				{
					// Got some leftovers
					yield return page;
				}
			}
		}

		/// <summary>
		/// Takes a sequence and divides it into a number of "sub-sequences" or "partitions".
		/// </summary>
		/// <remarks>
		/// For example, given a sequence with 100 elements and a partitionCount of 5, this returns a sequence
		/// of five sub-sequences, each sub-sequence having 20 elements. The first sub-sequence contains the first 20 elements
		/// and so on. 
		/// </remarks>
		/// <param name="source">The sequence to partition.</param>
		/// <param name="partitionCount">Number of partitions; must be at least 1.</param>
		/// <exception cref="System.ArgumentException">If the partitionCount is less than 1.</exception>
		/// <returns>An enumerable containing the sequence's partitions.</returns>
		public static IEnumerable<IEnumerable<T>> Partition<T>(this IEnumerable<T> source, int partitionCount)
		{
			// As with Paginate, this check runs only once enumeration begins.
			if (partitionCount < 1)
			{
				throw new ArgumentException("The sequence must be partitioned to at least one part");
			}

			if (partitionCount == 1)
			{
				// No need to do anything fancy,
				yield return source;
				// With one partition the source itself is returned as the only element, without
				// counting or copying it.
				yield break;
			}

			// Get the number of items in each partition (including the last one)
			// Cast one of the arguments as a decimal to avoid integer division problems
			// (since the compiler only recognizes that the division is of integers and does not realize
			// that the result may not be an integer).
			int partitionSize = (int)Math.Ceiling((decimal)source.Count() / partitionCount);

			// The last page might be smaller than partitionSize.
			List<T> page = new List<T>(partitionSize);
		
			// Count() has already walked the source once, so the source must give the same items
			// on a second enumeration. The partition size is the rounded-up share: 10 items into 4
			// parts gives ceil(2.5) = 3, so the pages hold 3, 3, 3 and 1.
			using (var enumerator = source.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					T element = enumerator.Current;
					// A full page is yielded only when another element arrives, so the last page
					// always comes from the final yield after the loop. An empty source therefore
					// produces a single empty list.
					if (page.Count == partitionSize)
					{
						// Current partition is big enough: return it
						yield return page;

						// And create a fresh place to store items
						// for the next partition
						page = new List<T>(partitionSize);
					}

					page.Add(element);
				}

				// Return any leftovers
				yield return page;
			}
		}

		/// <summary>
		/// Joins the contents of the collection, using the separator between elements.
		/// If differentSeparatorForLastPair is non-null it is used in between the last two strings.
		/// (Useful for e.g. "apples, oranges and cider"-lists)
		/// </summary>
		public static string JoinAsText<T>(this IEnumerable<T> source, string separator, bool trimEmptyStrings = false,
			Func<T, string> converter = null, string differentSeparatorForLastPair = null)
		{
			// A null source returns null rather than an empty string, so callers must expect both.
			if (source == null)
			{
				return null;
			}

			IList<string> contents;

			if (trimEmptyStrings)
			{
				// The converter takes priority over ToString. Trimming drops only null and empty
				// strings, so entries that are only whitespace are kept and still get separators.
				contents = source.Select(x => (converter != null ? converter(x) : x.ToString())).Where(s => !string.IsNullOrEmpty(s)).ToList();
			}
			else
			{
				contents = source.Select(x => (converter != null ? converter(x) : x.ToString())).ToList();
			}

			// Handle 0 and 1-element collections
			if (contents.Count == 0)
			{
				return string.Empty;
			}
			else if (contents.Count == 1)
			{
				// A single item is returned as it is, so no separator appears.
				return contents.Single();
			}

			// Normal, 2+ element collection, handle different separator for last pair
			if (differentSeparatorForLastPair == null || differentSeparatorForLastPair == separator)
			{
				// A last-pair separator equal to the normal one is treated as absent, which gives
				// a plain join.
				return string.Join(separator, contents.ToArray());
			}
			else
			{
				// All items but the last are joined normally, and the last one is appended after
				// the special separator. For example, a, b, c, d with ", " and " or " give "a, b,
				// c or d".
				return string.Join(separator, contents.Take(contents.Count() - 1)) + differentSeparatorForLastPair + contents.Last();
			}
		}
	}
}
