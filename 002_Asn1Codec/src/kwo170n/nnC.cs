/*
 * Maps a parsed element b to the uH handler for its keyword and stores the handler on b.t. An
 * element that already has a handler gets null back, so each element is handled once. Only names
 * that pass the "mirorel:" check are accepted. An unknown keyword or name throws uQ tagged
 * "mirorel:parse". After a handler is made, a parent whose handler is a Zk is told about b through
 * IV. G is a separate helper that returns b.Key or null from a state loop.
 */
namespace kwo170n {

    internal sealed class nnC {
        public static uH v(vj b) {
            object c = null;
            object e = b.v();
            // Returns null and creates nothing when b.t is already set; callers must handle that
            // null.
            if (b.t != null) {
                return null;
            }
            if (Fwa.K<string, string>(b.a(), "mirorel:", 'Ʀ', 485)) {
                // Keywords are tried with Ek.p in a fixed order, and some synonyms share a class.
                // For example "select" and "switch" both give nEu, and "exist", "exists" and
                // "notnull" all give nnn.
                if (Ek.p((string)e, "info")) {
                    c = new nnL(b);
                } else if (Ek.p((string)e, "set")) {
                    c = new nEZ(b);
                } else if (Ek.p((string)e, "setc")) {
                    c = new nRk(b);
                } else if (Ek.p((string)e, "setm")) {
                    c = new nRn(b);
                } else if (Ek.p((string)e, "call")) {
                    c = new Zn(b);
                } else if (Ek.p((string)(e as string), "check")) {
                    c = new Zg(b);
                } else if (Ek.p((string)e, "enum")) {
                    c = new nkT(b);
                } else if (Ek.p((string)e, "first")) {
                    c = new nkX(b);
                } else if (Ek.p((string)e, "last")) {
                    c = new nni(b);
                } else if (Ek.p((string)e, "unset")) {
                    c = new nRd(b);
                } else if (Ek.p((string)e, "restrict")) {
                    c = new nEM(b);
                } else if (Ek.p((string)e, "include")) {
                    c = new nnd(b);
                } else if (Ek.p((string)(e as string), "includec")) {
                    c = new nng(b);
                } else if (Ek.p((string)(e as string), "map")) {
                    c = new nER(b);
                } else if (Ek.p((string)e, "cache")) {
                    c = new uu(b);
                } else if (Ek.p((string)e, "select") || Ek.p((string)e, "switch")) {
                    c = new nEu(b);
                } else if (Ek.p((string)(e as string), "case")) {
                    c = new ZE(b);
                } else if (Ek.p((string)(e as string), "render")) {
                    c = new nEQ(b);
                } else if (Ek.p(e as string, "else")) {
                    c = new nkv(b);
                } else if (Ek.p((string)(e as string), "equal") || Ek.p((string)(e as string), "equals")) {
                    c = new nnk(b);
                } else if (Ek.p((string)e, "exist") || Ek.p((string)e, "exists") || Ek.p((string)e, "notnull")) {
                    c = new nnn(b);
                } else if (Ek.p((string)e, "notexist") || Ek.p((string)(e as string), "notexists") || Ek.p((string)e, "null")) {
                    c = new nnR(b);
                } else if (Ek.p((string)e, "notequal") || Ek.p((string)e, "notequals")) {
                    c = new nnE(b);
                } else if (Ek.p((string)e, "if")) {
                    c = new ZF(b);
                } else if (Ek.p((string)e, "throw")) {
                    c = new nRF(b);
                } else if (Ek.p((string)e, "finally")) {
                    c = new nkO(b);
                } else if (Ek.p((string)(e as string), "try")) {
                    c = new nRg(b);
                } else if (Ek.p((string)e, "print")) {
                    c = new nEj(b);
                } else if (Ek.p((string)(e as string), "catch")) {
                    c = new ZR(b);
                } else if (Ek.p((string)(e as string), "break")) {
                    c = new uO(b);
                } else if (Ek.p((string)e, "push")) {
                    // Scans b.B's attributes and stops at the first whose name, after
                    // Http2ConnectionState.T, matches "op". A match builds a Zn with E(true); no
                    // match builds an nEY.
                    bool hasOp = false;
                    object items = b.B.GetItemIterator();

                    while ((items as a).l()) {
                        vH attr = (vH) (items as a).A();
                        object attrName = attr.K();
                        if (Fwa.K<string, string>(Http2ConnectionState.T<string>(attrName as string, 655, 'ʨ'), "op", 'Â', 129)) {
                            hasOp = true;
                            break;
                        }
                    }
                    if (hasOp) {
                        var call = new Zn(b);
                        (call as Zn).E(true);

                        c = call as Zn;
                    } else {
                        c = new nEY(b);
                    }
                } else if (Ek.p((string)e, "match")) {
                    c = new nEF(b);
                } else if (Ek.p((string)e, "continue")) {
                    c = new ZH(b);
                } else if (Ek.p((string)(e as string), "default")) {
                    c = new ZM(b);
                } else if (Ek.p((string)e, "script")) {
                    c = new nEC(b);
                } else if (Ek.p((string)(e as string), "import")) {
                    c = new nnF(b);
                } else if (Ek.p((string)e, "validate") || Ek.p((string)(e as string), "assert")) {
                    c = new nRS(b);
                } else if (OrdinalKeyList.b<object, System.Collections.Hashtable>(nnp.J(), e as string, 971, 'Ϗ')) {
                    c = new up(b);
                } else {
                    throw new uQ("mirorel:parse", RvB.J<string, string, string>("Could not recognize the keyword '", (string)e, "'. Please verify the keyword name.", 'ʌ', 698), b);
                }
                // b.t is stored before the parent is told, so any later call of v on b returns
                // null.
                b.t = (uH)c;
                if (b.O() != null && (b.O().t is Zk)) {
                    ((Zk)(b.O().t)).IV(b);
                }
            } else {
                throw new uQ("mirorel:parse", "Could not recognize the keyword '" + b.a() + "'. Please verify the keyword name.", b);
            }
            return c as uH;
        }

        public nnC() {
        }

        /// <summary>
        /// Runs a state loop whose path depends on c, e and the arrays l and m. It returns either
        /// b.Key or null.
        /// </summary>
        internal static byte[] G<T0>(T0 b, short c, char e) where T0 : System.Security.Cryptography.KeyedHashAlgorithm {
            byte[] l = MelmeTro.AppOps.GetUsers.DH;
            var m = SaslPlainMechanism.S;

            {
                var j = 6;
                object h = null;
                int f = default, n;

                for (;;) {
                    switch (j) {
                        case 6: f = 0;
                        j = 2; continue;
                        case 2: switch ((c ^ e) - 80 ^ f) {
                        case 0: n = l[91] - 133; break;
                        default: n = 9; break;
                        }

                        j = n; continue;
                        case 9: h = null;
                        j = m[97] - 55950; continue;
                        case 11: h = b.Key;
                        j = 5; continue;
                        case 5: f++;
                        if ((e * e + e) % 2 == 0) {
                            j = 3; continue;
                        }

                        int o = l[143];
                        j = o;
                        continue;
                        case 3: return (byte[]) h;
                        case 0: case 1: case 4: case 7: j = 2; continue;
                        default: j = 6; continue;
                    }
                }
            }
        }
    }
}
