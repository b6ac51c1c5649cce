/*
 * Computes whole-year ages between two moments and writes a date range in the Finnish
 * day.month.year style, shortening the first date when its year, or its year and month, repeat in
 * the second.
 */
using System;

namespace Zenlero
{
	public static class CalendarTools
	{
		public static int CalculateAge(DateTime birthDate, DateTime observationDate)
		{
			if (observationDate < birthDate)
			{
				throw new ArgumentOutOfRangeException("observationDate", "Observation date cannot be before birth date!");
			}

			// The raw year difference assumes the birthday has already passed, and the check below
			// takes one off when it has not. For example, born 15 March and observed on 14 March
			// 24 years later gives 24, then 23.
			int ageYears = observationDate.Year - birthDate.Year;

			// See if the birthday has occurred: if that results in a date in the future, reduce
			// number of years by 1
			if (observationDate < birthDate.AddYears(ageYears))
			{
				ageYears--;
			}

			return ageYears;
		}

		/// <summary>
		/// Format the specified date range in Finnish. Returns the shortest valid format
		/// based on comparison of the two dates (e.g. does the year change, month, day).
		/// </summary>
		/// <returns>The finnish date range format.</returns>
		/// <param name="a">The first date of the range.</param>
		/// <param name="b">The last date of the range.</param>
		/// <exception cref="System.ArgumentException">If the second date is before the first.</exception>
		public static string FormatFinnishDateRange(DateTime a, DateTime b)
		{
			if (a > b)
			{
				throw new ArgumentException("Date a is after date b!");
			}

			// Dots in these custom formats are literal. Only the first date is shortened, and the
			// second always carries the full year.
			if (a.Year != b.Year)
			{
				return string.Format("{0:d.M.yyyy} - {1:d.M.yyyy}", a, b);
			}
			else if (a.Month != b.Month)
			{
				return string.Format("{0:d.M.} - {1:d.M.yyyy}", a, b);
			}
			else
			{
				return string.Format("{0:d.} - {1:d.M.yyyy}", a, b);
			}
		}

	}
}
