/*
 * Takes a script reference string, removes one of five known prefixes, chooses an nkQ
 * implementation to run the target, and runs it in a child nnH context built from the caller.
 * While it runs, each result comes back through lq. lq forwards the result to the parent callback
 * and can also collect it into S for h.Rl().y(). nEk runs in the caller's own context instead of a
 * child. nEn stands in for another nkQ that is looked up by name the first time it is needed. nEE
 * turns messages and exceptions into IFeedElement records for an nRH. lM and IF call YM first, so
 * a pending nEn is bound before h.Rl() is used.
 */
namespace kwo170n {
    using System;

    internal class nnZ : uX, iu {
        private nnH T;
        private IFeedElement f;
        private IFeedElement d;
        /// <summary>
        /// True while an item pushed onto T by lq has not been popped with bF. The next lq call
        /// pops it, and the finally block in lM pops the last one.
        /// </summary>
        private bool cvf;
        /// <summary>
        /// The reference c with a recognized prefix taken off. IM appends to it.
        /// </summary>
        private string k;

        protected internal nkQ h;
        protected internal p S;
        protected internal IFeedElement X;
        /// <summary>
        /// q.i gets two strings parsed from k. q.p is the parent callback and q.Q is the result
        /// element; lM sets both and lq uses them.
        /// </summary>
        private Rgp.T q;

