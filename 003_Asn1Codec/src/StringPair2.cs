/*
 * Holds two strings that are fixed at construction and empty by default. No setter exists, so they
 * can change only through CopyFrom filling a fresh instance.
 */
namespace Asn1Codec {
    internal sealed class StringPair2 {
        private string first;
        private string second;
        public StringPair2() : this("", "") {
        }
        public StringPair2(string first, string second) {
            this.first = first;
            this.second = second;
        }
        public string GetFirst() {
            return first;
        }
        public string GetSecond() {
            return second;
        }
        public object Duplicate() {
            return MemberwiseClone();
        }
        /// <summary>
        /// Returns null for null, a new empty pair for an object of another type, and otherwise a
        /// new pair with the same two strings.
        /// </summary>
        public static StringPair2 CopyFrom(object source) {
            if (source == null) {
                return null;
            }
            StringPair2 copy = new StringPair2();
            StringPair2 other = source as StringPair2;
            if (other != null) {
                copy.first = other.first;
                copy.second = other.second;
            }
            return copy;
        }
        /// <summary>
        /// A null side becomes an empty pair. A non-null argument of another type makes the cast
        /// throw InvalidCastException. The second strings are compared only when the first strings
        /// match.
        /// </summary>
        public static bool ValuesEqual(object a, object b) {
            StringPair2 left = a == null ? new StringPair2() : (StringPair2)a;
            StringPair2 right = b == null ? new StringPair2() : (StringPair2)b;
            return XmlName.AreEqual<string, string>(left.first, right.first, 802, 853) && XmlName.AreEqual<string, string>(left.second, right.second, 15, 120);
        }
    }
}
