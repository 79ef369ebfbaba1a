/*
 * Converts an integer between number bases. Format reads the output base and optional input base
 * from the parameters, ParseRadix turns the attribute value into a long, and ToRadixString writes
 * it back out in the target base. Both helpers share Digits, where a character's position is its
 * digit value.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class RadixFormatter : FormatterBase, RssFormatterBase {
        /// <summary>
        /// Positions 0-9 are the decimal digits, 10-35 are A-Z and 36-61 are a-z.
        /// </summary>
        private static string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        public string Info() {
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([outputformat][, inputformat])]' desc='Convert and radix base number to any other radix base number(between 2 and 62).'><input name='inputformat' desc=''/><input name='outputformat' desc=''/><output desc=''/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            int outputRadix, inputRadix;
            long number;
            string result;
            bool check = parameters.Length >= 1;
            if (!check) {
                throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
            }
            try {
                outputRadix = Utilities.ParseInt(parameters[0], 0);
                // The input base defaults to 10 when no second parameter is given; parse and
                // conversion errors are wrapped in a NamedException.
                inputRadix = parameters.Length > 1 ? Utilities.ParseInt(parameters[1], 10) : 10;
                number = ParseRadix(value, inputRadix);
                result = ToRadixString(number, outputRadix);
            }
            catch (System.Exception ex) {
                throw new NamedException(Utilities.GetTypeName(this), Utilities.GetMessage(ex));
            }
            return result;
        }
        public static string ToRadixString(long number, int radix) {
            long remaining = number;
            Asn1Codec.TypedStack2<string> digits = new Asn1Codec.TypedStack2<string>();
            TextBuilder builder = new TextBuilder(0);
            // Bases below 2 are rejected here, including the 0 that Format passes to ParseInt as
            // the output-base fallback.
            if (radix < 2) {
                throw new ArgumentOutOfRangeException("radix");
            }
            while (remaining != 0L) {
                // Remainders are pushed least significant first, so popping the stack yields the
                // most significant digit first. Math.Abs keeps negative remainders usable as
                // indexes. Example: 255 in base 16 pushes F twice and pops to "FF".
                digits.Push(Digits[(int)Math.Abs(remaining % radix)].ToString());
                remaining /= radix;
            }
            if (number < 0L) {
                digits.Push("-");
            }
            while (digits.Count() > 0) {
                builder.Append(digits.Pop());
            }
            // Zero never enters the loop, so an empty builder is reported as "0".
            return builder.GetLength() == 0 ? "0" : builder.ToString();
        }
        public static long ParseRadix(string value, int radix) {
            char[] chars = value.ToCharArray();
            long result = 0L;
            // Base 10 skips the digit loop and goes through ParseLong with 0 as its fallback.
            if (radix == 10) {
                return Utilities.ParseLong(value, 0L);
            }
            long multiplier = 1L;
            for (int index = chars.Length - 1; index >= 0; index--) {
                int digit = Digits.IndexOf(chars[index]);
                // For bases up to 36, a lowercase letter takes its uppercase value. So "ff" in
                // base 16 reads as 15 + 15*16 = 255.
                if (digit >= 36 && radix <= 36) {
                    digit -= 26;
                }
                if (digit < 0 || digit >= radix) {
                    throw new FormatException("Invalid digit for the input radix.");
                }
                result += digit * multiplier;
                multiplier *= radix;
            }
            return result;
        }
    }
}