        public nnZ(nnH b, string c, string e) {
            q = new Rgp.T();
            q.i = new string[2];
            q.p = null;
            this.T = null;
            f = null;
            this.d = null;
            q.Q = null;

            bool l;
            bool m;
            bool n;
            bool o;
            bool r;
            cvf = false;
            this.k = "";

            S = new p();
            X = new IFeedElement();

            l = false;
            m = false;
            n = false;
            o = false;
            r = false;

            // Only the first prefix that matches applies, and it sets exactly one of the five
            // flags. With no match, k is c unchanged and every flag stays false.
            if (Fwa.K<string, string>(c, "resource://", '\u0015', 86)) {
                this.k = Ek.n(c, aR.h<string>("resource://", '̑', 'ʹ'));
                l = true;
            } else if (Fwa.K<string, string>(c, "jar://", 'ǡ', 418)) {
                this.k = Ek.n(c, aR.h<string>("jar://", 'ɭ', 'Ȉ'));
                m = true;
            } else if (Fwa.K<string, string>(c, "compiled://", 'Ɇ', 517)) {
                this.k = Ek.n(c, aR.h<string>("compiled://", 'ˎ', 'ʫ'));
                n = true;
            } else if (Fwa.K<string, string>(c, "database://", 'ʃ', 704)) {
                this.k = Ek.n(c, aR.h<string>("database://", '4', 'Q'));
                o = true;
            } else if (Fwa.K<string, string>(c, "template://", 'æ', 165)) {
                this.k = Ek.n(c, aR.h<string>("template://", 'Ƽ', 'Ǚ'));
                r = true;
            } else {
                this.k = c;
            }

            // CO.V parses k into X and fills q.i. q.i[0] is the target name used below, and
            // q.i[1], if set, is copied into the child context in lM.
            CO.V(this.k, X, q.i);

            // A target that passes the ".xlsx" check is handled as in the template case even
            // without that prefix.
            if (!r && q.i[0] != null && FRC.F<string, string>(q.i[0], ".xlsx", 811, 785)) {
                r = true;
            }

            // The flags take precedence in this order: n, then o, then r. Only when l is not set
            // does the last branch choose anything.
            if (n) {
                h = new nEn(q.i[0], e);
            } else if (o) {
                h = new nkB((string) null);
                ((nkB) h).j(null, q.i[0], CO.FY(this.k), null, null);
            } else if (r) {
                h = new EwS(q.i[0], e);
                ((EwS) h).y();
            } else {
                if (!l) {
                    // The context lookup b.L comes first. A non-null string it returns becomes
                    // inline content for a new nkB.
                    object content = b.L(q.i[0]);

                    if ((string) content != null) {
                        h = new nkB((string) null);
                        ((nkB) h).j(e, q.i[0], content as string, null, null);
                    } else if (new L(q.i[0]).P()) {
                        h = CO.m(e) ? new nkB(q.i[0]) : new nkB(q.i[0], e);
                        ((nkB) h).a();
                    } else {
                        // Otherwise a second name is derived with CO.bW. If b.O().ex finds an
                        // entry for its joined parts, an nEn defers to that entry; if not, the
                        // same nkB fallback is used.
                        System.Collections.IEnumerable scriptPath = CO.bW(q.i[0]);

                        if (b.O().ex(RvB.J<string, string, string>(Cp.SD((string) scriptPath), ".", Cp.SA((string) scriptPath), 'Ŝ', 362), 5) != null) {
                            h = new nEn((string) scriptPath, e);
                        } else {
                            h = CO.m(e) ? new nkB(q.i[0]) : new nkB(q.i[0], e);
                            ((nkB) h).a();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the three-argument constructor with e set to null.
        /// </summary>
        public nnZ(nnH b, string c) : this(b, c, (string) null) {
        }

        /// <summary>
        /// Replaces X with a fresh element parsed from k with b appended. A null array is passed,
        /// so q.i keeps its values.
        /// </summary>
        public void IM(string b) {
            X = new IFeedElement();
            CO.V(TwoPartConcatProxy.B<string, string>(this.k, b, 'δ', 932), X, (string[]) null);
        }

        /// <summary>
        /// Takes the parent callback, elements and context from b, then builds a child context that
        /// shares cty and receives X and f as "_input". It then runs h in that child. When c is
        /// true, e and l come from b and are passed to P, and cub and bC are copied back
        /// afterwards.
        /// </summary>
        public virtual void lM(nnH b, bool c) {
            this.YM(b);
            object e = null, l = null;

            nnZ w = this;
            System.ICloneable name = null;
            object input = null;

            w.q.Q = b.bm() as IFeedElement;
            nnZ x = this;

            x.f = b.bA();

            x.q.p = (iu) b.Z();
            this.d = b.bb();
            this.T = b;

            // This push is undone by cnr.C() in the finally block, so the stack stays balanced
            // even if h.Ro throws.
            this.T.cty.cnr.y(h.Rl());

            if (c) {
                e = b.cub;
                l = b.bC();
            }

            object child = this.T.P((iu) this, e as Eg, (Eg) l);
            ((nnH) child).cty = this.T.cty;

            // Each name listed in cty.K that has a value in the parent's ctz is copied into the
            // child's ctz; names without a value are skipped.
            for (int i = 0; i < (child as nnH).cty.K.R(); i++) {
                name = (string) this.T.cty.K.c(i);

                if (this.T.ctz.K((object) name as string) != null) {
                    ((nnH) child).ctz.R((object) name as string, this.T.ctz.K((string) name));
                }
            }

            if (q.i[1] != null) {
                (child as nnH).cty.l = q.i[1];
            }

            input = ((nnH) child).yk("_input");

            ((IFeedElement) input).RU(X);
            ((IFeedElement) input).RU(f);
            (child as nnH).bU();
            ((nnH) child).o = b.o;
            // S is reset before each run, so it holds only the items collected by lq during this
            // run.
            S = new p();

            try {
                h.Ro((nnH) child);

                // Collected items are handed, together with b, to h.Rl().y().r only when at least
                // one was added.
                if (S != null && S.R() > 0) {
                    h.Rl().y().r(b, S);
                }
            } finally {
                // The item left pushed by the last lq call is popped here, and cvf is cleared so
                // the next run starts with nothing pushed.
                if (cvf) {
                    this.T.bF();
                    cvf = false;
                }

                this.T.cty.cnr.C();

                if (c) {
                    b.cub = ((nnH) child).cub;
                    b.ye((child as nnH).bC());
                }
            }
        }

        /// <summary>
        /// Called once per result c during h.Ro. It needs T, d, q.p and q.Q to have been set by lM.
        /// It loads c into q.Q, copies b.bb() into b.X() when they differ, replaces the pushed
        /// item, and hands q.Q to the parent callback before clearing it.
        /// </summary>
        public virtual void lq(nnH b, IFeedElement c) {
            q.Q.RW(null);
            q.Q.xY(c, false);

            object e = b.X(), l = b.bb();

            if ((object) (e as IFeedElement) != (object) (l as IFeedElement)) {
                (e as IFeedElement).RU(l as IFeedElement);
            }

            // The item pushed for an earlier result is popped first.
            if (cvf) {
                this.T.bF();
            }
            this.T.yR((IFeedElement) e);
            cvf = true;
            q.p.lq(this.T, q.Q);
            q.Q.RW(null);

            if (h.Rl() != null && h.Rl().y() != null) {
                uH wI = h.Rl().y();

                // Items are collected only when wI.K() is false and wI.x is set. On the first call
                // d goes in ahead of c, so three calls leave d, c1, c2, c3 in S: four items.
                if (!((uu) wI).K() && ((uu) wI).x) {
                    if ((S.R()) == 0) {
                        ListAddProxy.R<object, System.Collections.ArrayList>(S, IFeedElement.f(this.d, false), 388, 487);
                    }

                    ListAddProxy.R<object, System.Collections.ArrayList>(S, IFeedElement.f(c, false), 9, 106);
                }
            }
        }

        /// <summary>
        /// Binds a pending nEn through YM, then returns h.Rl().P() cast to nnS.
        /// </summary>
        public nnS IF(nnH b) {
            this.YM(b);
            object Ro = h.Rl().P();

            return (nnS) Ro;
        }

        /// <summary>
        /// Acts only when h is an nEn with no target yet. Calling T(b) stores the target that
        /// nEn.Rl and Ro dereference.
        /// </summary>
        private void YM(nnH b) {
            if (h is nEn) {
                nEn nln = (nEn) h;

                if (!(nln as nEn).y()) {
                    ((nEn) nln).T(b);
                }
            }
        }

        /// <summary>
        /// Runs a state loop whose next states are read from the arrays v, w and x. State 3 calls
        /// Marshal.Copy, which copies l bytes from address b into c starting at index e.
        /// </summary>
        internal static void j(nint b, byte[] c, int e, int l, int m, int n) {
            int o = default, r = default;
            byte[] v = Mj.Du;
            char[] w = npL.P;
            char[] x = nnu.DF;

            var u = 2;

            for (;;) {
                switch (u) {
                    case 0: return;
                    case 1: case 7: u = 8; continue;
                    case 6: switch ((n ^ m) - 92 ^ o) {
                    case 0: u = 3; break;
                    default: u = w[419] - 40237; break;
                    }

                    continue;
                    case 3: System.Runtime.InteropServices.Marshal.Copy(b, c, e, l);
                    o++;
                    r = 1536;
                    u = (512 < r / 3 - 295) ? 6 : x[154] - 18444;
                    continue;
                    case 8: o++;
                    r = 1536;
                    u = (512 < r / 3 - 295) ? 6 : x[154] - 18444;
                    continue;
                    case 5: u = (512 < r / 3 - 295) ? 6 : x[154] - 18444;
                    continue;
                    default: o = 0;
                    u = v[432]; continue;
                }
            }
        }

        /// <summary>
        /// Holds two SqlExpressionNode references and has no behaviour of its own.
        /// </summary>
        internal sealed class t {
            internal SqlExpressionNode S;
            internal SqlExpressionNode W;

            internal t() {
            }
        }
    }

    /// <summary>
    /// Runs h directly in the caller's context b instead of a child. It counts lq calls in Q and
    /// forwards each one to W.A.
    /// </summary>
    internal sealed class nEk : nnZ {
        private int Q;
        private RuB.aju W;

        /// <summary>
        /// W.A stays null until lM sets it, so lq forwards nothing before then.
        /// </summary>
        public nEk(nnH b, string c, string e) : base(b, c, e) {
            W = new RuB.aju();
            Q = 0;
            object l = null;

            W.A = l as iu;
        }

        public nEk(nnH b, string c) : base(b, c) {
            W = new RuB.aju();
            Q = 0;
            object e = null;

            W.A = (iu) e;
        }

        /// <summary>
        /// Binds a pending nEn the same way YM does.
        /// </summary>
        public override void lM(nnH b, bool c) {
            if (h is nEn && !((nEn) h).y()) {
                ((nEn) h).T(b);
            }

            b.cty.cnr.y(h.Rl());
            object i;
            i = b.yk("_input");

            ((IFeedElement) i).RU(X);
            S = new p();

            try {
                nEk n = this;

                n.W.A = (iu) b.Z();

                // b.bg() and cnr.C() in the finally block run even if h.Ro throws.
                b.yW(this);

                // If b.bA() has an "@info" entry, cty.E is set to "info" before h runs.
                if (b.bA() != null && b.bA().S("@info") != null) {
                    b.cty.E = "info";
                }

                h.Ro(b);

                if (S != null && S.R() > 0) {
                    h.Rl().y().r(b, S);
                }
            } finally {
                b.bg();
                b.cty.cnr.C();
            }
        }

        /// <summary>
        /// Unlike the base lq, this pushes nothing onto a context. It collects b.bb() first, then
        /// c, under the same conditions.
        /// </summary>
        public override void lq(nnH b, IFeedElement c) {
            Q++;

            if (W.A != null) {
                W.A.lq(b, c);
            }

            if (h.Rl() != null && h.Rl().y() != null) {
                uH wI = h.Rl().y();

                if (!((uu) wI).K() && ((uu) wI).x) {
                    if ((S.R()) == 0) {
                        ListAddProxy.R<object, System.Collections.ArrayList>(S, IFeedElement.f(b.bb(), false), 823, 852);
                    }

                    ListAddProxy.R<object, System.Collections.ArrayList>(S, IFeedElement.f(c, false), 121, 26);
                }
            }
        }

        /// <summary>
        /// Runs a state loop whose path depends on c, e and the arrays r, s, u and v. It returns
        /// either b.Request or null.
        /// </summary>
        internal static System.Web.HttpRequest x<T0>(T0 b, char c, char e) where T0 : System.Web.UI.Page {
            byte[] r = MelmeTro.AppOps.GetUsers.DH;
            byte[] s = ETd.gW.DI;
            char[] u = npL.P;
            var v = nYd.t;

            {
                var o = 11;
                object m = null;
                int l = default, n = default;

                for (;;) {
                    switch (o) {
                        case 11: l = 0;
                        o = 7; continue;
                        case 7: switch ((e ^ c) - 76 ^ l) {
                        case 0: o = s[16]; break;
                        default: o = 1; break;
                        }

                        continue;
                        case 1: case 6: m = null;
                        o = 0; continue;
                        case 8: o = 0; continue;
                        case 2: m = b.Request;
                        o = 0; continue;
                        case 0: l++;
                        n = e * e;
                        n = e + n;
                        o = u[22] - 16411; continue;
                        case 10: n = e + n;
                        o = u[22] - 16411; continue;
                        case 9: if (n % 2 != 0) {
                            o = v[558] - 229; continue;
                        }

                        o = 4; continue;
                        case 4: return (System.Web.HttpRequest) m;
                        case 5: o = 7; continue;
                        default: o = r[2] - 207; continue;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forwards Rl and Ro to another nkQ, f.p, which T looks up from the context under the name
    /// f.i.
    /// </summary>
    internal sealed class nEn : nkQ {
        private string v;
        private string P;
        private EjB.T f;

        /// <summary>
        /// f.i joins the two parts of b, as taken by Cp.SD and Cp.SA, around ".". f.p starts null,
        /// so y() is false until T has run.
        /// </summary>
        public nEn(string b, string c) {
            object e = null;

            f.p = e as nkQ;
            v = b;
            P = c;

            System.IComparable<string> h = RvB.J<string, string, string>(Cp.SD(b), ".", Cp.SA(b), 'ʰ', 646);
            f.i = (string) h;
        }

        public bool y() {
            bool b = f.p != null;

            return b;
        }

        /// <summary>
        /// Stores b.yU(f.i) in f.p, then calls a to set C and H on its Rl().
        /// </summary>
        public void T(nnH b) {
            nEn e = this;
            object c = e.f.p = (nkQ) b.yU(f.i);

            a(b, f.p, P, v);
        }

        /// <summary>
        /// Rl and Ro both dereference f.p, so T must have run first.
        /// </summary>
        public nEC Rl() {
            object b = f.p.Rl();

            return (nEC) b;
        }

        public void Ro(nnH b) {
            f.p.Ro(b);
        }

        /// <summary>
        /// Builds h from CO.E and CO.bd. e becomes Ek.M(h, 0, j) when j is positive, and empty
        /// otherwise. If either step throws, the exception is held in l and e and h are passed on
        /// with whatever values they had.
        /// </summary>
        public static void a(nnH b, nkQ c, string e, string h) {
            {
                int j;
                object l;

                try {
                    h = CO.bd(CO.E(b, e, h));
                    j = CharIndexOfProxy.o<string>(h, '/', 694, 643);

                    if (j > 0) {
                        e = Ek.M(h, 0, j);
                    } else {
                        e = "";
                    }
                } catch (System.Exception n) {
                    l = n;
                }

                c.Rl().C(e);
                c.Rl().H(h);
            }
        }
    }

    /// <summary>
    /// Builds log records from messages and exceptions and passes them to G.
    /// </summary>
    internal sealed class nEE {
        public static string A = MelmeTro.MIRORELEngine.BUILD_NAME;
        private nRH G = null;

        internal nEE(nRH b) {
            G = b;
        }

        /// <summary>
        /// Same as L with an empty script name.
        /// </summary>
        public void g(string b, System.Exception c) {
            this.L("", b, c);
        }

        /// <summary>
        /// Builds an error text from c and e and logs it under type "error". ZO exceptions produce
        /// nothing. uQ is tested before ua because a uQ is also assigned to a ua; the ua branch
        /// would drop the H() detail.
        /// </summary>
        public void L(string b, string c, System.Exception e) {
            object h = "";

            // A non-null c starts the text, followed by " \n".
            if (c != null) {
                h = RvB.J<string, string, string>((string) h, c, " \n", '®', 152);
            }

            if ((e is ZO)) {
                return;
            }

            if ((e is uQ)) {
                ua j = (uQ) e;

                System.Array q = new string[6];

                ((string[]) q)[0] = h as string;
                ((string[]) q)[1] = ((uQ) j).O();
                ((string[]) q)[2] = ": ";
                ((string[]) q)[3] = ((uQ) j).K();
                ((string[]) q)[4] = " \n";
                ((string[]) q)[5] = (j as uQ).H();

                h = EkR.f((string[]) q, 'Ƭ', 394);
            } else if ((e is ua)) {
                System.Exception l = (ua) e;

                h = FL.t<string, string, string, string>((string) h, (l as ua).O(), ": ", (l as ua).K(), 351, 'ċ');
            } else {
                h = TwoPartConcatProxy.B<string, string>((string) h, vk.L(e), 'Ȕ', 516);
            }

            f(b, "error", (string) h);
        }

        public void m(string b, string c) {
            f("", b, c);
        }

        /// <summary>
        /// Does nothing unless e is non-null and aR.h(e, ...) is positive. The script name is
        /// normalized with CO.bW and jO.G. A name that Fwa.K matches against "/" gets "~" in front.
        /// One that still does not match "~" gets "~/".
        /// </summary>
        public void f(string b, string c, string e) {
            if (e != null && aR.h<string>(e, '[', '>') > 0) {
                b = CO.bW(b);
                b = jO.G<string, string, string>(b, "\\", "/", 267, 'Ĕ');

                if (Fwa.K<string, string>(b, "/", 'g', 36)) {
                    b = TwoPartConcatProxy.B<string, string>("~", b, 'ŉ', 345);
                }

                if (!Fwa.K<string, string>(b, "~", 'ȗ', 596)) {
                    b = TwoPartConcatProxy.B<string, string>("~/", b, 'Ϲ', 1001);
                }

                object h;

                h = new IFeedElement();

                (h as IFeedElement).xq("script", b);
                ((IFeedElement) h).xq("type", c);
                (h as IFeedElement).xq("message", e);
                (h as IFeedElement).xq("timestamp", v());

                // With no nRH attached, the record is built and then dropped.
                if (G != null) {
                    G.f(nnp.o, h as IFeedElement, null);
                }
            }
        }

        /// <summary>
        /// The current time from EHa.lv in a year-to-milliseconds pattern.
        /// </summary>
        public static string v() {
            System.Collections.IEnumerable b = new EHa().lv("yyyy-MM-dd'T'HH:mm:ss.fff");

            return (string) b;
        }
    }
}
