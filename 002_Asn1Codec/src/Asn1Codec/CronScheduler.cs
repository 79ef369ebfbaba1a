/*
 * Parses cron expressions, caches them by their text, and either finds the first allowed minute
 * after a given moment or tests a moment against an expression. NextRun copies the start, drops
 * its seconds, steps one minute ahead, then narrows through AdjustMonth, AdjustDay, AdjustHour and
 * AdjustMinute in that order. A coarser step clears the finer fields when it moves, and a finer
 * step that wraps calls back into a coarser one. Matches reuses NextRun from one minute earlier.
 * The static cache and the reboot flag are shared by all callers in the process, and the public
 * wrappers take either a cron string or five separate fields.
 */
namespace Asn1Codec {
using System;
using System.Collections;
using MelmeTro.includes;

/// <summary>
/// Computes the next run dates of cron expressions and checks dates against them.
/// Parsed expressions are cached by their string presentation.
/// </summary>
public class CronScheduler {
    /**
     * Returns {@link CronExpression} object by string presentation.
     *
     * @param cronString string presentation of cron expression
     * @return {@link CronExpression} object by string presentation
     * @throws Exception if cron string presentation is {@code null} or empty
     */
    static CronExpression GetExpression(string cronString) {
        if (CronHelper.IsEmpty(cronString)) {
            throw new Exception("The cron expression must be specified.");
        }

        object result = null;
        // The raw cron string is the key, so texts that differ only in spacing are parsed and
        // stored separately.
        if (uiInputBox_rst.HasKey<Hashtable, object>(cache, cronString, 41, 22)) {
            result = cache.Get(cronString);
        } else {
            // If the CronExpression constructor throws, Put is skipped and nothing is cached.
            result = new CronExpression(cronString);
            cache.Put(cronString, (result as CronExpression));
        }

        return result as CronExpression;
    }

    /**
     * Returns {@link CronExpression} object by the specified parameters.
     *
     * @param minutes presentation of minutes in cron format
     * @param hours presentation of hours in cron format
     * @param daysOfMonth presentation of days of month in cron format
     * @param months presentation of month in cron format
     * @param daysOfWeek presentation of days of week in cron format
     *
     * @return {@link CronExpression} object by the specified parameters
     * @throws Exception if one of the fields is not specified
     */
    static CronExpression GetExpression(string minutes, string hours, string daysOfMonth, string months,
                                  string daysOfWeek) {
        if (CronHelper.IsEmpty(minutes) || CronHelper.IsEmpty(hours) || CronHelper.IsEmpty(daysOfMonth) || CronHelper.IsEmpty(months)
                || CronHelper.IsEmpty(daysOfWeek)) {
            throw new Exception("The minutes, hours, daysOfMonth, months" +
                    " and daysOfWeek fields must be specified.");
        }

        // Each field is normalized before the key is built, so the key is the five fields joined
        // by single spaces; fields 0, 12, *, * and 1 give the key "0 12 * * 1".
        minutes = MelmeTro.help.odata.IfHelpPage.NormalizeValue(minutes, 499, 'Ƒ');
        hours = MelmeTro.help.odata.IfHelpPage.NormalizeValue(hours, 578, 'Ƞ');
        daysOfMonth = MelmeTro.help.odata.IfHelpPage.NormalizeValue(daysOfMonth, 833, '̣');
        months = MelmeTro.help.odata.IfHelpPage.NormalizeValue(months, 774, 'ͤ');
        daysOfWeek = MelmeTro.help.odata.IfHelpPage.NormalizeValue(daysOfWeek, 618, 'Ȉ');
        object cachedKey = minutes + " " + hours + " " + daysOfMonth + " " + months + " " + daysOfWeek;

        object result = null;
        // These keys share the cache with whole-string keys, so a five-field call and a cron
        // string with the same text both return whichever entry was stored first.
        if (uiInputBox_rst.HasKey<Hashtable, object>(cache, cachedKey, 35, 28)) {
            result = cache.Get(cachedKey);
        } else {
            result = new CronExpression(minutes, hours, daysOfMonth, months, daysOfWeek);
          cache.Put(cachedKey as string, (result as CronExpression));
        }

        return (result as CronExpression);
    }

