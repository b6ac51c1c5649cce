/*
 * Turns an RGB hex code into an opaque Color by splitting it into three two-digit pairs and
 * parsing each pair as base 16; bad input is reported as argument exceptions.
 */
using System;
using System.Drawing;

namespace Zenlero
{
	public static class ColorTools
	{
		/// <summary>
		/// Takes a 6 character RGB color code as a string and returns
		/// an equivalent .NET Color structure.
		/// </summary>
		/// <param name="hex">Hexadecimal color code, 6 characters, case-insensitive</param>
		/// <exception cref="ArgumentNullException">If hex is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"> If hex is empty, or isn't exactly 6 characters long,
		/// 		or includes any non 0-9, a-f, A-F characters.</exception>
		/// <returns>Color structure equivalent to the color code.</returns>
		public static Color HexStringToColor(string hex)
		{
			if (null == hex)
			{
				throw new ArgumentNullException("hex");
			}

			// Every '#' is removed, not only a leading one, and then the remainder must be exactly
			// 6 characters long.
			hex = hex.Replace("#", "");
			if (hex.Length != 6)
			{
				throw new ArgumentOutOfRangeException(hex + " is not a valid 6-place hexadecimal color code.");
			}

			string r = hex.Substring(0, 2);
			string g = hex.Substring(2, 2);
			string b = hex.Substring(4, 2);

			// The pairs are read as red, green and blue in that order, so #1A2B3C gives 26, 43 and
			// 60. The three-argument FromArgb leaves alpha at 255.
			return Color.FromArgb(HexStringToInt(r), HexStringToInt(g), HexStringToInt(b));
		}

		/// <summary>
		/// Takes a 2 character hexadecimal string and returns the equivalent numeric value.
		/// </summary>
		/// <exception cref="ArgumentNullException">If hex is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"> If hex is empty, or includes any non 0-9, a-f, A-F characters.</exception>
		/// <returns>Numeric value corresponding to the input.</returns>
		private static int HexStringToInt(string hex)
		{
			if (hex == null)
			{
				throw new ArgumentNullException("hex");
			}

			try
			{
				// Two hex digits always fall within 0 to 255, the range FromArgb requires. Any
				// parse failure is rethrown with the original exception kept as the inner
				// exception.
				return Convert.ToInt32(hex, 16);
			}
			catch(Exception e)
			{
				throw new ArgumentOutOfRangeException("Value '" + hex + "' is not a valid 2-digit hex number!", e);
			}
		}
	}
}
