/*
 * Converts a 1-based column number to its spreadsheet letters using bijective base 26.
 */
using System;

namespace Zenlero
{
	public static class ExcelTools
	{
		public static string GetExcelColumnName(int columnIndex)
		{
			if (columnIndex <= 0)
			{
				throw new ArgumentOutOfRangeException("columnIndex", columnIndex, "ColumnIndex must be at least 1.");
			}

			string columnName = string.Empty;
			int tmpCol = columnIndex;
			while (tmpCol > 0)
			{
				// Decrementing first lets 26 become Z with no carry. For 28 the loop yields B and
				// then A, giving AB.
				tmpCol--;
				columnName = Convert.ToChar('A' + tmpCol % 26) + columnName;

				tmpCol = tmpCol / 26;
			}

			return columnName;
		}
	}
}
