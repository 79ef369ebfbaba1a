/*
 * Turns a five-field cron expression, or an '@'-prefixed shortcut, into one int table per field,
 * in which a positive entry at an index marks that value as selected. Both constructors send the
 * five fields through _init. _init fills the minute, month and day-of-month tables held in this
 * class and the hour and day-of-week tables held in the CronState object, after first settling how
 * a '*' in one day field interacts with the other day field. _setSelectItem parses one field in
 * two passes: it splits the text into number, name and operator tokens, then walks those tokens
 * left to right and writes into the table, wrapping any failure with the field's title. The
 * day-of-month and day-of-week tables carry extra slots past their calendar values for 'W', 'L',
 * '#' and '?', and the count methods read those slots.
 */
using System;
using System.Collections;
using MelmeTro;
using MelmeTro.help.odata;
using MelmeTro.includes;

namespace Asn1Codec
{
    /// <summary>
    /// Parses a cron expression made of 5 fields (minutes, hours, days of month, months, days of week)
    /// or one of the shortcuts @reboot, @monthly, @weekly, @daily and @hourly into tables of selected values.
    /// 
    /// <p>
    /// The '*' character selects all values, ',' adds values, '-' specifies ranges and '/' keeps
    /// every n-th selected value. The '?' and 'L' characters are allowed for the day-of-month and
    /// day-of-week fields, 'W' for the day-of-month field and '#' for the day-of-week field.
    /// Months accept JAN-DEC and days of week accept SUN-SAT.
    /// </p>
    /// </summary>
    public class CronExpression
    {
        /// <summary>
        /// minutes field
        /// </summary>
        public const int MinutesRange = 60;
        /// <summary>
        /// hours field
        /// </summary>
        public const int HoursRange = 24;
        /// <summary>
        /// days of month field
        /// </summary>
        public const int DaysOfMonthRange = 35;
        /// <summary>
        /// months field
        /// </summary>
        public const int MonthsRange = 13;
        /// <summary>
        /// days of week field
        /// </summary>
        public const int DaysOfWeekRange = 10;
        private int[] minuteItems; // Minutes
        /// <summary>
        /// Table of 35 entries: indexes 1..31 are days, 32 holds the day given with 'W' (1 for
        /// 'LW'), 33 holds the 'L' value and 34 is set to 1 by '?'.
        /// </summary>
        private int[] dayOfMonthItems; // Days of month
        /// <summary>
        /// Indexes 1..12 are months; every range check in _setSelectItem starts at 1 for this
        /// table, so index 0 stays unused.
        /// </summary>
        private int[] monthItems; // Months
        private CNo.CronState state;

        /// <summary>
        /// Creates a new instance from the given cron expression.
        /// </summary>
        /// <param name="expression"></param>
        public CronExpression(string expression)
        {
            // S and j are set explicitly before any branch can throw or skip _init.
            this.state = new CNo.CronState();

            this.state.S = "";
            this.state.j = false;
            string[] fields = null;

            // Shortcut path: each recognised shortcut maps to a fixed set of five fields. @reboot
            // maps to none, so fields stays null, _init is skipped and minuteItems,
            // dayOfMonthItems and monthItems remain null.
            if (CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(expression, "@", 601, 625) == true)
            {
                // The comparisons below run on the value produced here, and the same value is what
                // S keeps at the end.
                expression = IfHelpPage.NormalizeValue<string>(infoModal_rst.GetPathPart<string>(expression, 645, 690), 418, 'ǀ');
                if (unauth_rst.StringsEqual<string, string>(expression, "@reboot", 420, 473) == true)
                {
                    // Only the flag is set; the counts for the null tables then return 0 through
                    // their null checks.
                    this.state.j = true;
                }
                else if (unauth_rst.StringsEqual<string, string>(expression, "@monthly", 198, 187) == true)
                {
                    // Minute 0, hour 0, day 1 of every month; '?' leaves only the '?' slot set in
                    // the day-of-week table.
                    fields = new String[] { "0", "0", "1", "*", "?" };
                }
                else if (unauth_rst.StringsEqual<string, string>(expression, "@weekly", 267, 374) == true)
                {
                    // Midnight on day of week 0, with '?' on the day-of-month side, so _init's
                    // check against '?' in both fields passes.
                    fields = new String[] { "0", "0", "?", "*", "0" };
                }
                else if (unauth_rst.StringsEqual<string, string>(expression, "@daily", 310, 331) == true)
                {
                    // The '?' in days of week stops _init from turning the day-of-month '*' into
                    // '?', so every day stays selected.
                    fields = new String[] { "0", "0", "*", "*", "?" };
                }
                else if (unauth_rst.StringsEqual<string, string>(expression, "@hourly", 275, 366) == true)
                {
                    // Minute 0 of every hour.
                    fields = new String[] { "0", "*", "*", "*", "?" };
                }
                else
                {
                    // Any '@' text other than the five shortcuts ends here.
                    throw new Exception(string.Format("The special cron expression is incorrect, please check and try again."));
                }
            }
            else
            {
                // Only the first five entries are passed to _init; a sixth or later entry is
                // ignored rather than rejected.
                fields = CronHelper.SplitValues(expression, true, " ");
                if (fields.Length < 5)
                {
                    throw new Exception(string.Format("The cron expression missed some required fields, please check and try it again."));
                }
            }

            if (fields != null)
            {
                // A bad field surfaces here as an exception from _setSelectItem, prefixed with
                // that field's title.
                _init(fields[0], fields[1], fields[2], fields[3], fields[4]);
            }

            // For shortcuts, this keeps the shortcut text rather than the expanded five fields.
            this.state.S = expression;
        }

