/*
 * Base NHibernate user type that stores an enum as a one-character fixed-length column, with each
 * subclass supplying the letter table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NHibernate;
using NHibernate.SqlTypes;
using NHibernate.UserTypes;

namespace RecordingApp.Core.DataModel.CustomMapping
{
	public abstract class CharEnumField<T> : IUserType
	{
		private readonly IDictionary<char, T> charToEnum;
		private readonly IDictionary<T, char> enumToChar;

		protected abstract IDictionary<char, T> GetMapping();

		/// <summary>
		/// Both directions are built once per instance. ToDictionary throws ArgumentException if
		/// two letters map to the same enum value.
		/// </summary>
		public CharEnumField() {
			charToEnum = GetMapping();
			enumToChar = charToEnum.ToDictionary(t => t.Value, t => t.Key);
		}

		#region IUserType Members

		/// <summary>
		/// Two nulls are equal; otherwise the first value's Equals decides, which for boxed enums
		/// compares type and value.
		/// </summary>
		bool  IUserType.Equals(object x, object y)
		{
 			if (x == null && y == null)
				return true;
			return x != null && x.Equals(y);
		}

		public int GetHashCode(object x)
		{
			return x?.GetHashCode() ?? 0;
		}

		public object NullSafeGet(IDataReader rs, string[] names, object owner)
		{
			// The column must hold a letter present in the table; an unknown letter throws
			// KeyNotFoundException.
			var value = (char) NHibernateUtil.Character.NullSafeGet(rs, names);
			return charToEnum[value];
		}

		public void NullSafeSet(IDbCommand cmd, object value, int index)
		{
			var letter = enumToChar[(T) value];
			NHibernateUtil.Character.NullSafeSet(cmd, letter, index);
		}

		/// <summary>
		/// Enum values are immutable, so the same boxed value serves as copy, cache entry and
		/// replacement.
		/// </summary>
		public object DeepCopy(object value)
		{
			return value;
		}

		public object Replace(object original, object target, object owner)
		{
			return DeepCopy(original);
		}

		public object Assemble(object cached, object owner)
		{
			return DeepCopy(cached);
		}

		public object Disassemble(object value)
		{
			return DeepCopy(value);
		}
 
		public SqlType[] SqlTypes  {
			get { return new[] { new SqlType(DbType.StringFixedLength, 1) }; }
		}
 
		public Type ReturnedType {
			get { return typeof (T); }
		}

	    public bool IsMutable {
			get { return false; }
		}

		#endregion
	}
}
