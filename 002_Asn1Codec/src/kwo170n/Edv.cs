/*
 * Rewrites StatementTable nodes and rebuilds EgE nodes during a visit. The setters store options
 * before visiting: L sets the limit drz, E the flag mask u, and O and v the fallback strings.
 * Visit(StatementTable) acts only when dbf is cV.L and builds a new table only if some value
 * changed. Visit(ERj) swaps the EgR of an EgE when the EFX overload of O accepts the account.
 */
using System.Runtime.CompilerServices;
using System.Net.Mail;
using System.Net.Sockets;

namespace kwo170n {
    internal sealed class Edv : nvg
    {
        public const int j = 1;
        public const int t = 2;
        public const int M = 4;
        public const int x = 7;

        private OptionSet.t state = new OptionSet.t();

        /// <summary>
        /// The default mask 7 includes bits 4 and 2, so y() and v() are kept, and a drz of -1
        /// switches the drz check off.
        /// </summary>
        public Edv()
        {
            this.state.drz = -1;
            this.u = Edv.x;
            this.state.v = null;
            this.state.P = null;
        }

        public void L(int b)
        {
            this.state.drz = b;
        }

        public void E(int b)
        {
            this.u = b;
        }

        public void O(string b)
        {
            this.state.v = b;
        }

        public void v(string b)
        {
            this.state.P = b;
        }

        protected override StatementTable Visit(StatementTable b)
        {
            bool flag = this.dbf == nvg.cV.L;
            if (flag)
            {
                string text = null;
                string username = b.y();
                // With bit 4 clear, y() becomes null; with it set, y() is kept or falls back to
                // state.v. Bit 2 does the same for v() with state.P, so a mask of 1 alone nulls
                // both.
                bool flag2 = (this.u & 4) > 0;
                if (flag2)
                {
                    text = (username as string);
                    bool flag3 = text == null;
                    if (flag3)
                    {
                        text = this.state.v;
                    }
                }
                string text2 = null;
                string domain = b.v();
                bool flag4 = (this.u & 2) > 0;
                if (flag4)
                {
                    text2 = (domain as string);
                    bool flag5 = text2 == null;
                    if (flag5)
                    {
                        text2 = this.state.P;
                    }
                }
                string text3 = b.f();
                object asserts = text3;
                // With drz 3 and an f() whose aR.h value is 5, f() becomes Ek.M(f(), 0, 3); a drz
                // of 0 or less skips this step.
                bool flag6 = this.state.drz > 0;
                if (flag6)
                {
                    bool flag7 = asserts is string && aR.h<string>(asserts as string, 'ɵ', 'Ȑ') > this.state.drz;
                    if (flag7)
                    {
                        asserts = Ek.M(asserts as string, 0, this.state.drz);
                    }
                }
                bool flag8 = false;
                // If all three values are unchanged, the original node is kept; otherwise the
                // rebuilt table takes N() as its fourth value when yG() holds, or else the
                // original f().
                bool flag9 = StringTools.Fb(username, text) && StringTools.Fb(domain, text2) && StringTools.Fb(text3, asserts as string);
                if (flag9)
                {
                    flag8 = true;
                }
                bool flag10 = !flag8;
                if (flag10)
                {
                    b = new StatementTable(text, text2, (string)asserts, b.yG() ? b.N() : text3, b.S(), b.J(), b.u(), b.Q());
                }
            }
            return (base.Visit(b)) as StatementTable;
        }

        protected override ERj Visit(ERj b)
        {
            bool flag = b is EgE;
            if (flag)
            {
                EFC account = ((EFC)((EgR)(b).nj()).v().nY()) as EFC;
                bool flag2 = this.O(new EFX(account));
                if (flag2)
                {
                    b = new EgE(b.P(), new EgR(account));
                }
            }
            return (base.Visit(b)) as ERj;
        }
    }
}
