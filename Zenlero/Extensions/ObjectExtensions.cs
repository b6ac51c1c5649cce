/*
 * Runs a delegate against an object only when the object is not null, returning the delegate's
 * result, a given default or an empty sequence; the selecting overloads chain so each one funnels
 * into the three-argument NullSafeSelect. LazySelect defers the selector until the result is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlero.Extensions
{
	/// <summary>
	/// Provides a set of static (Shared in Visual Basic) methods for objects.
	/// </summary>
	public static class ObjectExtensions
	{
		/// <summary>
		/// Executes the <paramref name="func"/> if <paramref name="obj"/> is not null.
		/// </summary>
		/// <typeparam name="T">Type of method's object</typeparam>
		/// <param name="obj">Object over which method is executed</param>
		/// <param name="func">Action to be executed</param>
		/// <example>
		/// myObj.NullSafeExecute( x => x.Property = value );
		/// </example>
		public static void NullSafeExecute<T>(this T obj, Action<T> func) where T : class
		{
			// A null func is not checked and throws NullReferenceException only when obj is
			// non-null.
			if (obj != null)
			{
				func.Invoke(obj);
			}
		}

		/// <summary>
		/// Executes the <paramref name="selector"/> if <paramref name="obj"/> is not null. Returns
		/// result of <paramref name="selector"/> as <typeparamref name="TResult"/> or it's default value.
		/// </summary>
		/// <typeparam name="T">Type of method's object</typeparam>
		/// <typeparam name="TResult">Type of result value</typeparam>
		/// <param name="obj">Object over which method is executed</param>
		/// <param name="selector">Function to be executed</param>
		/// <example>
		/// myObj.NullSafeSelect( x => x.Property );
		/// </example>
		public static TResult NullSafeSelect<T, TResult>(this T obj, Func<T, TResult> selector) where T : class
		{
			// Falls back to default(TResult), which is null for reference types and zero or false
			// for value types.
			return obj.NullSafeSelect(selector, default(TResult));
		}

		/// <summary>
		/// Executes the <paramref name="selector"/> if <paramref name="obj"/> is not null. Returns
		/// result of <paramref name="selector"/> as <typeparamref name="TResult"/> or default value
		/// given by <paramref name="defaultValue"/>.
		/// </summary>
		/// <typeparam name="T">Type of method's object</typeparam>
		/// <typeparam name="TResult">Type of result value</typeparam>
		/// <param name="obj">Object over which method is executed</param>
		/// <param name="selector">Function to be executed</param>
		/// <param name="defaultValue">Value to be returned when <paramref name="obj"/> is null</param>
		/// <example>
		/// myObj.NullSafeSelect( x => x.Property );
		/// </example>
		public static TResult NullSafeSelect<T, TResult>(this T obj, Func<T, TResult> selector, TResult defaultValue) where T : class
		{
			// The selector is never called for a null obj, so it may dereference obj freely.
			return obj == null ? defaultValue : selector.Invoke(obj);
		}

		/// <summary>
		/// Executes the <paramref name="selector"/> if <paramref name="obj"/> is not null. Returns
		/// result of <paramref name="selector"/> or an empty <typeparamref name="TResultElement"/> collection.
		/// </summary>
		/// <typeparam name="T">Type of method's object</typeparam>
		/// <typeparam name="TResultElement">Type of elements of result collection</typeparam>
		/// <param name="obj">Object over which method is executed</param>
		/// <param name="selector">Function to be executed</param>
		/// <example>
		/// myObj.NullSafeSelectOrEmpty( x => x.CollectionProperty );
		/// 
		/// var dbParams = parameters.
		/// 	NullSafeSelectOrEmpty(x => x
		/// 		.Select(p => new SqlParameter(p.Key, p.Value))).
		/// 		Concat(new[]
		/// 	  		{
		/// 				new SqlParameter { DbType = DbType.Int32, ParameterName = "@results", Direction = ParameterDirection.Output }
		/// 	  		}
		/// 		);
		/// </example>
		public static IEnumerable<TResultElement> NullSafeSelectOrEmpty<T, TResultElement>(this T obj, Func<T, IEnumerable<TResultElement>> selector) where T : class
		{
			var result = obj.NullSafeSelect(selector);
			// Covers both a null obj and a selector that itself returns null, so callers can
			// always enumerate the result.
			return result ?? Enumerable.Empty<TResultElement>();
		}

		/// <summary>
		/// Executes the <paramref name="selector"/> lazily, only when the result is enumerated.
		/// </summary>
		/// <typeparam name="T">Type of method's object</typeparam>
		/// <typeparam name="TResult">Type of result value</typeparam>
		/// <param name="obj">Object over which method is executed</param>
		/// <param name="selector">Function to be executed</param>
		/// <example>
		/// myObj.LazySelect( x => x.CollectionProperty );
		/// </example>
		public static IEnumerable<TResult> LazySelect<T, TResult>(this T obj, Func<T, IEnumerable<TResult>> selector)
		{
			// Because this is an iterator, nothing runs until the first MoveNext, the selector
			// gets obj even when it is null, and each new enumeration calls the selector again.
			foreach (TResult item in selector.Invoke(obj))
			{
				yield return item;
			}
		}
	}
}
