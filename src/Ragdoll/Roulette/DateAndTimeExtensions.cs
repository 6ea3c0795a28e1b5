using System;
using System.Collections.Generic;

namespace Ragdoll.Roulette
{
    internal static class DateAndTimeExtensions
    {
        /// <summary>
        /// Difference in day-of-year, so it is only right when both dates fall in the same year.
        /// </summary>
        internal static int DayNumberInGameWeek(this DateTime dt, DateTime firstDayOfGameWeek)
        {
            return (dt.DayOfYear - firstDayOfGameWeek.DayOfYear);
        }

        /// <summary>
        /// True when the date is one of the seven days after the given start; the start day itself
        /// does not count.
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
            return (date.DayOfYear - firstDayMonth.DayOfYear);
        }
        /// <summary>
        /// True when the date is one of the 30 days after the given start; the start day itself
        /// does not count.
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