        /// <summary>
        /// Creates a new instance from the given minutes, hours, days of month, months and days of week fields.
        /// </summary>
        public CronExpression(string minutes, string hours, string daysOfMonth, string months, string daysOfWeek)
        {
            this.state = new CNo.CronState();
            this.state.S = "";
            this.state.j = false;

            // _init runs before S is set, so invalid fields throw first. The '?' substitution
            // inside _init changes only its own parameter copies and does not reach the text built
            // below.
            _init(minutes, hours, daysOfMonth, months, daysOfWeek);

            // For example, the fields ("0", "12", "*", "*", "1") yield "0 12 * * 1", even though
            // _init parsed the day-of-month field as '?'.
            string expression = string.Concat(minutes, " ", hours, " ", daysOfMonth, " ", months, " ", daysOfWeek);
            this.state.S = expression;
        }

        public string GetExpression()
        {
            return this.state.S;
        }

        public bool IsReboot()
        {
            // True only when the parsing constructor took the @reboot branch.
            return this.state.j;
        }

        /// <summary>
        /// Returns the selected minutes.
        /// </summary>
        public int[] GetMinutes()
        {
            // Returns the array itself, not a copy, so a caller that writes into it changes this
            // instance's table.
            return minuteItems;
        }

        /// <summary>
        /// Returns the selected hours.
        /// </summary>
        public int[] GetHours()
        {
            // The hour table that _init stored in state.O, indexed 0..23.
            return this.state.O;
        }

        /// <summary>
        /// Returns the selected days of month.
        /// </summary>
        public int[] GetDaysOfMonth()
        {
            return dayOfMonthItems;
        }

        /// <summary>
        /// Returns the selected months.
        /// </summary>
        public int[] GetMonths()
        {
            return monthItems;
        }

        /// <summary>
        /// Returns the selected days of week.
        /// </summary>
        public int[] GetDaysOfWeek()
        {
            // The day-of-week table stored by _init; indexes 7..9 hold the '#', 'L' and '?'
            // markers rather than days.
            return this.state.G;
        }

        public int MinuteCount()
        {
            return _getSelectedItemsCount(minuteItems);
        }

        public int HourCount()
        {
            return _getSelectedItemsCount(this.state.O);
        }

        public int DayOfMonthCount()
        {
            // When the '?' slot at index 34 is set, this returns 34 rather than a count. Otherwise
            // it counts the positive entries at indexes 1..31, which leaves out the W and L slots
            // 32 and 33; for '1,15' the result is 2.
            return (dayOfMonthItems != null && dayOfMonthItems.Length >= DaysOfMonthRange - 1 && dayOfMonthItems[DaysOfMonthRange - 1] == 1) ? DaysOfMonthRange - 1 : _getMinIndex(dayOfMonthItems, 1, 31);
        }

