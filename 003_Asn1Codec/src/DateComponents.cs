/*
 * Stores ten integer slots, all zero by default or set together through the full constructor, and
 * offers a helper that shifts a DateTime by whole years.
 */
namespace Asn1Codec {
    using System;

    internal sealed class DateComponents {
        public int First;
        public int Second;
        public int Third;
        public int Fourth;
        public int Fifth;
        public int Sixth;
        public int Seventh;
        public int Eighth;
        public int Ninth;
        public int Tenth;
        public DateComponents() {
        }

        /// <summary>
        /// Arguments map in order to First through Tenth with no checks, so any int, including a
        /// negative one, is kept as given.
        /// </summary>
        public DateComponents(int first, int second, int third, int fourth, int fifth, int sixth, int seventh, int eighth, int ninth, int tenth) {
            First = first;
            Second = second;
            Third = third;
            Fourth = fourth;
            Fifth = fifth;
            Sixth = sixth;
            Seventh = seventh;
            Eighth = eighth;
            Ninth = ninth;
            Tenth = tenth;
        }

        /// <summary>
        /// The ref argument is only read, so date itself stays unchanged; a result outside the
        /// DateTime range throws ArgumentOutOfRangeException.
        /// </summary>
        internal static DateTime AddYearsTo(ref DateTime date, int years, char seed1, char seed2) {
            return date.AddYears(years);
        }

        #region Nested Types

        internal sealed class Links {
            internal StringList Left;
            internal StringList Right;

            internal Links() {
            }
        }

        #endregion
    }
}
