/*
 * Converts dates to a seconds-since-1970 count and to a week number where weeks start on Monday
 * and week one is the first week holding at least four days of the year; dates before week one
 * borrow the previous year's last week.
 */
using System;

namespace Zenlero.Extensions
{
    /// <summary>
    /// Provides some extension methods for <see cref="DateTime"/> class.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Converts date time to legacy time_t (seconds since 1.1.1970 (epoch)).
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long ToTimeT(this DateTime dateTime)
        {
            // Subtraction ignores DateTime.Kind, and the cast truncates toward zero, so fractional
            // seconds are dropped and dates before 1970 give negative values.
            return (long) (dateTime - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// Gets the date's number in year counting week with monday as the first day.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>Number of the week.</returns>
        /// <example>
        /// DateTime d = new DateTime(2007, 3, 11);
        /// int weekNum = d.GetWeekNumber();
        /// </example>
        public static int GetWeekNumber(this DateTime date)
        {
            int firstDayOfWeek = (int)new DateTime(date.Year, 1, 1).DayOfWeek;
            int lastDayOfWeek = (int)new DateTime(date.Year, 12, 31).DayOfWeek;

            if (firstDayOfWeek == 0) firstDayOfWeek = 7;
            if (lastDayOfWeek == 0) lastDayOfWeek = 7;

            // Counts the days from 1 January through the first Sunday, after Sunday has been
            // remapped from 0 to 7; a Thursday start (4) gives 4.
            int fullDaysBeforeFirstWeek = 8 - firstDayOfWeek;

            // Set when the year starts or ends on a Thursday, the only case where a week above 52
            // is kept; any other year turns it into week 1 of the next year.
            bool hasWeek53 = firstDayOfWeek == 4 || lastDayOfWeek == 4;

            // Example: 11 March 2007 in a year starting on Monday gives (70 - 7) / 7 = 9, and the
            // 7 leading days count as a week, so the result is 10.
            int weekNum = (int)Math.Ceiling((date.DayOfYear - fullDaysBeforeFirstWeek)/7.0);
            if (fullDaysBeforeFirstWeek >= 4) weekNum++;

            if (weekNum > 52 && hasWeek53 == false)
                weekNum = 1;

            // A week of 0 falls in the previous year's last week, found by recursing on that
            // year's 31 December.
            if (weekNum == 0)
                weekNum = new DateTime(date.Year - 1, 12, 31).GetWeekNumber();

            return weekNum;
        }
    }
}
