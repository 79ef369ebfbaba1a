/*
 * Builds an EHa date-time from year, month, day, hour, minute and second, then attaches a
 * sub-second part taken from two more arguments, fraction and precision. Each of the eight
 * arguments is read with nvi.b.T in its own try block, so each failure reports its own message.
 * The fraction is turned into text, padded with leading zeros or cut to precision characters, and
 * converted back through nvi.b.T. The result is then passed to the m method of the new date.
 */
using System;

namespace kwo170n
{
    public class nOM : nvi
    {
        public nOM()
            : base("DATETIME2FROMPARTS", 6, 8, 8)
        { 
        }

        /// <summary>
        /// c[0] through c[7] are indexed directly, with no length check in this method.
        /// </summary>
        public override object kF(object[] c)
        {
            this.T(c);
            int year;
            int month;
            int day;
            int hour;
            int minute;
            int second;
            int fraction;
            int precision;
            try
            {
                year = nvi.b.T(c[0], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Year is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                month = nvi.b.T(c[1], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Month is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                day = nvi.b.T(c[2], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Day is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                hour = nvi.b.T(c[3], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Hour is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                minute = nvi.b.T(c[4], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Minutes is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                second = nvi.b.T(c[5], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Seconds is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                fraction = nvi.b.T(c[6], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Fraction is not valid.", new object[0]), new object[0]);
            }
            try
            {
                precision = nvi.b.T(c[7], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Precision parameter is not valid.", new object[0]), new object[0]);
            }
            // Unlike nOC, this constructor gets no seventh value; the sub-second part is applied
            // afterwards through m.
            object result = new EHa(year, month, day, hour, minute, second);
            object fractionText = fraction + "";
            int padding;
            long fractionValue;
            // There are three cases. When precision is longer than the digits, the text is padded
            // on the left: fraction 5 with precision 3 gives "005". When precision is 0 or less,
            // the text is emptied. Otherwise the text is cut to its first precision characters:
            // 12345 with precision 3 gives "123", and equal lengths keep the whole text.
            if ((precision > ((string)fractionText).Length))
            {
                padding = precision - ((string)fractionText).Length;
                while (padding > 0)
                {
                    fractionText = "0" + ((string)fractionText);
                    padding--;
                }
            }
            else
            {
                if ((precision <= 0))
                {
                    fractionText = "";
                }
                else
                {
                    fractionText = ((string)fractionText).Substring(0, precision);
                }
            }
            fractionValue = 0L;
            // Any exception from this conversion is swallowed, so fractionValue keeps the 0 set
            // just above and m is still called.
            try
            {
                fractionValue = nvi.b.T(fractionText as string, 0);
            }
            catch (Exception)
            {
            }
            ((EHa)result).m(fractionValue);
            return result;
        }

        /// <summary>
        /// Holds a byte array, a p and an EYO as plain fields with only an empty constructor, so
        /// whoever creates it must set them.
        /// </summary>
        internal sealed class BufferState
        {
            internal byte[] Data;
            internal p Handler;
            internal EYO Entry;

            internal BufferState()
            {
            }
        }

        internal sealed class Holder
        {
            internal FpX Value;

            internal Holder()
            {
            }
        }
    }
}
