/*
 * Holds month and day counts and shifts a DateTime by whole months.
 */
namespace Asn1Codec {
    using System;

    internal sealed class MonthShifter {
        public int Months;
        public int Days;

        public MonthShifter() {
        }

        /// <summary>
        /// AddMonths clamps the day to the length of the target month; the ref date is only read
        /// and stays unchanged.
        /// </summary>
        internal static DateTime AddMonthsTo(ref DateTime date, int months, char seed1, short seed2) {
            return date.AddMonths(months);
        }
    }
}