        public int MonthCount()
        {
            // Counts indexes 1..12, so '*' gives 12 and 'jan-mar' gives 3.
            return _getMinIndex(monthItems, 1, 12);
        }

        public int DayOfWeekCount()
        {
            // A set '?' slot at index 9 counts as all 7 days. Otherwise indexes 0..6 are counted,
            // which leaves out the '#' and 'L' slots 7 and 8; for 'mon-fri' the result is 5.
            return (this.state.G != null && this.state.G.Length >= DaysOfWeekRange && this.state.G[9] == 1) ? 7 : _getMinIndex(this.state.G, 0, 7);
        }

        /// <summary>
        /// Returns the index of the first selected item, or -1 if there is none.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static int FirstPositiveIndex(int[] items)
        {
            if (items == null || items.Length <= 0)
            {
                return -1;
            }

            for (int i = 0; i < items.Length; i++)
            {
                // Any positive entry counts, marker slots included, so for a day-of-month table
                // built from 'L' alone the result is 33.
                if (items[i] > 0)
                {
                    return i;
                }
            }

            return -1;
        }

        private void _init(string minutes, string hours, string daysOfMonth, string months, string daysOfWeek)
        {
            // The tables are built in field order, and the day fields come last because their text
            // may be rewritten first.
            this.minuteItems = _setSelectItem(minutes, MinutesRange);

            this.state.O = _setSelectItem(hours, HoursRange);

            this.monthItems = _setSelectItem(months, MonthsRange);

            // A '*' day of month next to a concrete day-of-week field becomes '?'. For '* * * *
            // 1', only the day-of-week field then selects days.
            if (unauth_rst.StringsEqual<string, string>(daysOfMonth, "*", 328, 309) == true && unauth_rst.StringsEqual<string, string>(daysOfWeek, "*", 100, 25) == false && unauth_rst.StringsEqual<string, string>(daysOfWeek, "?", 842, 823) == false)
            {
                daysOfMonth = "?";
            }
            // This rewrite and the one above exclude each other: the first needs day of week not
            // to be '*', and this one needs it to be '*'.
            if (unauth_rst.StringsEqual<string, string>(daysOfWeek, "*", 740, 665) == true && unauth_rst.StringsEqual<string, string>(daysOfMonth, "*", 973, 944) == false && unauth_rst.StringsEqual<string, string>(daysOfMonth, "?", 891, 774) == false)
            {
                daysOfWeek = "?";
            }
            this.state.G = _setSelectItem(daysOfWeek, DaysOfWeekRange);
            this.dayOfMonthItems = _setSelectItem(daysOfMonth, DaysOfMonthRange);
            // Indexes 34 and 9 are the '?' slots, and only a lone '?' token writes them, so this
            // rejects '0 0 ? * ?'.
            if (this.dayOfMonthItems[DaysOfMonthRange - 1] == 1 && this.state.G[DaysOfWeekRange - 1] == 1)
            {
                throw new Exception(string.Format("Can't specify the '?' to both days of month and days of week fields."));
            }
        }

