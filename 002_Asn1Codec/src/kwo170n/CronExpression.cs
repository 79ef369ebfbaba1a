/*
 * Parses a five-field cron expression (minute, hour, day of month, month, day of week), or one of
 * the @ shortcuts, into one int array per field, where a nonzero entry at an index marks that
 * value as selected. Both constructors pass the fields to Parse, which runs ParseField once per
 * field. ParseField first splits the text into numbers, names converted to numbers, and operator
 * symbols, then walks those tokens to fill the array. Extra slots past the normal range of the two
 * day arrays record the '?', 'L', 'W' and '#' markers. The getters expose the arrays, and the
 * Count methods count selected values within each field's normal range.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace kwo170n
{
    /// <summary>
    /// After construction the only way to change an instance is through the arrays returned by the
    /// getters, which are the live internal arrays rather than copies.
    /// </summary>
    public class CronExpression
    {
        /// <summary>
        /// Slot counts also identify the field: ParseField and FieldName choose a field's range and
        /// rules by comparing the array size with these constants, so the five values must stay
        /// distinct.
        /// </summary>
        public const int MinuteSlots = 60;
        public const int HourSlots = 24;
        /// <summary>
        /// Indices 1 to 31 are days. Index 32 holds the 'W' value, 33 holds the 'L' value, and 34
        /// is set to 1 by '?'.
        /// </summary>
        public const int DayOfMonthSlots = 35;
        /// <summary>
        /// Index 0 lies below the accepted minimum of 1, so months 1 to 12 map directly onto their
        /// indices.
        /// </summary>
        public const int MonthSlots = 13;
        /// <summary>
        /// Indices 0 to 6 are days, with Sunday at 0. Index 7 holds the '#' occurrence number, 8
        /// holds the 'L' value, and 9 is set to 1 by '?'.
        /// </summary>
        public const int DayOfWeekSlots = 10;
        /// <summary>
        /// Holds one of three things: the lowercased, trimmed text of an @ shortcut, the caller's
        /// text for a five-field string, or the five fields joined by single spaces.
        /// </summary>
        private string expression;
        private int[] hours;
        private int[] daysOfMonth;
        private int[] months;
        private bool isReboot;
        private int[] minutes;
        private int[] daysOfWeek;

        public CronExpression(string expression)
        {
            this.expression = "";
            this.isReboot = false;
            string[] fields = null;
            // The @ test runs on the untrimmed text, so a shortcut with leading whitespace goes
            // down the ordinary field-splitting path.
            if (expression.StartsWith("@"))
            {
                // Shortcut names are compared after lowercasing and trimming, so '@Daily '
                // matches.
                expression = expression.ToLower().Trim();
                if (expression == "@reboot")
                {
                    this.isReboot = true;
                }
                else if (expression == "@monthly")
                {
                    // Each shortcut expands to explicit fields, with '?' marking whichever day
                    // field is left free. For example, @weekly becomes minute 0, hour 0, day of
                    // month '?', any month, Sunday.
                    fields = new string[] { "0", "0", "1", "*", "?" };
                }
                else if (expression == "@weekly")
                {
                    fields = new string[] { "0", "0", "?", "*", "0" };
                }
                else if (expression == "@daily")
                {
                    fields = new string[] { "0", "0", "*", "*", "?" };
                }
                else if (expression == "@hourly")
                {
                    fields = new string[] { "0", "*", "*", "*", "?" };
                }
                else
                {
                    throw new Exception("The special cron expression is incorrect, please check and try again.");
                }
            }
            else
            {
                fields = Asn1Codec.CronHelper.SplitValues(expression, true, " ");
                // Only the first five split values are used, and anything beyond them is ignored.
                if (fields.Length < 5)
                {
                    throw new Exception("The cron expression missed some required fields, please check and try it again.");
                }
            }
            // fields stays null only for @reboot.
            if (fields != null)
            {
                this.Parse(fields[0], fields[1], fields[2], fields[3], fields[4]);
            }
            // Assigned after parsing, so a rejected expression throws before any text is stored.
            this.expression = expression;
        }

        public CronExpression(string minute, string hour, string dayOfMonth, string month, string dayOfWeek)
        {
            this.expression = "";
            this.isReboot = false;
            this.Parse(minute, hour, dayOfMonth, month, dayOfWeek);
            // Rebuilt from the caller's arguments, not from the day fields that Parse may have
            // rewritten to '?'.
            this.expression = string.Concat(new string[] { minute, " ", hour, " ", dayOfMonth, " ", month, " ", dayOfWeek });
        }

        public string GetExpression()
        {
            return this.expression;
        }

        public bool IsReboot()
        {
            return this.isReboot;
        }

        public int[] GetMinutes()
        {
            return this.minutes;
        }

        public int[] GetHours()
        {
            return this.hours;
        }

        public int[] GetDaysOfMonth()
        {
            return this.daysOfMonth;
        }

        public int[] GetMonths()
        {
            return this.months;
        }

        public int[] GetDaysOfWeek()
        {
            return this.daysOfWeek;
        }

        /// <summary>
        /// Counts every selected slot across all 60 entries. A null array gives 0.
        /// </summary>
        public int CountMinutes()
        {
            return CountSet(this.minutes);
        }

        public int CountHours()
        {
            return CountSet(this.hours);
        }

        public int CountDaysOfMonth()
        {
            // When the '?' slot at index 34 is set, this returns 34. Otherwise CountSet(values, 1,
            // 31) counts selected days in indices 1 through 31, which leaves out the W, L and '?'
            // slots.
            return (this.daysOfMonth != null && this.daysOfMonth.Length >= 34 && this.daysOfMonth[34] == 1) ? 34 : CountSet(this.daysOfMonth, 1, 31);
        }

        public int CountMonths()
        {
            // Counts indices 1 through 12. A null array gives 0.
            return CountSet(this.months, 1, 12);
        }

        public int CountDaysOfWeek()
        {
            // When '?' is set at index 9, this reports 7. Otherwise only indices 0 through 6 are
            // counted, so the '#' and 'L' values in slots 7 and 8 are excluded.
            return (this.daysOfWeek != null && this.daysOfWeek.Length >= 10 && this.daysOfWeek[9] == 1) ? 7 : CountSet(this.daysOfWeek, 0, 7);
        }

        /// <summary>
        /// Returns the lowest index holding a positive value, or -1 for a null, empty or all-zero
        /// array. Marker slots are included, so a day-of-week array holding only '?' yields 9.
        /// </summary>
        public static int FirstSetIndex(int[] values)
        {
            if (values == null || values.Length == 0)
            {
                return -1;
            }
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] > 0)
                {
                    return i;
                }
            }
            return -1;
        }

        private void Parse(string minute, string hour, string dayOfMonth, string month, string dayOfWeek)
        {
            // Minute, hour and month are parsed independently. The two day fields depend on each
            // other and are handled afterwards.
            this.minutes = ParseField(minute, MinuteSlots);
            this.hours = ParseField(hour, HourSlots);
            this.months = ParseField(month, MonthSlots);
            // A '*' in one day field becomes '?' when the other field names specific days. For
            // example, '0 0 * * 1' parses day of month as '?' and day of week as Monday. Both
            // rewrites change only the local parameter copies.
            if (dayOfMonth == "*" && dayOfWeek != "*" && dayOfWeek != "?")
            {
                dayOfMonth = "?";
            }
            if (dayOfWeek == "*" && dayOfMonth != "*" && dayOfMonth != "?")
            {
                dayOfWeek = "?";
            }
            this.daysOfWeek = ParseField(dayOfWeek, DayOfWeekSlots);
            this.daysOfMonth = ParseField(dayOfMonth, DayOfMonthSlots);
            // Only an explicit '?' in both fields reaches this error, since the rewrites above
            // never produce '?' in both.
            if (this.daysOfMonth[34] == 1 && this.daysOfWeek[9] == 1)
            {
                throw new Exception("Can't specify the '?' to both days of month and days of week fields.");
            }
        }

        private static int[] ParseField(string field, int size)
        {
            // Holds 1 for each selected value. Marker slots may hold other numbers, as described
            // on the slot constants.
            int[] values = new int[size];
            int min = 0;
            int max = size - 1;
            // The default range is 0 to size-1. Day of month narrows it to 1..31, month starts at
            // 1, and day of week stops at 6, so '*' and ranges never fill its marker slots.
            if (size == DayOfMonthSlots)
            {
                min = 1;
                max = 31;
            }
            else if (size == MonthSlots)
            {
                min = 1;
            }
            else if (size == DayOfWeekSlots)
            {
                max = 6;
            }
            // Lowercasing lets 'L', 'W', and names such as 'JAN' or 'Mon' match the lowercase
            // checks below.
            field = field.ToLower();
            List<string> tokens = new List<string>();
            try
            {
                // First pass: split the text into single-character operator tokens and number or
                // name tokens, rejecting any character the field does not allow.
                for (int i = 0; i < field.Length; i++)
                {
                    char ch = field[i];
                    if (ch == '*')
                    {
                        tokens.Add("*");
                    }
                    else if (ch == '/')
                    {
                        tokens.Add("/");
                    }
                    else if (ch == ',')
                    {
                        tokens.Add(",");
                    }
                    else if (ch == '-')
                    {
                        tokens.Add("-");
                    }
                    else if (ch == '?' || ch == 'l')
                    {
                        if (size == DayOfMonthSlots || size == DayOfWeekSlots)
                        {
                            tokens.Add(ch.ToString());
                        }
                        else
                        {
                            throw new Exception("ERROR: The '" + ch + "' only support Days of month and Days of week fields.");
                        }
                    }
                    else if (ch == 'w' && i == field.Length - 1)
                    {
                        if (size == DayOfMonthSlots)
                        {
                            tokens.Add("w");
                        }
                        else
                        {
                            throw new Exception("ERROR: The 'W' only support Days of month fields.");
                        }
                    }
                    else if (ch == '#')
                    {
                        if (size == DayOfWeekSlots)
                        {
                            tokens.Add("#");
                        }
                        else
                        {
                            throw new Exception("ERROR: The '#' only support Days of week.");
                        }
                    }
                    else
                    {
                        if (ch == ' ')
                        {
                            throw new Exception("ERROR: Can't contains space in fields.");
                        }
                        // Letters are allowed only in the month and day-of-week fields, where they
                        // start a name.
                        if ((ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'z' && (size == MonthSlots || size == DayOfWeekSlots)))
                        {
                            StringBuilder builder = new StringBuilder();
                            builder.Append(ch);
                            int start = i + 1;
                            // A token is the current character plus at most two more, so it is at
                            // most three characters long. The loop leaves i on the last character
                            // it consumed. In day of week, 'l' ends the token, so '5l' splits into
                            // '5' and 'l'.
                            for (int k = start; k < start + 2 && k < field.Length; k++)
                            {
                                char next = field[k];
                                if ((next >= '0' && next <= '9') || (next >= 'a' && next <= 'z' && (size == MonthSlots || (size == DayOfWeekSlots && next != 'l'))))
                                {
                                    builder.Append(next);
                                    i = k;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            string token = builder.ToString();
                            if (size == MonthSlots)
                            {
                                token = MonthNameToNumber(token);
                            }
                            else if (size == DayOfWeekSlots)
                            {
                                // The number after '#' is an occurrence count, not a day, so it
                                // skips name conversion. In '5#7' the 7 stays 7 rather than
                                // becoming 0, and is then rejected by the 1..5 check.
                                string previousToken = "";
                                if (tokens.Count > 0)
                                {
                                    previousToken = tokens[tokens.Count - 1];
                                }
                                if (previousToken != "#")
                                {
                                    token = DayNameToNumber(token);
                                }
                            }
                            tokens.Add(token);
                        }
                        else
                        {
                            throw new Exception("ERROR: Invalid special character " + ch);
                        }
                    }
                }

                // Second pass: walk the tokens and set slots. Operators that take a right operand
                // advance i past it, so previous then holds that operand rather than the operator.
                string previous = null;
                for (int i = 0; i < tokens.Count; i++)
                {
                    string token = tokens[i];
                    if (token == "*")
                    {
                        // '*' must be the first token and may be followed only by '/'.
                        if (i != 0)
                        {
                            throw new Exception("ERROR: Syntax error near '*'.");
                        }
                        if (tokens.Count > 1 && tokens[i + 1] != "/")
                        {
                            throw new Exception("ERROR: Syntax error near '*'.");
                        }
                        for (int k = min; k <= max; k++)
                        {
                            values[k] = 1;
                        }
                    }
                    else if (token == "/")
                    {
                        // '/' must have exactly one token after it and must follow '*' or a
                        // number. It filters the values already selected rather than adding new
                        // ones.
                        if (i <= 0 || i != tokens.Count - 2 || (previous != "*" && !Asn1Codec.CronHelper.IsInteger(previous)))
                        {
                            throw new Exception("ERROR: Syntax error near '/'.");
                        }
                        i++;
                        token = tokens[i];
                        int step = Asn1Codec.CronHelper.ParseInt(token);
                        // The step must lie in 1..max+1, for example 1..60 for minutes.
                        if (step <= 0 || step > max + 1)
                        {
                            throw new Exception("ERROR: Syntax error near '/', the " + step + " is over range.");
                        }
                        int offset = 0;
                        for (int k = min; k <= max; k++)
                        {
                            if (values[k] == 1)
                            {
                                offset = k % step;
                                break;
                            }
                        }
                        for (int k = min; k <= max; k++)
                        {
                            if (k % step != offset && values[k] == 1)
                            {
                                values[k] = 0;
                            }
                        }
                    }
                    else if (token == ",")
                    {
                        // ',' needs a number on each side. The right-hand value is range checked
                        // and selected, so '1,3,5' selects 1, 3 and 5.
                        if (i >= tokens.Count - 1 || i <= 0 || !Asn1Codec.CronHelper.IsInteger(previous))
                        {
                            throw new Exception("ERROR: Syntax error near ','.");
                        }
                        i++;
                        token = tokens[i];
                        int value = Asn1Codec.CronHelper.ParseInt(token);
                        if (value < min || value > max)
                        {
                            throw new Exception("ERROR: Syntax error near ',', the " + value + " is over range.");
                        }
                        values[value] = 1;
                    }
                    else if (token == "-")
                    {
                        if (i >= tokens.Count - 1 || i <= 0)
                        {
                            throw new Exception("ERROR: Syntax error near '-'.");
                        }
                        // The left end was already selected when its own token was read. Here it
                        // is only parsed, and the loop fills from+1 through to.
                        int from = Asn1Codec.CronHelper.ParseInt(previous);
                        i++;
                        token = tokens[i];
                        int to = Asn1Codec.CronHelper.ParseInt(token);
                        if (from > to || to < min || to > max)
                        {
                            throw new Exception("ERROR: Syntax error near '-', the " + to + " is over range.");
                        }
                        // Rejects a chained range such as '1-3-5', where another '-' follows the
                        // right end.
                        if (i < tokens.Count - 2 && tokens[i + 1] == "-")
                        {
                            throw new Exception("ERROR: Syntax error near '-'.");
                        }
                        for (int k = from + 1; k <= to; k++)
                        {
                            values[k] = 1;
                        }
                    }
                    else if (token == "?")
                    {
                        // '?' must stand alone and sets the last slot of the array.
                        if (tokens.Count != 1)
                        {
                            throw new Exception("ERROR: Syntax error near '?'.");
                        }
                        values[size - 1] = 1;
                    }
                    else if (token == "l")
                    {
                        // 'L' allows at most one neighbouring token.
                        if (tokens.Count > 2)
                        {
                            throw new Exception("ERROR: Syntax error near 'L'.");
                        }
                        if (i == 0)
                        {
                            // A bare leading 'L' stores 2 in slot 33 for day of month and 7 in
                            // slot 8 for day of week.
                            if (size == DayOfMonthSlots)
                            {
                                values[size - 2] = 2;
                            }
                            else if (size == DayOfWeekSlots)
                            {
                                values[size - 2] = 7;
                            }
                            // In day of month, a leading 'L' may be followed only by 'W'. In day
                            // of week, nothing may follow it.
                            if (i != tokens.Count - 1)
                            {
                                string next = tokens[i + 1];
                                if (next != "w" || size == DayOfWeekSlots)
                                {
                                    throw new Exception("ERROR: Syntax error near 'L'.");
                                }
                            }
                        }
                        else
                        {
                            // A number before 'L' is stored plus one. For example, day of week
                            // '5L' leaves slot 5 set and stores 6 in slot 8.
                            int value = Asn1Codec.CronHelper.ParseInt(previous);
                            values[size - 2] = value + 1;
                        }
                    }
                    else if (token == "w")
                    {
                        // 'W' is accepted only in day of month, as the second of exactly two
                        // tokens. 'LW' stores 1 in slot 32, and '15W' stores 15 there besides
                        // selecting day 15.
                        if (size != DayOfMonthSlots || i != 1 || tokens.Count != 2)
                        {
                            throw new Exception("ERROR: Syntax error near 'W'.");
                        }
                        if (previous == "l")
                        {
                            values[size - 3] = 1;
                        }
                        else
                        {
                            values[size - 3] = Asn1Codec.CronHelper.ParseInt(previous);
                        }
                    }
                    else if (token == "#")
                    {
                        // '#' needs the form day#n in day of week, where n must be 1 to 5 and goes
                        // into slot 7. For example, '5#3' selects Friday and stores 3.
                        if (size != DayOfWeekSlots || i != 1 || tokens.Count != 3 || !Asn1Codec.CronHelper.IsInteger(previous))
                        {
                            throw new Exception("ERROR: Syntax error near '#'.");
                        }
                        i++;
                        token = tokens[i];
                        int value = Asn1Codec.CronHelper.ParseInt(token);
                        if (value <= 0 || value >= 6)
                        {
                            throw new Exception("ERROR: Syntax error near '#', the " + value + " is over range.");
                        }
                        values[size - 3] = value;
                    }
                    else
                    {
                        // Operators consume their right operand, so this branch normally handles
                        // the first token. A number token directly after another number token is
                        // rejected.
                        if (previous != null && previous != "/" && previous != "," && previous != "-" && previous != "#")
                        {
                            throw new Exception("ERROR: Syntax error near '" + token + "'.");
                        }
                        int value = Asn1Codec.CronHelper.ParseInt(token);
                        if (value < min || value > max)
                        {
                            throw new Exception("ERROR: The " + value + " is over range.");
                        }
                        values[value] = 1;
                    }
                    previous = token;
                }
            }
            catch (Exception ex)
            {
                // Any exception in either pass, including those from the helper calls, is rethrown
                // with the field name prefixed, e.g. 'Minutes: ERROR: The 75 is over range.'. The
                // new exception does not carry the original as its inner exception.
                throw new Exception(FieldName(size) + ": " + ex.Message);
            }
            return values;
        }

        private static string DayNameToNumber(string name)
        {
            // '7' is accepted as another spelling of Sunday and mapped to 0, because the
            // day-of-week range stops at 6. Tokens that match no name come back unchanged and are
            // parsed as numbers later.
            if (name == "7")
            {
                return "0";
            }
            if (name == "sun")
            {
                return "0";
            }
            if (name == "mon")
            {
                return "1";
            }
            if (name == "tue")
            {
                return "2";
            }
            if (name == "wed")
            {
                return "3";
            }
            if (name == "thu")
            {
                return "4";
            }
            if (name == "fri")
            {
                return "5";
            }
            if (name.Equals("sat"))
            {
                return "6";
            }
            return name;
        }

        /// <summary>
        /// Names must already be lowercase, which ParseField ensures. Unmatched text is returned
        /// unchanged.
        /// </summary>
        private static string MonthNameToNumber(string name)
        {
            if (name == "jan")
            {
                return "1";
            }
            if (name == "feb")
            {
                return "2";
            }
            if (name == "mar")
            {
                return "3";
            }
            if (name == "apr")
            {
                return "4";
            }
            if (name == "may")
            {
                return "5";
            }
            if (name == "jun")
            {
                return "6";
            }
            if (name == "jul")
            {
                return "7";
            }
            if (name == "aug")
            {
                return "8";
            }
            if (name == "sep")
            {
                return "9";
            }
            if (name == "oct")
            {
                return "10";
            }
            if (name.Equals("nov"))
            {
                return "11";
            }
            if (name.Equals("dec"))
            {
                return "12";
            }
            return name;
        }

        /// <summary>
        /// Any size other than the five slot constants yields an empty name.
        /// </summary>
        private static string FieldName(int size)
        {
            string name = "";
            switch (size)
            {
            case MinuteSlots:
                name = "Minutes";
                break;
            case HourSlots:
                name = "Hours";
                break;
            case DayOfMonthSlots:
                name = "Days of month";
                break;
            case MonthSlots:
                name = "Months";
                break;
            case DayOfWeekSlots:
                name = "Days of week";
                break;
            }
            return name;
        }

        private static int CountSet(int[] values)
        {
            // Negative start and length mean the whole array.
            return CountSet(values, -1, -1);
        }

        /// <summary>
        /// length is a count of slots from start, not an end index, so CountSet(values, 1, 31)
        /// covers indices 1 through 31. Any positive value counts, including marker slots that hold
        /// numbers other than 1.
        /// </summary>
        private static int CountSet(int[] values, int start, int length)
        {
            int count = 0;
            if (values == null || values.Length == 0)
            {
                return count;
            }
            if (start < 0)
            {
                start = 0;
            }
            if (length < 0)
            {
                length = values.Length;
            }
            for (int k = start; k < values.Length && k < start + length; k++)
            {
                if (values[k] > 0)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
