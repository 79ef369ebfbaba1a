/*
 * Describes one procedure parameter with an int kind, seven strings, five ints, a flag and a
 * property table, all fixed at construction. The property table is copied key by key into a fresh
 * nk, with each key passed through ResultColumn.F. bN() hands out another such copy, L(string)
 * reads one value, and bv() clones the object by rerunning the constructor.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace kwo170n {
    public sealed class ProcedureParameterDescription {
        /// <summary>
        /// These are values 1 to 5, with T = 0 below. The constructor does not check kind against
        /// them, so F can hold any int.
        /// </summary>
        public const int dsh = 1;
        public const int H = 2;
        public const int p = 3;
        public const int c = 4;
        public const int d = 5;
        public readonly int F;
        public readonly string dsi;
        public readonly string dsj;
        public readonly string dsk;
        public readonly string dsl;
        public readonly string t;
        public readonly int B;
        public readonly int G;
        public readonly int O;
        public readonly int E;
        public readonly int S;
        public readonly bool K;
        public readonly string dsm;
        public readonly string dsn;
        public readonly nk ParameterProperties;

        public const int T = 0;

        public ProcedureParameterDescription(int kind, string text1, string text2, string text3, string text4, string text5, int value1, int value2, int value3, int value4, int value5, bool flag, string text6, string text7, nk properties) {
            F = kind;
            dsi = text1;
            dsj = text2;
            dsk = text3;
            dsl = text4;
            t = text5;
            B = value1;
            G = value2;
            O = value3;
            E = value4;
            S = value5;
            K = flag;
            dsm = text6;
            dsn = text7;
            // The table is built even when properties is null, so ParameterProperties is non-null
            // after construction and bN() can enumerate it without a check.
            ParameterProperties = new nk();
            if (properties != null) {
                a keyEnumerator = (a)properties.k();
                while (keyEnumerator.l()) {
                    string key = (string)keyEnumerator.A();
                    ParameterProperties.R(ResultColumn.F<string>(key, 898, 'ο'), properties.K(key));
                }
            }
        }

        public int m() {
            return F;
        }

        public string N() {
            return dsi;
        }

        public string u() {
            return dsj;
        }

        public string v() {
            return dsk;
        }

        public string Q() {
            return dsl;
        }

        public string P() {
            return t;
        }

        public int X() {
            return B;
        }

        /// <summary>
        /// L() with no argument returns G, while L(string) below is a separate property lookup that
        /// shares the name.
        /// </summary>
        public int L() {
            return G;
        }

        public int C() {
            return O;
        }

        public int i() {
            return E;
        }

        public int bh() {
            return S;
        }

        public bool bb() {
            return K;
        }

        public string bF() {
            return dsm;
        }

        public string bm() {
            return dsn;
        }

        public nk bN() {
            nk copy = new nk();
            a keyEnumerator = (a)ParameterProperties.k();
            while (keyEnumerator.l()) {
                string key = (string)keyEnumerator.A();
                copy.R(ResultColumn.F<string>(key, 742, '˛'), ParameterProperties.K(key));
            }
            return copy;
        }

        public string L(string key) {
            // The key is normalized with ResultColumn.F before the presence test, matching how
            // keys were stored. A null key or a missing entry gives null.
            if (ParameterProperties != null && key != null) {
                string lookupKey = ResultColumn.F<string>(key, 135, 'º');
                if (OrdinalKeyList.b<object, System.Collections.Hashtable>(ParameterProperties, lookupKey, 158, '\u009A')) {
                    return (string)ParameterProperties.K(lookupKey);
                }
            }
            return null;
        }

        public string[] bu() {
            ng<string> keys = new ng<string>();
            if (ParameterProperties != null) {
                a keyEnumerator = ParameterProperties.k();
                while (keyEnumerator.l()) {
                    keys.Add((string)keyEnumerator.A());
                }
            }
            // Unlike the as cast in ProcedureDescription.y, this direct cast throws if p returns
            // something other than a string array.
            return (string[])keys.p(typeof(string));
        }

        /// <summary>
        /// The copy gets its own property table because the constructor copies entries and does not
        /// share ParameterProperties.
        /// </summary>
        public ProcedureParameterDescription bv() {
            return new ProcedureParameterDescription(F, dsi, dsj, dsk, dsl, t, B, G, O, E, S, K, dsm, dsn, ParameterProperties);
        }
    }
}
