/*
 * Describes a procedure with five read-only strings and a property table. The constructor copies
 * each entry of the caller's table into a new nk, passing each key through ResultColumn.F, so
 * later changes to the caller's table do not reach this object. C() runs the same copy loop to
 * hand out a separate table, and E() builds a duplicate by rerunning the constructor on the
 * current fields.
 */
using System.Collections;

namespace kwo170n {
    public sealed class ProcedureDescription {
        public readonly string t;
        public readonly string v;
        public readonly string P;
        public readonly string U;
        public readonly string w;
        public readonly nk ProcedureProperties;

        public ProcedureDescription(string first, string second, string third, string fourth, string fifth, nk properties) {
            this.t = first;
            this.v = second;
            this.P = third;
            this.U = fourth;
            this.w = fifth;
            this.ProcedureProperties = new nk();
            if (properties != null) {
                a keyEnumerator = (a)properties.k();
                while (keyEnumerator.l()) {
                    string key = (string)keyEnumerator.A();
                    this.ProcedureProperties.R(ResultColumn.F<string>(key, 228, 'Ù'), properties.K(key));
                }
            }
        }

        public string a() {
            return t;
        }

        public string m() {
            return v;
        }

        public string B() {
            return P;
        }

        public string X() {
            return U;
        }

        public string D() {
            return w;
        }

        public nk C() {
            nk copy = new nk();
            a keyEnumerator = ProcedureProperties.k();
            while (keyEnumerator.l()) {
                string key = (string)keyEnumerator.A();
                copy.R(ResultColumn.F<string>(key, 808, '\u0315'), ProcedureProperties.K(key));
            }
            return copy;
        }

        public string r(string key) {
            // A null key gives null. Otherwise the key goes through the same ResultColumn.F step
            // used on insert, and OrdinalKeyList.b must confirm that the normalized key is present
            // before the value is read.
            if (ProcedureProperties != null && key != null) {
                string lookupKey = ResultColumn.F<string>(key, 77, 'p');
                if (OrdinalKeyList.b<object, System.Collections.Hashtable>(ProcedureProperties, lookupKey, 664, 'ʜ')) {
                    return (string)ProcedureProperties.K(lookupKey);
                }
            }
            return null;
        }

        public string[] y() {
            // Stored keys are collected in enumeration order and converted through p. The as cast
            // yields null, instead of throwing, if p returns something other than a string array.
            ng<string> keys = new ng<string>();
            if (ProcedureProperties != null) {
                a keyEnumerator = ProcedureProperties.k();
                while (keyEnumerator.l()) {
                    keys.Add((string)keyEnumerator.A());
                }
            }
            return keys.p(typeof(string)) as string[];
        }

        /// <summary>
        /// The duplicate gets its own property table because the constructor copies entries into a
        /// new nk.
        /// </summary>
        public ProcedureDescription E() {
            return new ProcedureDescription(t, v, P, U, w, ProcedureProperties);
        }
    }
}