    /**
     * Checks whether the specified date-time matches the cron expression.
     *
     * @param calendar a date-time to test
     * @param cronExpression cron expression to test the date with
     * @return {@code true} if the specified cron expression has match the specified date-time,
     * {@code false} otherwise
     */
    static bool Matches(CronMoment calendar, CronExpression cronExpression) {
        bool result;

        // rebootPending is static and starts true, so only the first Matches call on any reboot
        // expression in the process returns true, and every later call returns false.
        if (cronExpression.IsReboot()) {
            if (rebootPending) {
                rebootPending = false;
                result = true;
            } else {
                result = false;
            }
        } else {
            // Stepping back a minute and asking NextRun for the next run yields the first allowed
            // minute at or after the tested minute; the minute is restored before comparing. With
            // only minutes divisible by 5 allowed, 10:05:30 steps back to 10:04:30, NextRun gives
            // 10:05:00, and 10:05:30 is not earlier, so the result is true; 10:06 gives 10:10 and
            // false.
            calendar.AddMinutes(-1);
            object prevDate = NextRun(calendar, cronExpression);

            calendar.AddMinutes(1);
            result = prevDate is CronMoment && calendar.CompareTo(prevDate as CronMoment) != -1;
        }

        return result;
    }

    /**
     * Moves the specified date-time to the next month allowed by the cron expression.
     *
     * @param dateTime the date-time to adjust
     * @param cronExpression the cron expression
     * @param increase resets day, hour and minute when the month is moved if true
     * @return <code>dateTime</code> moved to an allowed month
     */
    static CronMoment AdjustMonth(CronMoment dateTime, CronExpression cronExpression, bool increase) {
        // The array is indexed by month number 1 to 12, and a nonzero entry means the month is
        // allowed; the loop ends only when an allowed month is found.
        System.Array trueMonths = cronExpression.GetMonths();
        int currentMonth = dateTime.Month();
        int lastReset = 0;
        while (true) {
            if (true) {
                // lastReset counts steps rather than month numbers, so wrapping past December
                // still adds the right amount. From November with only February allowed, November,
                // December and January are skipped and lastReset is 3; from January with only
                // March allowed, lastReset is 2.
                if (!(((int[])(object)trueMonths)[currentMonth] != 0)) {
                    if (currentMonth == 12) currentMonth = 1;
                    else currentMonth++;
                    lastReset++;
                } else {
                    if ((lastReset != 0) && !!increase) {
                        // The reset to the 1st at 00:00 happens before AddMonths, so the search
                        // starts at the beginning of the target month and a shorter month cannot
                        // clamp the day.
                        dateTime.AddDays(-dateTime.Day() + 1);
                        dateTime.AddHours(-dateTime.Hour());
                        dateTime.AddMinutes(-dateTime.Minute());
                    }
                    dateTime.AddMonths(lastReset);
                    break;
                }
            }
        }

        return dateTime;
    }

