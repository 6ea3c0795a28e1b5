/*
 * Date helpers for game weeks and months that compare calendar dates only and ignore the time of
 * day.
 */
using System;
using System.Collections.Generic;

namespace Ragdoll.Roulette
{
    internal static class DateAndTimeExtensions
    {
        /// <summary>
        /// Whole days between the two dates, also across a new year.
        /// </summary>
        internal static int DayNumberInGameWeek(this DateTime dt, DateTime firstDayOfGameWeek)
        {
            // Date strips the time, so 23:00 and 01:00 the next day give 1, and a dt earlier than
            // the first day gives a negative count.
            return (dt.Date - firstDayOfGameWeek.Date).Days;
        }

        /// <summary>
        /// True only for the seven days after monday, so monday itself gives false and the
        /// following Monday gives true; days are matched by day of year and year.
        /// </summary>
        internal static bool IsDayContainsInThisWeek(this DateTime date, DateTime monday)
        {
            List<DateTime> weekContainedDays = new List<DateTime>();
            for (int i = 1; i <= 7; i++)
            {
                weekContainedDays.Add(monday.AddDays(i));
            }

            if (weekContainedDays.Exists(a => (a.DayOfYear == date.DayOfYear && a.Year == date.Year)))
            {
                return true;
            }
            return false;
        }

        internal static int DayIndexOfGameMonth(this DateTime date, DateTime firstDayMonth)
        {
            return (date.Date - firstDayMonth.Date).Days;
        }
        /// <summary>
        /// Same test over the 30 days after firstDayMonth, so firstDayMonth itself is not included.
        /// </summary>
        internal static bool IsDayExistInGameMonth(this DateTime date, DateTime firstDayMonth)
        {
            List<DateTime> monthContainedDays = new List<DateTime>();
            for (int i = 1; i <= 30; i++)
            {
                monthContainedDays.Add(firstDayMonth.AddDays(i));
            }

            if (monthContainedDays.Exists(a => (a.DayOfYear == date.DayOfYear && a.Year == date.Year)))
            {
                return true;
            }
            return false;
        }
    }
}
