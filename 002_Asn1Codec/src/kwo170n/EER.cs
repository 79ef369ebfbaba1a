/*
 * Implements TIMEFROMPARTS: Wq parses five integer arguments, range-checks them and builds time
 * text, and Iq returns fixed help text. Parse failures are raised through SqlFunctionMessages.f
 * with a message naming the bad part, while out-of-range values raise ua instead. For example, 13,
 * 7, 0, 5 and 3 give "13:7:0.005".
 */
namespace kwo170n {
    using System;

    public class EER : TemplateFunctionBase, iw {
        public override string Wq(string[] args) {
            // Exactly five arguments are required; fewer or more raise the same error before any
            // parsing.
            if (args.Length != 5) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "You must set five parameters.", new object[0]);
            }

            int hour;
            try {
                // int.Parse throws on null, non-numeric or overflowing text; each catch turns that
                // into an error naming this part.
                hour = int.Parse(args[0]);
            } catch (Exception e) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Hour is not a valid value.", new object[0]);
            }

            int minute;
            try {
                minute = int.Parse(args[1]);
            } catch (Exception e) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Minutes is not a valid value.", new object[0]);
            }

            int second;
            try {
                second = int.Parse(args[2]);
            } catch (Exception e) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Seconds is not a valid value.", new object[0]);
            }

            int fraction;
            try {
                fraction = int.Parse(args[3]);
            } catch (Exception e) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Fraction is not valid.", new object[0]);
            }

            int precision;
            try {
                precision = int.Parse(args[4]);
            } catch (Exception e) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Precision parameter is not valid.", new object[0]);
            }

            // The fraction gets no range check here; only its digit count is later shaped by
            // precision.
            if (hour < 0 || hour > 23) {
                throw new ua(StringTools.FA(this), "Value of hour does not fall into the valid range.");
            }
            if (minute < 0 || minute > 59) {
                throw new ua(StringTools.FA(this), "Value of minute does not fall into the valid range.");
            }
            if (second < 0 || second > 59) {
                throw new ua(StringTools.FA(this), "Value of seconds does not fall into the valid range.");
            }
            if (precision < 0 || precision > 7) {
                throw new ua(StringTools.FA(this), "Value of precision does not fall into the valid range.");
            }

            // Parts are joined without zero padding, so 9, 5 and 3 give "9:5:3".
            string timeTok = "" + hour + ":" + minute + ":" + second;

            string fractionStr = "" + fraction;
            // A short fraction is left-padded with zeros up to the precision, e.g. 5 with
            // precision 3 gives "005".
            if (precision > fractionStr.Length) {
                for ( int i=precision - fractionStr.Length; i>0; i-- ) {
                    fractionStr = "0" + fractionStr;
                }
            }
            else if (precision <= 0 ) {
                fractionStr = "";
            } else {
                // A precision from 1 up to the digit count keeps the leading digits, so 12345 with
                // precision 3 gives "123".
                fractionStr = fractionStr.Substring(0, precision);
            }
            
            // The dot is added only when some fraction text remains, so precision 0 yields plain
            // "h:m:s".
            if (fractionStr.Length > 0) {
                timeTok = timeTok + "." + fractionStr;
            }

            return timeTok;
        }

        public string Iq() {
            string info = @"<mirorel:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/></mirorel:info>";
            return info;
        }
    }
}
