/*
 * Adds StringBuilder helpers for formatted lines and for indented text whose lines all carry the
 * same indentation and end with a line break; exception formatting relies on this.
 */
using System;
using System.Text;

namespace Zenlero.Extensions
{
    /// <summary>
    /// Provides some extension methods for <see cref="StringBuilder"/> class.
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Calls AppendFormat and then AppendLine.
        /// </summary>
        public static void AppendLine(this StringBuilder sb, string format, params object[] args)
        {
            // Format errors in format or args surface as FormatException from AppendFormat before
            // any line break is added.
            sb.AppendFormat(format, args);
            sb.AppendLine();
        }

        /// <summary>
        /// Calls ToString on value and then AppendLine.
        /// </summary>
        public static void AppendLine(this StringBuilder sb, int value)
        {
            sb.AppendLine(value.ToString());
        }

        /// <summary>
        /// Appends an indented <paramref name="text"/> and ensures that
        /// the text (and all its lines) will end with AppendLine call.
        /// </summary>
        /// <param name="sb">The StringBuilder to have prepared.</param>
        /// <param name="indention">The indention string.</param>
        /// <param name="indentionLevel">The indention level (0 = no indention).</param>
        /// <param name="text">The text to be appended.</param>
        public static void AppendIndentedText(this StringBuilder sb, string indention, int indentionLevel, string text)
        {
            if (text != null && text.Length > 0)
            {
                // Each inner line break is followed by the indentation, so continuation lines line
                // up with the first; a final line break is not, and level 0 skips this because the
                // prefix would be empty.
                if (text.Contains(Environment.NewLine) && indentionLevel > 0)
                {
                    var body = text.EndsWith(Environment.NewLine) ? text.Substring(0, text.Length - Environment.NewLine.Length) : text;
                    text = body.Replace(Environment.NewLine, Environment.NewLine + indention.Repeat(indentionLevel)) + text.Substring(body.Length);
                }

                // Example: indentation "  ", level 2 and text "a" + newline + "b" give four
                // spaces, "a", newline, four spaces, "b", then the line break below; a null
                // indentation throws whenever text is non-empty.
                sb.Append(indention.Repeat(indentionLevel));
                sb.Append(text);
            }

            // Null or empty text still produces one line break, keeping the line structure of
            // multi-part output intact.
            if (text == null || !text.EndsWith(Environment.NewLine)) sb.AppendLine();
        }
    }
}
