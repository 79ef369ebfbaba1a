/*
 * Describes a table with six strings, a flag and a property table that is copied key by key at
 * construction, as the procedure descriptions do. A key lookup can fall back to a second key
 * formed with the prefix held in d, and equality looks only at the first three strings.
 */
using System.Collections;

namespace kwo170n {
    public sealed class TableDescription {
        public readonly string k;
        public readonly string n;
        public readonly string dsp;
        public readonly string R;
        public readonly string F;
        public readonly string dsq;
        public readonly bool i;
        public readonly nk TableProperties;
        /// <summary>
        /// This is the prefix for the fallback lookup in w(string). As an initialized instance
        /// field, it starts with the same value in every object.
        /// </summary>
        public readonly string d = "OTHER:";

        public TableDescription(string selection, string marketName, string categoryCode, string rollCover, string freeBet, string runnerListBook, bool presunzione, nk selectionBody) {
            this.k = selection;
            this.n = marketName;
            this.dsp = categoryCode;
            this.R = rollCover;
            this.F = freeBet;
            this.dsq = runnerListBook;
            this.i = presunzione;
            this.TableProperties = new nk();
            if (selectionBody != null) {
                a keyEnumerator = selectionBody.k();
                while (keyEnumerator.l()) {
                    string key = (string)keyEnumerator.A();
                    TableProperties.R(ResultColumn.F<string>(key, 461, 'ǰ'), selectionBody.K(key));
                }
            }
        }

        public string w() {
            return k;
        }

        public string Q() {
            return n;
        }

        public string C() {
            return dsp;
        }

        public string N() {
            return R;
        }

        public string u() {
            return F;
        }

        public string K() {
            return dsq;
        }

        public bool a() {
            return i;
        }

        public nk D() {
            nk copy = new nk();
            a keyEnumerator = (a)TableProperties.k();
            while (keyEnumerator.l()) {
                string key = (string)keyEnumerator.A();
                copy.R(ResultColumn.F<string>(key, 237, 'Ð'), TableProperties.K(key));
            }
            return copy;
        }

        public string w(string key) {
            // A null key gives null. Note that w() with no argument returns k, while this overload
            // looks up a property.
            if (TableProperties != null && key != null) {
                string lookupKey = ResultColumn.F<string>(key, 774, '\u033B');
                if (OrdinalKeyList.b<object, System.Collections.Hashtable>(TableProperties, lookupKey, 696, 'ʼ')) {
                    return (string)TableProperties.K(lookupKey);
                }
                // On a miss, if Fwa.K returns false for the original key and d, the lookup
                // recurses with a key built by TwoPartConcatProxy.B from d and the normalized key.
                // Whether this recursion stops depends on Fwa.K returning true for the built key.
                if (!Fwa.K<string, string>(key, this.d, '\u000E', 77)) {
                    return w(TwoPartConcatProxy.B<string, string>(this.d, lookupKey, 'ϭ', 1021));
                }
            }
            return null;
        }

        public string[] E() {
            ng<string> keys = new ng<string>();
            if (TableProperties != null) {
                a keyEnumerator = TableProperties.k();
                while (keyEnumerator.l()) {
                    keys.Add((string)keyEnumerator.A());
                }
            }
            return (string[])keys.p(typeof(string));
        }

        public TableDescription g() {
            // The duplicate gets its own property table, and its d is initialized to the same
            // literal.
            return new TableDescription(k, n, dsp, R, F, dsq, i, TableProperties);
        }

        /// <summary>
        /// Null strings are equal only to null; any non-TableDescription argument gives false. GetHashCode is
        /// not overridden here, so hashing does not follow this equality.
        /// </summary>
        public override bool Equals(object Obj) {
            if (Obj is TableDescription) {
                TableDescription thisObj = ((TableDescription)Obj);
                // Only k, n and dsp are compared, through w(), Q() and C(). R, F, dsq, i and the
                // property table do not affect the result.
                return StringsEqual(w(), thisObj.w()) && StringsEqual(Q(), thisObj.Q()) && StringsEqual(C(), thisObj.C());
            } else {
                return false;
            }
        }

        private bool StringsEqual(string firstString, string secondString) {
            // A non-null first string is passed to Ek.p even when the second is null, so that case
            // depends on Ek.p.
            if (firstString == null) {
                return secondString == null;
            } else {
                return Ek.p(firstString, secondString);
            }
        }
    }
}
