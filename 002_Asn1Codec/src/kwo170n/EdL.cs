/*
 * Rewrites ERj nodes during a visit by applying rules that callers register. b and v append Yn and
 * Yt rules to the shared list e, in call order. For each ERj, Visit derives an int kind and
 * collects every rule whose q accepts that kind, the node's f() and the y(), v(), f() of the
 * StatementTable from dbg.Ws. It then chains the matching rules' pl calls before base.Visit
 * continues.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;

namespace kwo170n {
    internal sealed class EdL : nvg
    {
        /// <summary>
        /// Fires only for kind 1; each of its four string filters acts as a wildcard when null.
        /// </summary>
        internal sealed class Yt : EdH
        {
            private string secondFilter;

            private Lv.TextPair filters = new Lv.TextPair();

            public Yt(string c, string j, string m, string o) : base()
            {
                this.filters.j = c;
                this.secondFilter = j;
                this.filters.t = (m as string);
                this.h = o;
            }

            /// <summary>
            /// Only an EFg that is not an Egi and whose nb() is false is rebuilt, with c.f() passed
            /// as both second and third argument; anything else comes back unchanged.
            /// </summary>
            protected internal override ERj pl(ERj c)
            {
                bool flag = !(c is EFg) || c is Egi || c.nb();
                if (!flag)
                {
                    c = new EFg(c.no(), c.f(), c.f(), c.nq());
                }
                return c;
            }

            protected internal override bool q(int c, string j, string m, string o, string r)
            {
                return c == 1 && (this.filters.j == null || StringTools.Fb(j, this.filters.j)) && (this.secondFilter == null || StringTools.Fb(m, this.secondFilter)) && (this.filters.t == null || StringTools.Fb(o, this.filters.t)) && (this.h == null || StringTools.Fb(r, this.h));
            }
        }

        internal sealed class Yn : EdH
        {
            private Lv.TextPair filters = new Lv.TextPair();

            /// <summary>
            /// Argument order matters: c, j and m filter the table's y(), v() and f(), o filters
            /// the node's f(), and r becomes the replacement D used by pl.
            /// </summary>
            public Yn(string c, string j, string m, string o, string r) : base()
            {
                this.t = c;
                this.f = j;
                this.filters.j = m;
                this.filters.t = o;
                this.D = r;
            }

            /// <summary>
            /// Ignores the kind c; a null t, f or filters.j acts as a wildcard, but filters.t is
            /// always compared with r.
            /// </summary>
            protected internal override bool q(int c, string j, string m, string o, string r)
            {
                return (this.t == null || StringTools.Fb(j, this.t)) && (this.f == null || StringTools.Fb(m, this.f)) && (this.filters.j == null || StringTools.Fb(o, this.filters.j)) && StringTools.Fb(r, this.filters.t);
            }

            protected internal override ERj pl(ERj c)
            {
                bool flag = !(c is EFg) || c is Egi;
                ERj result;
                if (flag)
                {
                    result = c;
                }
                else
                {
                    // When nb() is false the node's P() is carried into the rebuilt EFg; otherwise
                    // the three-argument constructor is used. Either way D replaces the second
                    // argument.
                    bool flag2 = !c.nb();
                    if (flag2)
                    {
                        c = new EFg(c.no(), this.D, c.P(), c.nq());
                    }
                    else
                    {
                        c = new EFg(c.no(), this.D, c.nq());
                    }
                    result = (c as ERj);
                }
                return result;
            }
        }

        public EdL()
        {
            this.e = new ng<EdH>();
        }

        public void b(string c, string f, string h, string j, string m)
        {
            EdL.Yn item = new EdL.Yn(c, f, h, j, m);
            this.e.Add(item);
        }

        public void v(string c, string f, string h, string j)
        {
            EdL.Yt item = new EdL.Yt(c, f, h, j);
            this.e.Add(item);
        }

        /// <summary>
        /// The kind and the rule set are fixed before any rewrite; each pl then receives the node
        /// returned by the previous rule, so an earlier rewrite changes what later rules work on.
        /// </summary>
        protected override ERj Visit(ERj c)
        {
            int kind = this.GetOperationKind(c);
            EdH[] array = this.FindMatchingRules(kind, c);
            EdH[] array2 = array;
            int i = 0;
            while (i < array2.Length)
            {
                EdH rule = array2[i];
                c = rule.pl(c);
                i++;
            }
            return base.Visit(c);
        }

        private EdH[] FindMatchingRules(int c, ERj f)
        {
            ng<EdH> list = new ng<EdH>();
            int count = this.e.h();
            // A node whose no() is null looks up dbg.Ws(null); when no table comes back, q gets
            // null for all three table strings.
            StatementTable oldUser = dbg.Ws((f.no() == null) ? null : f.no().f());
            int j = 0;
            while (j < count)
            {
                EdH item = this.e.Get(j);
                bool flag = (oldUser == null && (item as EdH).q(c, null, null, null, f.f())) || (oldUser != null && (item as EdH).q(c, oldUser.y(), oldUser.v(), oldUser.f(), f.f()));
                if (flag)
                {
                    list.Add(item as EdH);
                }
                j++;
            }
            return (EdH[])(list.p(typeof(EdH)));
        }

        /// <summary>
        /// Membership in dbg.nt() wins and gives 1; otherwise dbf cV.h, cV.f, cV.W or cV.i gives 3,
        /// 6, 5 or 4, and any other dbf gives 0, so Yt rules match only nodes in dbg.nt().
        /// </summary>
        private int GetOperationKind(ERj c)
        {
            int result = 0;
            bool flag = dbg.nt().IndexOf(c) > -1;
            if (flag)
            {
                result = 1;
            }
            else
            {
                bool flag2 = this.dbf == nvg.cV.h;
                if (flag2)
                {
                    result = 3;
                }
                else
                {
                    bool flag3 = this.dbf == nvg.cV.f;
                    if (flag3)
                    {
                        result = 6;
                    }
                    else
                    {
                        bool flag4 = this.dbf == nvg.cV.W;
                        if (flag4)
                        {
                            result = 5;
                        }
                        else
                        {
                            bool flag5 = this.dbf == nvg.cV.i;
                            if (flag5)
                            {
                                result = 4;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Calls Abort only when f XOR h equals 101; any other pair does nothing.
        /// </summary>
        internal static void E<T0>(T0 c, char f, int h) where T0 : System.Net.WebRequest
        {
            bool flag = (f ^ h) - 101 == 0;
            if (flag)
            {
                c.Abort();
            }
        }

        /// <summary>
        /// Formats c with f as the format string only when j XOR h equals 82, otherwise returns
        /// null; a T0 other than string fails the cast.
        /// </summary>
        internal static string Y<T0>(ref decimal c, T0 f, int h, int j) where T0 : class
        {
            string result = null;
            bool flag = (j ^ h) - 82 == 0;
            if (flag)
            {
                result = c.ToString((string)(object)f);
            }
            return result;
        }
    }
}
