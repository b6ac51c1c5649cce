/*
 * Lets callers read the current row of a DbDataReader by column name. Each method resolves the
 * name with GetOrdinal and then calls the matching ordinal-based member.
 */
using System;
using System.Data.Common;

namespace Zenlero.Extensions
{
	public static class DbDataReaderExtensions
	{
		public static bool IsDBNull(this DbDataReader reader, string name)
		{
			// The typed getters below do no DBNull check, so callers test with this method first.
			// Only the string readers and GetNullable handle DBNull themselves.
			return reader.IsDBNull(reader.GetOrdinal(name));
		}

		public static bool GetBoolean(this DbDataReader reader, string name)
		{
			return reader.GetBoolean(reader.GetOrdinal(name));
		}

		public static DateTime GetDateTime(this DbDataReader reader, string name)
		{
			return reader.GetDateTime(reader.GetOrdinal(name));
		}

		public static Guid GetGuid(this DbDataReader reader, string name)
		{
			return reader.GetGuid(reader.GetOrdinal(name));
		}

		public static int GetInt32(this DbDataReader reader, string name)
		{
			return reader.GetInt32(reader.GetOrdinal(name));
		}

		public static short GetInt16(this DbDataReader reader, string name)
		{
			return reader.GetInt16(reader.GetOrdinal(name));
		}

		public static decimal GetDecimal(this DbDataReader reader, string name)
		{
			return reader.GetDecimal(reader.GetOrdinal(name));
		}

		public static float GetFloat(this DbDataReader reader, string name)
		{
			return reader.GetFloat(reader.GetOrdinal(name));
		}

		public static char GetChar(this DbDataReader reader, string name)
		{
			return reader.GetChar(reader.GetOrdinal(name));
		}

		public static string GetString(this DbDataReader reader, string name)
		{
			// The ordinal is looked up once and reused for both the null test and the read.
			int columnOrdinal = reader.GetOrdinal(name);
			if (reader.IsDBNull(columnOrdinal))
			{
				// DBNull becomes a C# null here rather than being passed on to the provider's
				// GetString.
				return null;
			}
			else
			{
				return reader.GetString(columnOrdinal);
			}
		}

		public static string GetTrimmedString(this DbDataReader reader, string name)
		{
			// This calls the name-based GetString above, so DBNull stays null and only non-null
			// text is trimmed.
			string value = reader.GetString(name);
			return (value != null ? value.Trim() : value);
		}

		/// <summary>
		/// Checks if the column with the given name isn't DBNull, and if so,
		/// returns the (value type instance of) the value wrapped in a Nullable&lt;T&gt;.
		/// </summary>
		/// <remarks>
		/// Note that the method appears to be "generic" in the sense that the return type is a Nullable&lt;T&gt;, but
		/// actually the system just does what you would expect. (That is, if you assign a <c>decimal?</c> to the
		/// parameter, T becomes <c>decimal</c>. )
		/// </remarks>
		/// <returns>Value read from datareader.</returns>
		public static T? GetNullable<T>(this DbDataReader reader, string name) where T : struct
		{
			var obj = reader[name];
			// The cast unboxes, so the column's runtime type must be exactly T. For example, an
			// Int32 column read as long? throws InvalidCastException instead of converting.
			return (obj != DBNull.Value ? ((T?)obj) : null);
 		}
	}
}