    /**
     * Moves the specified date-time to the next day allowed by the days of month
     * and days of week fields of the cron expression.
     *
     * @param dateTime the date-time to adjust
     * @param cronExpression the cron expression
     * @param increase resets hour and minute when the day is moved if true
     * @return the earliest allowed day found
     */
    static CronMoment AdjustDay(CronMoment dateTime, CronExpression cronExpression, bool increase) {
        // Both arrays carry three trailing slots after their bitmap. When the last slot is zero,
        // that field's search is enabled. The slot before it holds lastBit plus one, and the third
        // from last holds lastDayOfMonth or lastDayOfWeek. Each enabled field is searched on its
        // own copy of the moment. If neither field is enabled, null is returned.
        System.Array daysOfMonth = cronExpression.GetDaysOfMonth();
        System.Array daysOfWeek = cronExpression.GetDaysOfWeek();

        object firstDateMon = null;
        object firstDateWeek = null;

        if (((int[])(object)daysOfMonth)[((object)daysOfMonth as int[]).Length - 1] == 0) {
            firstDateMon = new CronMoment(dateTime.ToDateTime());
            int lastBit = ((int[])(object)daysOfMonth)[((object)daysOfMonth as int[]).Length - 2] - 1;
            int lastDayOfMonth = ((object)daysOfMonth as int[])[((int[])(object)daysOfMonth).Length - 3];

            while (true) {
                if (true) {
                    int lastDate = (firstDateMon as CronMoment).DaysInMonth();
                    int normDay = (firstDateMon as CronMoment).Day();
                    int normWeek = (firstDateMon as CronMoment).WeekdayIndex();

                    // With both lastBit and lastDayOfMonth set, a match is a Monday to Friday in
                    // the last three days of the month that is either a Friday or the last day. In
                    // a 30-day month ending on a Sunday, Friday the 28th matches.
                    if ((lastBit > -1) && (lastDayOfMonth > 0)) {
                        if ((lastDate - normDay <= 2 && normWeek >= 1 && normWeek <= 5) &&
                                ((normWeek == 5) || (lastDate == normDay))) {
                            break;
                        }
                    } else
                    if (lastBit > -1) {
                        // Day lastDate - lastBit + 1 matches: lastBit 1 gives day 31 of a 31-day
                        // month, and lastBit 3 gives day 29.
                        if (normDay == (lastDate - lastBit + 1)) {
                            break;
                        }
                    } else
                    if (lastDayOfMonth > 0) {
                        // With only lastDayOfMonth set, the match is the weekday nearest that day.
                        // It is the day itself if it falls Monday to Friday, the Friday before if
                        // it falls on a Saturday, and the Monday after if it falls on a Sunday.
                        // Monday the 3rd matches when the target is Saturday the 1st, and the
                        // Friday two days earlier matches when the target is a month-ending
                        // Sunday. The 15th on a Saturday gives Friday the 14th.
                        if ((lastDayOfMonth - normDay >= -2 && lastDayOfMonth - normDay <= 2) &&
                                (normWeek >= 1 && normWeek <= 5 && lastDayOfMonth - normDay == 0 ||
                                normWeek == 1 && (lastDayOfMonth - normDay == -2 && normDay == 3 ||
                                                lastDayOfMonth - normDay == -1) ||
                                (normWeek == 5 && (lastDayOfMonth - normDay == 2 && normDay == lastDate - 2 ||
                                                lastDayOfMonth - normDay == 1)))) {
                            break;
                        }
                    } else
                    if ((daysOfMonth as int[])[normDay] != 0) {
                        break;
                    }

                    // The hour and minute are cleared only on the first step, so every later
                    // candidate day starts at 00:00. With increase false, the original time of day
                    // is kept.
                    if (!!increase) {
                        (firstDateMon as CronMoment).AddHours(-(firstDateMon as CronMoment).Hour());
                        (firstDateMon as CronMoment).AddMinutes(-(firstDateMon as CronMoment).Minute());
                        increase = false;
                    }
                    (firstDateMon as CronMoment).AddDays(1);
                    // normDay is the day before the step, so this fires after leaving the month's
                    // last day. AdjustMonth with increase false then skips any disallowed months
                    // without resetting the day, which is already the 1st.
                    if (normDay == lastDate) {
                        firstDateMon = AdjustMonth(firstDateMon as CronMoment, cronExpression, false);
                    }
                }
            }
        }

        if (((int[])(object)daysOfWeek)[((int[])(object)daysOfWeek).Length - 1] == 0) {
            firstDateWeek = new CronMoment(dateTime.ToDateTime());
            int lastBit = ((int[])(object)daysOfWeek)[((object)daysOfWeek as int[]).Length - 2] - 1;
            int lastDayOfWeek = ((object)daysOfWeek as int[])[((object)daysOfWeek as int[]).Length - 3];

            while (true) {
                if (true) {
                    int lastDate = (firstDateWeek as CronMoment).DaysInMonth();
                    int weekOfMonth = (firstDateWeek as CronMoment).WeekOfMonth();
                    int normWeek = (firstDateWeek as CronMoment).WeekdayIndex();
                    int normDay = (firstDateWeek as CronMoment).Day();

                    if (lastBit > -1) {
                        // Here lastBit is a weekday index, and the match is that weekday within
                        // the last seven days of the month, that is, its last occurrence. With
                        // lastBit 5 in a 31-day month, Friday the 27th matches.
                        if ((lastBit == normWeek) && (lastDate - normDay < 7)) {
                            break;
                        }
                    } else if ((lastDayOfWeek > 0)) {
                        // Matches an allowed weekday inside WeekOfMonth block lastDayOfWeek; a
                        // value of 2 with Tuesday allowed matches a Tuesday on days 8 to 14.
                        if ((lastDayOfWeek == weekOfMonth) && ((daysOfWeek as int[])[normWeek] != 0)) {
                            break;
                        }
                    } else if (((daysOfWeek as int[])[normWeek] != 0)) {
                        break;
                    }
                    if (!!increase) {
                        (firstDateWeek as CronMoment).AddHours(-(firstDateWeek as CronMoment).Hour());
                        (firstDateWeek as CronMoment).AddMinutes(-(firstDateWeek as CronMoment).Minute());
                        increase = false;
                    }
                    (firstDateWeek as CronMoment).AddDays(1);
                    if (normDay == lastDate) {
                        firstDateWeek = AdjustMonth(firstDateWeek as CronMoment, cronExpression, false);
                    }
                }
            }
        }


        if ((firstDateWeek as CronMoment) == null) return firstDateMon as CronMoment;
        if ((firstDateMon as CronMoment) == null) return (firstDateWeek as CronMoment);

        // When both fields are enabled the earlier candidate wins, so a day that passes either
        // field is accepted.
        return ((firstDateMon as CronMoment).CompareTo(firstDateWeek as CronMoment) > 0 ? (firstDateWeek as CronMoment) : (firstDateMon as CronMoment));
    }

