/*
 * Renders bytes as two-digit hex text, optionally spaced and in upper case; the MD5 helper prints
 * its digest this way.
 */
using System.Security.Cryptography;
using System.Text;

namespace Zenlero.Extensions
{
	public static class ByteArrayExtensions
	{
		public static string ToHexString(this byte[] bytes, bool spacesBetweenBytes, bool upperCase)
		{
			var hex = new StringBuilder(bytes.Length * (spacesBetweenBytes ? 3 : 2));
			string format = "{0:" + (upperCase ? 'X' : 'x') + "2}" + (spacesBetweenBytes ? " " : "");
			foreach (byte b in bytes)
			{
				hex.AppendFormat(format, b);
			}

			// Remove the last space (if required)
			if (spacesBetweenBytes && bytes.Length > 0)
			{
				// Drops the separator written after the final byte. An empty array skips this step
				// and returns an empty string.
				hex.Length -= 1;
			}

			return hex.ToString();
		}

		public static string GetMD5Hash(this byte[] bytes)
		{
			using (MD5 md5 = MD5.Create())
			{
				// The 16-byte digest becomes 32 lower-case hex characters with no spaces.
				return md5.ComputeHash(bytes).ToHexString(false, false);
			}
		}
	}
}