        /// <summary>
        /// Parses one field into a table of selected values.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private static int[] _setSelectItem(string value, int size)
        {
            // Starts all zero; a positive entry marks a selection or holds a marker value.
            int[] items = new int[size];
            // first..last is the calendar span used by '*', '/' and the number checks; marker
            // slots above last stay outside it. The defaults cover minutes 0..59 and hours 0..23.
            int first = 0;
            int last = size - 1;
            if (size == DaysOfMonthRange)
            {
                // Days 1..31 leave indexes 32..34 free for the W, L and ? markers.
                first = 1;
                last = 31;
            }
            else if (size == MonthsRange)
            {
                // Months run 1..12, and last stays at 12.
                first = 1;
            }
            else if (size == DaysOfWeekRange)
            {
                // Days 0..6 leave indexes 7..9 free for the #, L and ? markers.
                last = 6;
            }

            value = infoModal_rst.GetPathPart<string>(value, 398, 441);
            // The first pass fills this list with string tokens: single-character operators, and
            // runs of digits or letters.
            ObjectStack2 tokens = new ObjectStack2();

            try
            {
                for (int i = 0; i < ValueHelper.MeasureStringLength<string>(value, 174, 187); i++)
                {
                    char ch = ColumnVisitor.ReadCharAt<string>(value, i, 'Ƌ', 'Ǥ');
                    if (ch == '*')
                    {
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(tokens, "*", 909, 'Λ');
                    }
                    else if (ch == '/')
                    {
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(tokens, "/", 968, 'Ϟ');
                    }
                    else if (ch == ',')
                    {
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(tokens, ",", 33, '7');
                    }
                    else if (ch == '-')
                    {
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(tokens, "-", 774, '̐');
                    }
                    else if (ch == '?' || ch == 'l')
                    {
                        // '?' and 'l' become tokens of their own only in the two day fields; in
                        // any other field the parse is rejected at once.
                        if (size == DaysOfMonthRange || size == DaysOfWeekRange)
                        {
                            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(tokens, "" + ch + "", 348, 'Ŋ');
                        }
                        else
                        {
                            throw new Exception("ERROR: The '" + ch + "' only support Days of month and Days of week fields.");
                        }
                    }
                    else if ((ch == 'w' && i == ValueHelper.MeasureStringLength<string>(value, 375, 354) - 1))
                    {
                        // 'w' counts as the W marker only as the last character. A 'w' earlier in
                        // the text, as in 'wed', falls through to the name branch below.
                        if (size == DaysOfMonthRange)
                        {
                            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(tokens, "w", 734, 'ˈ');
                        }
                        else
                        {
                            throw new Exception(string.Format("ERROR: The 'W' only support Days of month fields."));
                        }
                    }
                    else if (ch == '#')
                    {
                        // '#' is a token only in days of week, as in '5#3'.
                        if (size == DaysOfWeekRange)
                        {
                            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(tokens, "#", 412, 'Ɗ');
                        }
                        else
                        {
                            throw new Exception(string.Format("ERROR: The '#' only support Days of week."));
                        }
                    }
                    else if (ch == ' ')
                    {
                        throw new Exception(string.Format("ERROR: Can't contains space in fields."));
                    }
                    else if (ch >= '0' && ch <= '9' || (ch >= 'a' && ch <= 'z' && (size == MonthsRange || size == DaysOfWeekRange)))
                    {
                        // Append number.
                        TextBuilder builder = new TextBuilder();
                        // A token holds at most three characters, this one plus up to two that
                        // follow, which is enough for 'jan' or '31'. In days of week 'l' stops the
                        // run, so '5l' splits into '5' and 'l'.
                        builder.Append(ch);
                        int start = i + 1;
                        for (int i2 = start; i2 < start + 2 && i2 < ValueHelper.MeasureStringLength<string>(value, 213, 192); i2++)
                        {
                            char next = ColumnVisitor.ReadCharAt<string>(value, i2, 'Η', 'ϸ');
                            if ((next >= '0' && next <= '9' || (next >= 'a' && next <= 'z' && (size == MonthsRange || (size == DaysOfWeekRange && next != 'l')))))
                            {
                                builder.Append(next);
                                // i moves to the last character consumed, so the outer loop
                                // resumes after it.
                                i = i2;
                            }
                            else
                            {
                                // When a character can't extend the token, i steps back one, so
                                // the outer loop's increment lands on that character.
                                i = i2 - 1;
                                break;
                            }
                        }

                        string token = ValueHelper2.ConvertToString<object>(builder, 'χ', 996);

                        if (size == MonthsRange)
                        {
                            // Three-letter month names become '1'..'12'; any other text is left as
                            // it is.
                            token = _convertMonths(token);
                        }
                        else if (size == DaysOfWeekRange)
                        {
                            string previousToken = "";
                            if (tokens.GetCount() > 0)
                            {
                                previousToken = (string)tokens.ReadAt(tokens.GetCount() - 1);
                            }
                            // The number after '#' is an occurrence count, not a day, so it skips
                            // conversion. A '7' there stays 7 and is then rejected by the 1..5
                            // check instead of becoming Sunday.
                            if (unauth_rst.StringsEqual<string, string>(previousToken, "#", 707, 702) == false)
                            {
                                token = _convertDayOfWeek(token);
                            }
                        }

                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(tokens, token, 350, 'ň');
                    }
                    else
                    {
                        throw new Exception("ERROR: Invalid special character " + ch);
                    }
                }

                // Second pass. previous holds the last token handled, including operands consumed
                // by an operator, so in '1-5,9' the ',' sees '5'.
                string previous = null;
                for (int i = 0; i < tokens.GetCount(); i++)
                {
                    // Wildcard
                    string token = (string)tokens.ReadAt(i);
                    if (unauth_rst.StringsEqual<string, string>(token, "*", 236, 145) == true)
                    {
                        if (i == 0)
                        {
                            if (tokens.GetCount() > 1 && unauth_rst.StringsEqual<string, string>((string)tokens.ReadAt(i + 1), "/", 426, 471) == false)
                            {
                                throw new Exception(string.Format("ERROR: Syntax error near '*'."));
                            }

                            // Only the calendar span is filled; the marker slots stay zero.
                            for (int i2 = first; i2 <= last; i2++)
                            {
                                items[i2] = 1;
                            }
                        }
                        else
                        {
                            throw new Exception(string.Format("ERROR: Syntax error near '*'."));
                        }
                    }
                    // Divide/Mutiple
                    else if (unauth_rst.StringsEqual<string, string>(token, "/", 245, 136) == true)
                    {
                        // '/' must be the second-to-last token, with '*' or a number before it, so
                        // the step is always the final token.
                        if ((i >= 1 && i == tokens.GetCount() - 2 && (unauth_rst.StringsEqual<string, string>(previous, "*", 17, 108) == true || CronHelper.IsInteger(previous) == true)))
                        {
                            i++;
                            token = (string)tokens.ReadAt(i);

                            int step = CronHelper.ParseInt(token);
                            // The step may be at most the span's top value plus one, which is
                            // 1..60 for minutes.
                            if (step <= 0 || step > last + 1)
                            {
                                throw new Exception("ERROR: Syntax error near '/', the " + step + " is over range.");
                            }

                            int remainder = 0;
                            for (int i2 = first; i2 <= last; i2++)
                            {
                                if (items[i2] == 1)
                                {
                                    remainder = i2 % step;
                                    break;
                                }
                            }

                            // Only entries already set can be cleared, so '/' thins the selection
                            // and never adds to it: '5-20/5' keeps 5, 10, 15 and 20, while '3/10'
                            // keeps just 3.
                            for (int i2 = first; i2 <= last; i2++)
                            {
                                if ((i2 % step) != remainder)
                                {
                                    if (items[i2] == 1)
                                    {
                                        items[i2] = 0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            throw new Exception(string.Format("ERROR: Syntax error near '/'."));
                        }
                    }
                    // "," List
                    else if (unauth_rst.StringsEqual<string, string>(token, ",", 184, 197) == true)
                    {
                        // ',' needs a number before it and a token after it. The following token
                        // is read here, range-checked and marked, as in '1,15'.
                        if ((i > 0 && i < tokens.GetCount() - 1 && CronHelper.IsInteger(previous) == true))
                        {
                            i++;
                            token = (string)tokens.ReadAt(i);
                            int number = CronHelper.ParseInt(token);

                            if ((number < first || number > last))
                            {
                                throw new Exception("ERROR: Syntax error near ',', the " + number + " is over range.");
                            }

                            items[number] = 1;
                        }
                        else
                            throw new Exception(string.Format("ERROR: Syntax error near ','."));
                    }
                    // "-" Range
                    else if (unauth_rst.StringsEqual<string, string>(token, "-", 958, 963) == true)
                    {
                        if (i < tokens.GetCount() - 1 && i > 0)
                        {
                            // The start of the range was already selected when its own token was
                            // handled as a single number, so filling begins at from + 1; '1-5'
                            // ends with indexes 1 through 5 set, and '5-1' throws.
                            int from = CronHelper.ParseInt(previous);
                            i++;
                            token = (string)tokens.ReadAt(i);
                            int number = CronHelper.ParseInt(token);
                            if (from > number || (number < first || number > last))
                            {
                                throw new Exception("ERROR: Syntax error near '-', the " + number + " is over range.");
                            }

                            // A second '-' right after the range end, as in '1-3-5', is rejected.
                            if (i < tokens.GetCount() - 2)
                            {
                                string next = (string)tokens.ReadAt(i + 1);
                                if (unauth_rst.StringsEqual<string, string>(next, "-", 701, 704) == true)
                                {
                                    throw new Exception(string.Format("ERROR: Syntax error near '-'."));
                                }
                            }

                            for (int i2 = from + 1; i2 <= number; i2++)
                            {
                                items[i2] = 1;
                            }
                        }
                        else
                        {
                            throw new Exception(string.Format("ERROR: Syntax error near '-'."));
                        }
                    }
                    // ?
                    else if (unauth_rst.StringsEqual<string, string>(token, "?", 155, 230) == true)
                    {
                        // '?' must be the whole field. It sets the last slot, index 34 or 9, which
                        // _init and the count methods test.
                        if (tokens.GetCount() == 1)
                        {
                            items[size - 1] = 1;
                        }
                        else
                        {
                            throw new Exception(string.Format("ERROR: Syntax error near '?'."));
                        }
                    }
                    // 'L' only support day of month and day of week.
                    else if (unauth_rst.StringsEqual<string, string>(token, "l", 515, 638) == true)
                    {
                        // 'L' may stand alone, lead a 'W' ('LW', day of month only) or follow a
                        // number ('5L').
                        if (tokens.GetCount() <= 2)
                        {
                            if (i == 0)
                            {
                                if (size == DaysOfMonthRange)
                                {
                                    // Plain 'L' stores 2 at index 33 of the day-of-month table.
                                    items[size - 2] = 2;
                                }
                                else if (size == DaysOfWeekRange)
                                {
                                    // In days of week, plain 'L' stores 7 at index 8, the same
                                    // value that '6L' would store.
                                    items[size - 2] = 7;
                                }

                                if (i != tokens.GetCount() - 1)
                                {
                                    string next = (string)tokens.ReadAt(i + 1);
                                    // Only 'w' may follow a leading 'L', and not in days of week.
                                    if (!(unauth_rst.StringsEqual<string, string>(next, "w", 572, 577) == true && size != DaysOfWeekRange))
                                    {
                                        throw new Exception(string.Format("ERROR: Syntax error near 'L'."));
                                    }
                                }
                            }
                            else
                            {
                                int number = CronHelper.ParseInt(previous);
                                // A day before 'L' is stored plus one, and the day itself was
                                // already set at its own index. So '5L' in days of week puts 6 at
                                // index 8, and '0L' stores 1, which still counts as positive.
                                items[size - 2] = number + 1;
                            }
                        }
                        else
                        {
                            throw new Exception(string.Format("ERROR: Syntax error near 'L'."));
                        }
                    }
                    // 'W' only support day of month.
                    else if (unauth_rst.StringsEqual<string, string>(token, "w", 811, 854) == true)
                    {
                        // 'W' must be the second of exactly two tokens in a day-of-month field:
                        // '15W' stores 15 at index 32, and 'LW' stores 1 there.
                        if (size == DaysOfMonthRange && i == 1 && tokens.GetCount() == 2)
                        {
                            if (unauth_rst.StringsEqual<string, string>(previous, "l", 606, 547) == true)
                            {
                                items[size - 3] = 1;
                            }
                            else
                            {
                                int number = CronHelper.ParseInt(previous);
                                items[size - 3] = number;
                            }
                        }
                        else
                        {
                            throw new Exception(string.Format("ERROR: Syntax error near 'W'."));
                        }
                    }
                    // #3 only support day of week.
                    else if (unauth_rst.StringsEqual<string, string>(token, "#", 214, 171) == true)
                    {
                        // '#' needs exactly a day, '#' and a count, as in '5#3'. The count goes to
                        // index 7 and must be 1..5, while the first token has already set the day.
                        if (size == DaysOfWeekRange && i == 1 && tokens.GetCount() == 3 && CronHelper.IsInteger(previous))
                        {
                            i++;
                            token = (string)tokens.ReadAt(i);
                            int nth = CronHelper.ParseInt(token);
                            if (nth > 0 && nth < 6)
                            {
                                items[size - 3] = nth;
                            }
                            else
                            {
                                throw new Exception("ERROR: Syntax error near '#', the " + nth + " is over range.");
                            }
                        }
                        else
                        {
                            throw new Exception(string.Format("ERROR: Syntax error near '#'."));
                        }
                    }
                    else if (previous == null || previous.Equals("/") || previous.Equals(",") || previous.Equals("-") || previous.Equals("#"))
                    {
                        // Single number.
                        int number = CronHelper.ParseInt(token);
                        // The value is checked against the calendar span, so minute 60 or day of
                        // month 32 throws. Names arrive here already converted, so 'mon' is '1'.
                        if (number >= first && number <= last)
                        {
                            items[number] = 1;
                        }
                        else
                        {
                            throw new Exception("ERROR: The " + number + " is over range.");
                        }
                    }
                    else
                    {
                        throw new Exception("ERROR: Syntax error near '" + token + "'.");
                    }

                    previous = token;
                }
            }
            catch (Exception ex)
            {
                // A failure in either pass is rethrown with the field title in front, e.g.
                // 'Minutes: ERROR: The 75 is over range.'
                throw new Exception(_getSelectItemTitle(size) + ": " + ex.Message);
            }

            return items;
        }

        private static string _convertDayOfWeek(string value)
        {
            // '7' is accepted as a second spelling of Sunday and becomes '0'; text that matches
            // nothing is returned unchanged.
            if (unauth_rst.StringsEqual<string, string>(value, "7", 452, 441) == true)
            {
                value = "0";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "sun", 117, 8) == true)
            {
                value = "0";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "mon", 242, 143) == true)
            {
                value = "1";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "tue", 587, 566) == true)
            {
                value = "2";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "wed", 649, 756) == true)
            {
                value = "3";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "thu", 163, 222) == true)
            {
                value = "4";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "fri", 296, 341) == true)
            {
                value = "5";
            }
            else if (value.Equals("sat") == true)
            {
                value = "6";
            }

            return value;
        }

        private static string _convertMonths(string value)
        {
            // Three-letter names map to 1..12. The scanner caps tokens at three characters, so
            // longer names never reach this method.
            if (unauth_rst.StringsEqual<string, string>(value, "jan", 423, 474) == true)
            {
                value = "1";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "feb", 44, 81) == true)
            {
                value = "2";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "mar", 487, 410) == true)
            {
                value = "3";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "apr", 878, 787) == true)
            {
                value = "4";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "may", 317, 320) == true)
            {
                value = "5";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "jun", 61, 64) == true)
            {
                value = "6";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "jul", 266, 375) == true)
            {
                value = "7";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "aug", 644, 761) == true)
            {
                value = "8";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "sep", 774, 891) == true)
            {
                value = "9";
            }
            else if (unauth_rst.StringsEqual<string, string>(value, "oct", 374, 267) == true)
            {
                value = "10";
            }
            else if (value.Equals("nov") == true)
            {
                value = "11";
            }
            else if (value.Equals("dec") == true)
            {
                value = "12";
            }

            return value;
        }

        /// <summary>
        /// Used to prefix error messages. The five sizes 60, 24, 35, 13 and 10 are distinct, so
        /// each size picks one title, and any other size gives an empty one.
        /// </summary>
        private static string _getSelectItemTitle(int size)
        {
            string title = "";

            if (size == MinutesRange)
            {
                title = "Minutes";
            }
            else if (size == HoursRange)
            {
                title = "Hours";
            }
            else if (size == DaysOfMonthRange)
            {
                title = "Days of month";
            }
            else if (size == MonthsRange)
            {
                title = "Months";
            }
            else if (size == DaysOfWeekRange)
            {
                title = "Days of week";
            }

            return title;
        }

        private static int _getSelectedItemsCount(int[] items)
        {
            // Passing -1 for both start and length makes _getMinIndex count the whole array.
            return _getMinIndex(items, -1, -1);
        }

        /// <summary>
        /// Counts the selected items in the given range.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private static int _getMinIndex(int[] items, int start, int length)
        {
            // Returns a count, not an index: the entries greater than zero in [start, start +
            // length), clipped at the array end. With start 1 and length 12 on a months table, it
            // counts indexes 1..12.
            int count = 0;
            if (items == null || items.Length <= 0)
            {
                return count;
            }

            // A negative start means from the beginning, and a negative length means up to the
            // end.
            if (start < 0)
            {
                start = 0;
            }
            if (length < 0)
            {
                length = items.Length;
            }

            for (int i = start; i < items.Length && i < start + length; i++)
            {
                if (items[i] > 0)
                {
                    count = count + 1;
                }
            }

            return count;
        }
    }
}