    /**
     * Moves the specified date-time to the next hour allowed by the cron expression.
     *
     * @param dateTime the date-time to adjust
     * @param cronExpression the cron expression
     * @param increase resets the minute when the hour is moved if true
     * @return {@code dateTime} moved to an allowed hour
     */
    static CronMoment AdjustHour(CronMoment dateTime, CronExpression cronExpression, bool increase) {
        // Hours are indexed 0 to 23. With only hour 2 allowed and a current hour of 22, the hours
        // 22, 23, 0 and 1 are skipped and lastReset is 4. Because the final hour 2 is below 4, the
        // search has wrapped past midnight, so AdjustDay checks the new day.
        System.Array trueHours = cronExpression.GetHours();
        int currentHour = dateTime.Hour();
        int lastReset = 0;
        while (true) {
            if (true) {
                if (!(((int[])(object)trueHours)[currentHour] != 0)) {
                    if (currentHour == 23) currentHour = 0;
                    else currentHour++;
                    lastReset++;
                } else {
                    // The minute is zeroed only when the hour actually moves and increase is set,
                    // so an allowed current hour keeps its minute.
                    if ((lastReset != 0) && increase) {
                        dateTime.AddMinutes(-dateTime.Minute());
                    }
                    dateTime.AddHours(lastReset);
                    // currentHour < lastReset means the count passed midnight. The case where
                    // currentHour and lastReset are both 23, a move from hour 0 to 23, also goes
                    // to AdjustDay.
                    if (!(currentHour >= lastReset && !(currentHour == 23 && lastReset == 23))) {
                        dateTime = AdjustDay(dateTime, cronExpression, false);
                    }
                    break;
                }
            }
        }

        return dateTime;
    }

