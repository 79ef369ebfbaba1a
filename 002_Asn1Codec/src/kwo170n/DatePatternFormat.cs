/*
 * Parses a date string against a positional pattern and formats a DateTime with that same pattern.
 * The pattern is set by a constructor or by J, and both Q and i read it at call time, so a change
 * through J affects every later parse and format. Q lines the pattern and the input up index by
 * index.
 */
namespace kwo170n {
    internal sealed class DatePatternFormat {
        internal sealed class b {
            internal byte[] R;
            internal byte[] v;
            internal int n;
            internal byte[] p;
            internal b() {
            }
        }
        /// <summary>
        /// Holds the pattern in F; it starts as the constructor argument, empty by default.
        /// </summary>
        private EdY.SharedText formatHolder;
        internal DatePatternFormat() : this("") {
        } // DatePatternFormat
        internal DatePatternFormat(string c) {
            formatHolder = new EdY.SharedText();
            formatHolder.F = "";
            formatHolder.F = c;
        } // DatePatternFormat

        public System.DateTime Q(string c) {
            int year, month, day, hour, minute, second, fraction, position;
            // The input is rejected with a bare Exception before any field is read.
            if (aR.h<string>(c, '\u00AD', 'È') != aR.h<string>(formatHolder.F, 'ŕ', 'İ'))
                throw new System.Exception();

            year = 0;
            month = 0;
            day = 0;
            hour = 0;
            minute = 0;
            second = 0;
            fraction = 0;

            // Each pattern letter appends the input digit at the same index to its field as field
            // * 10 + digit, and other pattern characters are skipped; for pattern "ss" and input
            // "42", second becomes 4, then 42.
            for (position = 0; position < formatHolder.F.Length; ++position) {
                switch (RBg.m<string>(formatHolder.F, position, 'ġ', 'ĭ')) {
                    case 'y':
                        year = year * 10 + aR.h<string>(ConcatProxy.K<object, object>("", (object)RBg.m<string>(c, position, '=', '1'), '\u0087', 'ø'), 'Ɗ', 'Ǭ');
                        break;
                    case 'M':
                        month = month * 10 + aR.h<string>(ConcatProxy.K<object, object>("", (object)RBg.m<string>(c, position, 'δ', 'θ'), 'Ŷ', 'ĉ'), 'Ȧ', 'ɀ');
                        break;
                    case 'd':
                        day = day * 10 + aR.h<string>(ConcatProxy.K<object, object>("", (object)RBg.m<string>(c, position, '\u0334', '\u0338'), 'ĭ', 'Œ'), 'ʠ', 'ˆ');
                        break;
                    case 'H':
                        hour = hour * 10 + aR.h<string>(ConcatProxy.K<object, object>("", (object)RBg.m<string>(c, position, 'Ň', 'ŋ'), 'Ί', 'ϵ'), '½', 'Û');
                        break;
                    case 'm':
                        minute = minute * 10 + aR.h<string>(ConcatProxy.K<object, object>("", (object)RBg.m<string>(c, position, 'p', '|'), '\u0005', 'z'), 'ʩ', 'ˏ');
                        break;
                    case 's':
                        second = second * 10 + int.Parse("" + c[position]);
                        break;
                    case 'S':
                        fraction = fraction * 10 + int.Parse("" + c[position]);
                        break;
                }
            } // for

            // The seventh argument is milliseconds, so 'S' digits are read as milliseconds; fields
            // the pattern never names stay 0, and a zero month or day makes this constructor throw
            // ArgumentOutOfRangeException.
            return new System.DateTime(year, month, day, hour, minute, second, fraction);
        } // Date

        public void J(string c) {
            DatePatternFormat f = this;
            f.formatHolder.F = c;
        } // SetFormat

        public string i(System.DateTime c) {
            // The built text is used as a composite format whose only argument, index 0, is c.
            string formatted = string.Format(RvB.J<string, string, string>("{0:", nLF.n<string>(formatHolder.F, 'S', 'f', 'ϓ', 'Ή'), "}", 'Ͷ', 832), c);
            return formatted;
        } // Format
    } // DatePatternFormat
} // kwo170n
