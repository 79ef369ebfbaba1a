/*
 * Holds a cryptographic provider handle. The constructor maps a provider name to a provider type,
 * releases any handle already held, and acquires a new one through the EMj.frf delegate. If the
 * first attempt fails with the code equal to NteBadKeyset, it retries once with flag 8 added. P
 * exposes the raw handle and S releases it through EMj.G. The nested types y, A and d are field
 * holders that this class does not read.
 */
namespace kwo170n
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed class EMT
    {
        private const uint NteBadKeyset = 2148073494u;
        internal sealed class y
        {
            internal byte[] h;
            internal jw O;
            internal int d;
            internal pF U;
            internal bool C;
            internal pF M;
            internal string t;
            internal byte[] j;
            internal bool L;
            internal bool B;
            internal p P;
            internal long S;
            internal long I;
            internal pw G;
        }
        
        internal sealed class A
        {
            internal bool fqs;
            internal bool l;
            internal bool x;
            internal bool e;
            internal bool c;
            internal string I;
            internal bool R;
            internal string Y;
            internal string k;
            internal int t;
            internal string U;
            internal FdB W;
        }
        [StructLayout(LayoutKind.Auto)]
        internal struct d
        {
            internal int h;
            internal byte[] a;
        }
        private const int ProvRsaFull = 1;
        private const int ProvRsaSig = 2;
        private const int ProvDss = 3;
        private const int ProvFortezza = 4;
        private const int ProvMsExchange = 5;
        private const int ProvSsl = 6;
        private const int ProvRsaSchannel = 12;
        private const int ProvDssDh = 13;
        private const int ProvEcEcdsaSig = 14;
        private const int ProvEcEcnraSig = 15;
        private const int ProvEcEcdsaFull = 16;
        private const int ProvEcEcnraFull = 17;
        private const int ProvDhSchannel = 18;
        
        /// <summary>
        /// context.t is the provider handle that the constructor fills, P returns and S releases.
        /// </summary>
        private FpS.W context = new FpS.W();
        private const int ProvSpyrusLynks = 20;
        private const int ProvRng = 21;
        private const int ProvIntelSec = 22;
        private const int ProvReplaceOwf = 23;
        private const int ProvRsaAes = 24;
        public void S()
        {
            if (FBB.K(context.t, IntPtr.Zero, 882, '\u0323'))
            {
                // The release call uses flags 0. The field is then set to IntPtr.Zero so that P no
                // longer returns the released handle.
                EMj.G.Invoke(context.t, 0u);
                context.t = IntPtr.Zero;
            }
        }
        public IntPtr P()
        {
            return context.t;
        }
        public EMT(string csp) : this(csp, 0u)
        {
        }
        
        public EMT(string csp, uint flags)
        {
            // m may rewrite csp, so the name used below is the one left after m has run.
            uint providerType = EMT.m(ref csp);
            string container = null;
            S();
            // A null csp, or one for which aR.h returns 0, leaves the object without a provider
            // handle.
            if (csp == null || aR.h<string>(csp, 'ī', 'Ŏ') == 0)
            {
                return;
            }
            if (!EMj.frf.Invoke(ref context.t, container, csp, providerType, flags))
            {
                // -2146893802 is NteBadKeyset read as a signed int (2^32 - 2146893802 =
                // 2148073494). Any other error code, or a failed retry, throws EMp.
                if (EMa.O() != -2146893802 || !EMj.frf.Invoke(ref context.t, container, csp, providerType, 8u | flags))
                {
                    throw new EMp("Could not acquire CSP.");
                }
            }
        }
        public static uint m(ref string csp)
        {
            if (csp == null || aR.h<string>(csp, 'ȃ', 'ɦ') == 0)
            {
                return ProvRsaFull;
            }
            // The suffix is parsed only when the separator position is above 0. For a value of 0
            // or below, csp goes straight to the name checks.
            int separator = StringIndexOfProxy.V<string>(csp, ':', 'ì', 161);
            if (separator > 0)
            {
                try
                {
                    // csp is reassigned only after the parse succeeds. If gT.X throws, the catch
                    // swallows it, csp keeps its full text, and matching continues with the name
                    // checks below.
                    uint providerType = gT.X<string>(RjB.m<string>(csp, separator + 1, 698, 649), '\u0002', 127);
                    csp = Rpj.t<string>(csp, 0, separator, 389, 'Ɲ');
                    return providerType;
                }
                catch (Exception)
                {
                }
            }
            if (YL.T<string, string>(csp, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", true, 538, 619) == 0)
            {
                return ProvDssDh;
            }
            if (YL.T<string, string>(csp, "Microsoft Base DSS Cryptographic Provider", true, 172, 221) == 0)
            {
                return ProvDss;
            }
            if (YL.T<string, string>(csp, "Microsoft DH SChannel Cryptographic Provider", true, 886, 775) == 0)
            {
                return ProvDhSchannel;
            }
            if (YL.T<string, string>(csp, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", true, 665, 744) == 0)
            {
                return ProvDssDh;
            }
            if (YL.T<string, string>(csp, "Microsoft Enhanced RSA and AES Cryptographic Provider", true, 957, 972) == 0)
            {
                return ProvRsaAes;
            }
            // This comparison ignores case. Any name not matched by the checks gets ProvRsaFull.
            if (string.Compare(csp, "Microsoft RSA SChannel Cryptographic Provider", true) == 0)
            {
                return ProvRsaSchannel;
            }
            return ProvRsaFull;
        }
    }
}