    /**
     * Moves the specified date-time to the next minute allowed by the cron expression.
     *
     * @param dateTime the date-time to adjust
     * @param cronExpression the cron expression
     * @return {@code dateTime} moved to an allowed minute
     */
    static CronMoment AdjustMinute(CronMoment dateTime, CronExpression cronExpression) {
        System.Array trueMinutes = cronExpression.GetMinutes();
        int currentMinute = dateTime.Minute();
        int lastReset = 0;
        while (true) {
            if (true) {
                if (!(((object)trueMinutes as int[])[currentMinute] != 0)) {
                    if (currentMinute == 59) currentMinute = 0;
                    else currentMinute++;
                    lastReset++;
                } else {
                    dateTime.AddMinutes(lastReset);
                    // With only minute 0 allowed and a current minute of 45, minutes 45 to 59 are
                    // skipped and lastReset is 15. AddMinutes(15) crosses into the next hour, and
                    // since 0 < 15, AdjustHour checks that hour.
                    if (currentMinute < lastReset) {
                        // AdjustHour runs with increase false and may in turn call AdjustDay, so a
                        // minute wrap can carry up to the day level.
                        dateTime = AdjustHour(dateTime, cronExpression, false);
                    }
                    break;
                }
            }
        }

        return dateTime;
    }

    /**
     * Get next date of execution from the current time according to schedule.
     *
     * @param c cron expression
     * @return next valid execution date for this cron
     */
    static CronMoment NextRun(CronExpression c) {
      return NextRun(new CronMoment(), c);
    }

    /**
     * Get next date of execution  according to schedule.
     *
     * @param dateTime initial date
     * @param cronExpression {@link CronExpression} is valid
     * @return next valid execution date for this cron, {@code null} for a reboot expression
     */
    static CronMoment NextRun(CronMoment dateTime, CronExpression cronExpression) {
        // A reboot expression has no calendar time; the string and field wrappers that check for
        // null turn this result into 1970-01-01 00:00:00.
        if (cronExpression.IsReboot()) {
            return null;
        }

        // The copy leaves the caller's moment untouched. Dropping the seconds and adding a minute
        // makes the result strictly later than the input, so 10:04:30 starts the search at
        // 10:05:00.
        object calendar = new CronMoment(dateTime.ToDateTime());
        (calendar as CronMoment).AddSeconds(-(calendar as CronMoment).Second());
        (calendar as CronMoment).AddMinutes(1);

        // The order month, day, hour, minute matters. Each step with increase true clears the
        // finer fields when it moves, so a jump to a later month starts at its first allowed day
        // and hour.
        calendar = AdjustMonth((CronMoment)calendar, cronExpression, true);
        calendar = AdjustDay((CronMoment)calendar, cronExpression, true);
        calendar = AdjustHour((CronMoment)calendar, cronExpression, true);
        calendar = AdjustMinute((CronMoment)calendar, cronExpression);

        return (CronMoment)calendar;
    }

    /**
     * The method returns a next scheduled date for the specified cron string
     * from the current time according to the schedule.
     *
     * @param cronString a crontab presentation
     * @return next valid execution date for this cron
     * @throws Exception if cron format is not valid
     */
    public static DateTime NextRunFromNow(string cronString) {
        object cronExpression = GetExpression(cronString);
        object d = NextRun(cronExpression as CronExpression);

        return d is null ? new CronMoment(1970, 1, 1, 0, 0, 0).ToDateTime() : (d as CronMoment).ToDateTime();
    }

    /**
     * Provides the next scheduled date for specified date according to the schedule.
     *
     * @param date a start date
     * @param cronString a string contains crontab presentation
     * @throws Exception if cron format is not valid
     * @return next valid execution date for this cron
     */
    public static DateTime NextRunAfter(DateTime date, string cronString) {
        // parse cron
        object cronExpression = GetExpression(cronString);

        // initialize calendar with date
        object  dateCalendar =   new CronMoment(date);
        // calculate a date
        object d = NextRun(dateCalendar as CronMoment, cronExpression as CronExpression);
        return d is null ? new CronMoment(1970, 1, 1, 0, 0, 0).ToDateTime() : (d as CronMoment).ToDateTime();
    }

