/*
 * Encodes a string and puts the encoding's preamble bytes in front of it, producing a new array
 * that starts with the byte order mark when the encoding defines one.
 */
using System;
using System.Linq;
using System.Text;

namespace Zenlero.Extensions
{
	/// <summary>
	/// Methods to deal with an Encoding for a stream.
	/// </summary>
	public static class EncodingExtensions
	{
		/// <summary>
		/// Return a byte array that includes the encoding's preamble (such as a byte order mark), if present.
		/// </summary>
		/// <param name="encoding">The encoding instance to use to get the preamble and byte contents from.</param>
		/// <param name="s">The string to convert into bytes</param>
		/// <exception cref="ArgumentNullException">If any parameter is null.</exception>
		/// <returns>The bytes with preamble.</returns>
		public static byte[] GetBytesWithPreamble(this Encoding encoding, string s)
		{
			if (null == encoding)
			{
				throw new ArgumentNullException("encoding");
			}

			if (null == s)
			{
				throw new ArgumentNullException("s");
			}

			// An encoding with no preamble, such as a UTF8Encoding constructed with false, adds
			// nothing here. An empty string yields just the preamble.
			return encoding.GetPreamble().Concat(encoding.GetBytes(s)).ToArray();
		}
	}
}
