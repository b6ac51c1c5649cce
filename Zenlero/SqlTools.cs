/*
 * Converts between .NET nulls and DBNull.Value for use with database parameters and reader values.
 */
using System;
using System.Data.SqlClient;

namespace Zenlero
{
	/// <summary>
	/// Provides a set of methods for converting values to and from database nulls.
	/// </summary>
	public static class SqlTools
	{
		public static object AsDBNullable(object o)
		{
			return o ?? DBNull.Value;
		}

		public static object AsDBNullable<T>(T o, Func<T, object> valueSelector)
		{
			// For value-type T the null test is always true, so the selector always runs.
			return o != null ? valueSelector(o) : DBNull.Value;
		}

		public static T? AsNullable<T> (object dbValue)
			where T : struct
		{
			// Unboxing requires the boxed type to be exactly T, so a boxed long read as int throws
			// InvalidCastException; plain null yields an empty nullable.
			return (dbValue == DBNull.Value) ? new T?() : ((T?)dbValue);
		}
	}
}
