/*
 * Base for EdL's rules: q decides whether a rule applies to an int kind plus four strings, and pl
 * then rewrites the node; the constants 0 to 6 span the kind values EdL computes.
 */
using System;
using System.Net.Mail;
using System.Net.Sockets;

namespace kwo170n {
    internal abstract class EdH
    {
        protected internal abstract ERj pl(ERj p0);

        protected internal abstract bool q(int p0, string p1, string p2, string p3, string p4);

        protected internal const int R = 0;

        protected internal const int v = 1;

        protected internal const int n = 2;

        protected internal const int p = 3;

        protected internal const int Y = 4;

        protected internal const int d = 5;

        protected internal const int O = 6;

        internal string h;

        internal string t;

        internal string f;

        internal string D;

        protected EdH() : base()
        {
        }

        /// <summary>
        /// Yields the runtime version only when c XOR b equals 56; for any other pair result stays
        /// null.
        /// </summary>
        internal static Version x(short b, int c)
        {
            ICloneable result = null;
            bool flag = (c ^ b) - 56 == 0;
            if (flag)
            {
                result = Environment.Version;
            }
            return result as Version;
        }
    }
}
