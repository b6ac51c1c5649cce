/*
 * Renders an exception chain as indented text: type name, message, extra SQL Server details, stack
 * trace, then each inner exception one indentation level deeper, reached by recursion.
 */
using System;
using System.Data.SqlClient;
using System.Text;

namespace Zenlero.Extensions
{
	public static class ExceptionExtensions
	{
		public static string FormatAsText(this Exception e)
		{
			return FormatException(e, "  ", 0);
		}

		private static string FormatException(Exception e, string indentation, int indentationLevel)
		{
			// Returning null lets the recursive Append add nothing for a missing exception.
			if (e == null) return null;

			var sb = new StringBuilder();

			sb.AppendIndentedText(indentation, indentationLevel, e.GetType().FullName);
			sb.AppendIndentedText(indentation, indentationLevel, e.Message);

			var details = e.FormatDetailsAsText();
			if (!String.IsNullOrEmpty(details))
				sb.AppendIndentedText(indentation, indentationLevel, details);

			sb.AppendLine();
			// StackTrace is null for an exception that was never thrown, which AppendIndentedText
			// turns into a bare line break.
			sb.AppendIndentedText(indentation, indentationLevel, e.StackTrace);

			if (e.InnerException != null)
			{
				sb.AppendLine();
				
				sb.AppendIndentedText(indentation, indentationLevel, "Inner exception:");
				sb.AppendIndentedText(indentation, indentationLevel, "------------------------------");

				// Each nested inner exception adds one more copy of the indentation string to
				// every line, including its continuation lines.
				sb.Append(FormatException(e.InnerException, indentation, indentationLevel + 1));
				sb.AppendLine();
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns string representation of optional extra details contained in exceptions of exact type <see cref="SqlException"/>, otherwise null.
		/// </summary>
		public static string FormatDetailsAsText(this Exception e)
		{
			// The type test also covers derived types; every other exception yields null, which
			// the formatter skips.
			if (e is SqlException) return FormatSqlExceptionDetails(e);

			return null;
		}

		private static string FormatSqlExceptionDetails(Exception e)
		{
			var sb = new StringBuilder();

			var sqlEx = (SqlException) e;

			sb.AppendLine("Error code: " + sqlEx.ErrorCode);
			sb.AppendLine("Number: " + sqlEx.Number);
			sb.AppendLine("State: " + sqlEx.State);
			sb.AppendLine("Line: " + sqlEx.LineNumber);
			if (!String.IsNullOrEmpty(sqlEx.Procedure))
				sb.AppendLine("Procedure: " + sqlEx.Procedure);

			sb.AppendLine("Sql errors:");
			
			// Errors holds every message the server returned, so one failed batch can list several
			// lines.
			foreach (SqlError sqlError in sqlEx.Errors)
			{
				sb.AppendFormat("- {0} (number={1}, state={2}, line={3}{4})", 
					sqlError.Message, 
					sqlError.Number,
					sqlError.State,
					sqlError.LineNumber,
					!String.IsNullOrEmpty(sqlError.Procedure) ? ", procedure=" + sqlError.Procedure : null
				);
				sb.AppendLine();
			}

			return sb.ToString();
		}
    }
}
