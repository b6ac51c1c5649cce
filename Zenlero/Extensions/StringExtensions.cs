/*
 * String helpers for repeating, truncating, splitting on whole strings, changing the case of the
 * first character, parsing GUIDs, escaping LDAP reserved characters and making URL slugs. Slugs
 * pass through accent removal, lowercasing, filtering to letters, digits, spaces and hyphens,
 * whitespace collapsing, optional truncation and spaces becoming hyphens.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Zenlero.Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// Characters that EscapeLdapReservedCharacters prefixes with a backslash.
		/// </summary>
		private static readonly Regex ldapDnReservedCharacters = new Regex(@"[,+""<>;=/]");

		/// <summary>
		/// Returns input string if not empty otherwise null.
		/// </summary>
		/// <param name="input">The input string.</param>
		public static string EmptyAsNull(this string input)
		{
			// Only the exact empty string becomes null; null stays null and whitespace-only text
			// is kept.
			return input != String.Empty ? input : null;
		}

		/// <summary>
		/// Makes given number of exact repeats of input string and joins them together.
		/// </summary>
		public static string Repeat(this string input, int times)
		{
			if (input == null) throw new ArgumentNullException("input");
			// Zero times returns an empty string.
			if (times < 0) throw new ArgumentOutOfRangeException("times");

			var sb = new StringBuilder();
			for (int i = 0; i < times; i++)
			{
				sb.Append(input);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Truncates the input string up to <paramref name="maxLength"/> chars length.
		/// </summary>
		public static string Truncate(this string input, int maxLength)
		{
			if (input == null) throw new ArgumentNullException("input");
			// A negative maxLength makes Substring throw ArgumentOutOfRangeException.
			return input.Length <= maxLength ? input : input.Substring(0, maxLength);
		}

		/// <summary>
		/// Splits input into multiple substrings using given separator.
		/// </summary>
		public static string[] Split(this string input, string separator)
		{
			// The separator is matched as a whole string, not as a set of single characters, and
			// empty entries are kept.
			return input.Split(separator, StringSplitOptions.None);
		}

		/// <summary>
		/// Splits input into multiple substrings using given separator and options.
		/// </summary>
		public static string[] Split(this string input, string separator, StringSplitOptions options)
		{
			if (input == null) throw new ArgumentNullException("input");
			if (separator == null) throw new ArgumentNullException("separator");

			return input.Split(new[] { separator }, options);
		}



		public static string AsSlug(this string phrase)
		{
			return Slugify(phrase);
		}

		public static string AsSlugTrimmed(this string phrase, int length)
		{
			return Slugify(phrase, length);
		}

		public static string UppercaseFirstCharacter(this string source)
		{
			return UppercaseFirstCharacter(source, CultureInfo.InvariantCulture);
		}

		public static string UppercaseFirstCharacter(this string source, CultureInfo culture)
		{
			if (string.IsNullOrEmpty(source))
			{
				return source;
			}
			// Only the first character changes and the rest is kept as is; the culture decides
			// rules such as dotted and dotless i.
			return char.ToUpper(source[0], culture) + source.Substring(1);
		}

		public static string LowercaseFirstCharacter(this string source)
		{
			return LowercaseFirstCharacter(source, CultureInfo.InvariantCulture);
		}

		public static string LowercaseFirstCharacter(this string source, CultureInfo culture)
		{
			if (string.IsNullOrEmpty(source))
			{
				return source;
			}
			return char.ToLower(source[0], culture) + source.Substring(1);
		}

		/// <summary>
		/// Makes the first character in a string upper case, and the rest of the string lower case
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public static string UpperCaseFirstAndLowerCaseOthers(this string source)
		{
			return UpperCaseFirstAndLowerCaseOthers(source, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Makes the first character in a string upper case, and the rest of the string lower case
		/// </summary>
		/// <param name="source"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public static string UpperCaseFirstAndLowerCaseOthers(this string source, CultureInfo culture)
		{
			if (String.IsNullOrEmpty(source)) return source;
			// The whole string is lowercased first, so "hELLO" becomes "Hello".
			return source.ToLower(culture).UppercaseFirstCharacter(culture);
		}

		/// <summary>
		/// Attempts to parse a <see cref="Guid"/> from the input string, returning null if 
		/// input is not a valid GUID.
		/// </summary>
		/// <param name="input">The input string to parse.</param>
		public static Guid? TryParseGuid(this string input)
		{
			Guid g;
			// Null, empty or malformed input makes TryParse fail, giving null instead of an
			// exception.
			if (Guid.TryParse(input, out g))
			{
				return g;
			}

			return null;
		}

		private static string Slugify(string txt, int length = 0)
		{
			string result = txt.Replace("™", "").Replace("®", "");
			result = RemoveAccents(result).ToLower();
			// Runs after lowercasing, so uppercase letters survive as lowercase; a null phrase
			// already throws NullReferenceException at the first Replace.
			result = Regex.Replace(result, @"[^a-z0-9\s-]", ""); // remove invalid characters
			// Collapses whitespace runs to one space and trims, so each gap becomes exactly one
			// hyphen; hyphen runs already in the text are not collapsed.
			result = Regex.Replace(result, @"\s+", " ").Trim(); // remove duplicates and trim

			if (length > 0)
			{
				// Trimming after the cut keeps a cut that lands on a space from leaving a trailing
				// hyphen. Example: "Hello,  World!" with length 5 gives "hello", with length 0
				// gives "hello-world".
				result = result.Substring(0, Math.Min(result.Length, length)).Trim();
			}

			result = Regex.Replace(result, @"\s", "-"); // space to dashes

			return result;
		}

		public static string RemoveAccents(this string txt)
		{
			byte[] bytes = Encoding.GetEncoding("Cyrillic").GetBytes(txt);
			// ASCII decoding turns every byte above 127 into '?', which Slugify then strips as an
			// invalid character.
			return Encoding.ASCII.GetString(bytes);
		}

		/// <summary>
		/// Escapes characters reserved in LDAP.
		/// </summary>
		/// <param name="input">The input string.</param>
		public static string EscapeLdapReservedCharacters(this string input)
		{
			// Backslashes are escaped first so the backslashes added for '/' and for the reserved
			// characters are not escaped again. Example: "a,b/c" becomes "a\,b\2Fc"; a null input
			// throws NullReferenceException.
			return ldapDnReservedCharacters.Replace(input.Replace("\\", "\\5C").Replace("/", "\\2F"), @"\$0");
		}
	}
}
