/*
 * Keeps a table of eighteen static delegate fields, each with its own signature, and binds them
 * once in the static constructor to EXH methods. The constructor gets a PlatformID from RMp.R.
 * WinCE gets one set of EXH targets and every other platform gets another. Callers then invoke the
 * fields directly with no setup step, but a field that the chosen branch leaves unassigned stays
 * null.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace kwo170n
{
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class EMZ
    {
        /// <summary>
        /// These fields are filled by the static constructor, which the runtime runs before the
        /// first access to any member of EMZ.
        /// </summary>
        public static EMZ.Le b;
        public static EMZ.Lg T;
        public static EMZ.LJ R;
        public static EMZ.La w;
        public static EMZ.Lx e;
        public static EMZ.Lt frn;
        public static EMZ.Ln fro;
        public static EMZ.Lq j;
        public static EMZ.Li f;
        public static EMZ.LD A;
        public static EMZ.Lu frp;
        public static EMZ.LP Y;
        public static EMZ.Lr o;
        public static EMZ.LW frq;
        public static EMZ.LL frr;
        public static EMZ.Ls Q;
        public static EMZ.LF K;
        public static EMZ.LM frs;

        /// <summary>
        /// Le takes its sixth argument by ref, so the bound target can write a handle back to the
        /// caller.
        /// </summary>
        public delegate int Le(nint p0, string p1, nint p2, int p3, object p4, ref nint p5);

        public delegate int Lg(nint p0);

        public delegate int LJ(int p0, char[] p1, [In] int p2);

        public delegate int La(nint p0, ref int p1, out int p2);

        public delegate int Lx(nint p0, ref int p1, out int p2);

        public delegate int Lt(nint p0, nint p1);

        public delegate int Ln(nint p0, nint p1, int p2);

        public delegate int Lq(string p0, string p1, nint p2);

        public delegate int Li(string p0, int p1, nint p2, ref int p3, out int p4);

        public delegate int LD(string p0, nint p1, ref bool p2);

        public delegate int Lu(string p0, nint p1, bool p2);

        public delegate int LP(nint p0, ref Eiw p1);

        public delegate int Lr(string p0, string p1, nint p2, ref int p3, out int p4);

        public delegate int LW(string p0, string p1, nint p2, ref int p3, int p4, int p5);

        public delegate int LL(string p0, string p1, nint p2, int p3, nint p4, int p5);

        public delegate int Ls(string p0, string p1);

        public delegate int LF(string p0, string p1);

        public delegate int LM(string p0, string p1, string p2, ref ECi p3);

        /// <summary>
        /// This runs once, before EMZ is first used. If it throws, every later access to EMZ fails
        /// with TypeInitializationException.
        /// </summary>
        static EMZ()
        {
            // Every field starts out as null here, and the branch below then overwrites only the
            // ones it binds.
            b = null;
            T = null;
            R = null;
            w = null;
            e = null;
            frn = null;
            fro = null;
            j = null;
            f = null;
            A = null;
            frp = null;
            Y = null;
            o = null;
            frq = null;
            frr = null;
            Q = null;
            K = null;
            frs = null;
            // Only an exact match with PlatformID.WinCE takes the first branch. Every other value
            // falls to the else branch.
            System.PlatformID platform = RMp.R<System.OperatingSystem>(REB.T(9, '6'), 699, 663);
            if (platform == global::System.PlatformID.WinCE)
            {
                // Each EXH name is an overload group, and the compiler picks the method whose
                // parameters match the delegate type. That is why EXH.C can back both Lt and LD
                // here, and EXH.y can back both Lx and LF.
                b = new Le(EXH.N);
                T = new Lg(EXH.P);
                R = new LJ(EXH.r);
                w = new La(EXH.i);
                e = new Lx(EXH.y);
                frn = new Lt(EXH.C);
                fro = new Ln(EXH.u);
                j = new Lq(EXH.E);
                f = new Li(EXH.g);
                A = new LD(EXH.C);
                frp = new Lu(EXH.L);
                Y = new LP(EXH.H);
                o = new Lr(EXH.S);
                frq = new LW(EXH.X);
                frr = new LL(EXH.f);
                Q = new Ls(EXH.i);
                // frs is not bound on this branch, so under WinCE it stays null and must not be
                // invoked.
                K = new LF(EXH.y);
            }
            else
            {
                // This branch binds all eighteen fields, frs included. Here EXH.y backs both Le
                // and Lr, and EXH.a backs La, Lt and LW.
                b = new Le(EXH.y);
                T = new Lg(EXH.S);
                R = new LJ(EXH.m);
                w = new La(EXH.a);
                e = new Lx(EXH.X);
                frn = new Lt(EXH.a);
                fro = new Ln(EXH.N);
                j = new Lq(EXH.K);
                f = new Li(EXH.f);
                A = new LD(EXH.D);
                frp = new Lu(EXH.H);
                Y = new LP(EXH.r);
                o = new Lr(EXH.y);
                frq = new LW(EXH.a);
                frr = new LL(EXH.t);
                Q = new Ls(EXH.O);
                K = new LF(EXH.J);
                frs = new LM(EXH.u);
            }
        }
    }
}