    /**
     * Get next date of execution from the current time according to schedule.
     *  1. minute       0-59 * / , -
     *  2. hour         0-23 * / , -
     *  3. day-of-month 1-31 * / , - L W
     *  4. month        1-12 or JAN-DEC * / , -
     *  5. day-of-week  0-7 or SUN-SAT * / , - L #
     *
     *  @return next valid execution date for this cron  according to schedule.
     *  @throws Exception if cron format is not valid
     */
    public static DateTime NextRunFromFields(string minutes, string hours, string daysOfMonth,
                                 string months, string daysOfWeek) {
        object cronExpression = GetExpression(minutes, hours, daysOfMonth, months, daysOfWeek);
        object c = NextRun(cronExpression as CronExpression);

        return (c is null) ? new CronMoment(1970, 1, 1, 0, 0, 0).ToDateTime() : (c as CronMoment).ToDateTime();
    }

    /**
     * Calculates and provides the next scheduled date for specified parameters and
     * for the initial start date according to the schedule.
     *
     * @param date a start date
     * @param minutes presentation of minutes in cron format
     * @param hours presentation of hours in cron format
     * @param daysOfMonth presentation of days of month in cron format
     * @param months presentation of month in cron format
     * @param daysOfWeek presentation of days of week in cron format
     * @return next valid execution date for cron {@code date} and specified parameters
     * @throws Exception if cron format is not valid
     */
    public static DateTime NextRunAfterFields(DateTime date, string minutes, string hours,
                                     string daysOfMonth, string months, string daysOfWeek) {
        // parse cron
        object cronExpression = GetExpression(minutes, hours, daysOfMonth, months, daysOfWeek);
        // initialize calendar with date
        object dateCalendar = new CronMoment(date);
        // calculate a date
        CronMoment r = NextRun(dateCalendar as CronMoment, cronExpression as CronExpression);
        return r.ToDateTime();
    }

    /**
     * Check specified date according to cron string.
     *
     * @param date date to test
     * @param cronString string contains crontab presentation
     * @return {@code true} if this date matches specified cron expression,
     * {@code false} otherwise
     * @throws Exception if cron format is not valid
     */
    public static bool MatchesCronAt(DateTime date, string cronString) {
        // The CronMoment is built fresh here, so the minute shifts inside Matches never reach the
        // caller's value.
        object cronExpression = GetExpression(cronString);
        object d = new CronMoment(date);
        return Matches(d as CronMoment, cronExpression as CronExpression);
    }

    /**
     * Check specified date according to specified cron parameters.
     *
     * @param date date to test
     * @param minutes presentation of minutes in cron format
     * @param hours presentation of hours in cron format
     * @param daysOfMonth presentation of days of month in cron format
     * @param months presentation of month in cron format
     * @param daysOfWeek presentation of days of week in cron format
     * @return {@code true} if this date matches specified cron expression,
     * {@code false} otherwise
     * @throws Exception if cron format is not valid
     */
    public static bool MatchesFieldsAt(DateTime date, string minutes, string hours, string daysOfMonth,
                         string  months, string daysOfWeek) {
        object cronExpression =  GetExpression(minutes, hours, daysOfMonth, months, daysOfWeek);

        object d = new CronMoment(date);
        return Matches(d as CronMoment, cronExpression as CronExpression);
    }

    public static void Main(string[] args) {
    }
    /// <summary>
    /// Shared by both GetExpression overloads for the life of the process; nothing in this class
    /// removes entries.
    /// </summary>
    static ObjectHashtable cache = new ObjectHashtable();
    /// <summary>
    /// Consumed by the first Matches call on a reboot expression.
    /// </summary>
    static bool rebootPending = true;
}
}
