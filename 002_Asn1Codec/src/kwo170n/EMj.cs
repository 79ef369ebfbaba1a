/*
 * Holds integer constants, delegate types and delegate fields, plus static forwarders to
 * StringIndexOfProxy. The static constructor runs once before first use and binds every delegate
 * field to a StringIndexOfProxy method chosen by platform. One switch sets frc, frd, fre and T; a
 * separate WinCE check sets the provider and key delegates. EMT acquires providers through frf and
 * releases them through G, so it depends on those bindings. The remaining members pass arguments
 * straight through, converting some pointers with XT.b and wrapping some pointer results with
 * EEu.A.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
namespace kwo170n
{
    using System;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EMj
    {
        /// <summary>
        /// f through v are single-bit values from 1 to 131072, so they can be combined with | and
        /// tested with &amp;.
        /// </summary>
        public const int f = 1;

        public const int l = 2;

        public const int K = 4;

        public const int E = 8;

        public const int t = 16;

        public const int R = 32;

        public const int I = 256;

        public const int b = 512;

        public const int h = 1024;

        public const int p = 2048;

        public const int x = 32768;

        public const int w = 65536;

        public const int v = 131072;

        public const int fqt = 1;

        public const int fqu = 2;

        public const int g = 16;

        public const int c = 0;

        public const int d = 2;

        public const int m = 7;

        public const int J = 8;

        public const int fqv = 0;

        public const int Y = 131079;

        public const int s = 458759;

        public const int n = 524295;

        public const int o = 7;

        public const int Z = 2;

        public const int lf = 6;

        public const int ll = 11;

        public const int lK = 1;

        public const int lE = 2;

        public const int lt = 3;

        public const int lR = 4;

        public const int lI = 5;

        public const int lb = 6;

        public const int lh = 7;

        public const int lp = 1;

        public const int lx = 2;

        public const int lw = 3;

        public const int lv = 4;

        public const int lu = 0;

        public const int lQ = 1;

        public const int lg = 2;

        public const int lc = 1;

        public const int ld = 2;

        public const int lm = 4;

        public const int lJ = 0;

        public const int la = 1;

        public const int lY = 2;

        public const int ls = 3;

        public const int ln = 4;

        public const int lo = 5;

        public const int lZ = 6;

        public const int Kf = 7;

        public const int Kl = 8;

        public const int KK = 1;

        public const int KE = 2;

        public const int Kt = 4;

        public const int KR = 8;

        public const int KI = 16;

        public const int Kb = 64;

        public const int Kh = 16;

        public const int Kp = 64;

        public const int Kx = 128;

        public const int Kw = 256;

        public const int Kv = 512;

        public const int Ku = 1024;

        public const int KQ = 2048;

        public const int Kg = 4096;

        public const int Kc = 8192;

        public const uint fqw = 4026531840u;

        public const uint fqx = 8u;

        public const uint fqy = 16u;

        public const uint W = 32u;

        public const uint fqz = 64u;

        public const int Kd = 4;

        public const int Km = 8;

        public const int KJ = 16;

        public const int Ka = 256;

        public const int KY = 16384;

        public const int Ks = 32768;

        public const int Kn = 0;

        public const int Ko = 1;

        public const int KZ = 2;

        public const uint fra = 1u;

        public const uint frb = 2u;

        public const int Ef = 1;

        public const int El = 65536;

        public const int EK = 65537;

        public const int EE = 32769;

        public const int Et = 32770;

        public const int ER = 32771;

        public const int EI = 32772;

        public const int Eb = 32772;

        public const int Eh = 32773;

        public delegate int WW(Eii handle);

        /// <summary>
        /// WL and Ws take a raw buffer pointer and a size. The caller must supply memory of at
        /// least size bytes that stays valid until the call returns.
        /// </summary>
        public unsafe delegate int WL(Eii handle, void* buffer, uint size, int* result);

        public unsafe delegate int Ws(Eii handle, uint option, void* buffer, uint size);

        public delegate int WF(Eii handle, ref EiO info);

        /// <summary>
        /// provider is by ref so the bound method can return the acquired handle. EMT calls this
        /// through frf with a null container name.
        /// </summary>
        public delegate bool WM(ref nint provider, string container, string providerName, uint providerType, uint flags);

        /// <summary>
        /// EMT.S calls the G field of this type with flags 0 to release the provider handle it
        /// holds.
        /// </summary>
        public delegate bool WZ(nint provider, uint flags);

        /// <summary>
        /// key is by ref, so a bound method can return a new key handle through it.
        /// </summary>
        public delegate bool LK(nint provider, int algorithm, uint flags, ref nint key);

        public delegate bool LH(nint key);

        /// <summary>
        /// Lc and LY share the same signature. length is by ref, so the size can be reported back
        /// through it.
        /// </summary>
        public delegate bool Lc(nint handle, uint parameter, byte[] data, ref int length, uint flags);

        public delegate bool LY(nint handle, uint parameter, byte[] data, ref int length, uint flags);

        public delegate bool LO(nint provider, int keySpec, ref nint key);

        /// <summary>
        /// Takes a key, an exchange key, a blob type and flags. The data array is passed as is, and
        /// length is by ref.
        /// </summary>
        public delegate bool Lb(nint key, nint exchangeKey, int blobType, int flags, byte[] data, ref int length);

        public delegate bool LV(nint provider, byte[] data, int length, nint publicKey, uint flags, ref nint key);

        /// <summary>
        /// Wr is the callback type accepted by O below.
        /// </summary>
        public delegate bool Wr(nint handle, uint option, nint first, nint second, nint third);

        /// <summary>
        /// These delegate fields are public and not readonly, so any code can replace a binding
        /// after the static constructor has set it.
        /// </summary>
        public static EMj.WW frc = null;

        public static EMj.WL frd = null;

        public static EMj.Ws fre = null;

        public static EMj.WF T = null;

        public static EMj.WM frf = null;

        public static EMj.WZ G = null;

        public static EMj.LK frg = null;

        public static EMj.LH frh = null;

        public static EMj.Lc fri = null;

        public static EMj.LY frj = null;

        public static EMj.LO frk = null;

        public static EMj.Lb frl = null;

        public static EMj.LV frm = null;

        static unsafe EMj()
        {
            // WinCE and Win32Windows get their own bindings for frc, frd, fre and T. Every other
            // platform ID, Win32NT included, falls to the default bindings.
            switch (RMp.R<OperatingSystem>(REB.T(173, '\u0092'), 921, 949))
            {
                case PlatformID.WinCE:
                    EMj.frc = new EMj.WW(StringIndexOfProxy.D);
                    EMj.frd = new EMj.WL(StringIndexOfProxy.u);
                    EMj.fre = new EMj.Ws(StringIndexOfProxy.r);
                    EMj.T = new EMj.WF(StringIndexOfProxy.u);
                    break;
                case PlatformID.Win32Windows:
                    EMj.frc = new EMj.WW(StringIndexOfProxy.v);
                    EMj.frd = new EMj.WL(StringIndexOfProxy.L);
                    EMj.fre = new EMj.Ws(StringIndexOfProxy.Q);
                    EMj.T = new EMj.WF(StringIndexOfProxy.L);
                    break;
                case PlatformID.Win32NT:
                default:
                    EMj.frc = new EMj.WW(StringIndexOfProxy.S);
                    EMj.frd = new EMj.WL(StringIndexOfProxy.P);
                    EMj.fre = new EMj.Ws(StringIndexOfProxy.i);
                    EMj.T = new EMj.WF(StringIndexOfProxy.P);
                    break;
            }
            // A second platform lookup decides the provider and key delegates. WinCE gets the
            // first set, and every other ID gets the second.
            PlatformID platformID2 = RMp.R<OperatingSystem>(REB.T(800, '\u031F'), 736, 716);
            if (platformID2 == PlatformID.WinCE)
            {
                EMj.frf = new EMj.WM(StringIndexOfProxy.D);
                EMj.G = new EMj.WZ(StringIndexOfProxy.r);
                EMj.frg = new EMj.LK(StringIndexOfProxy.f);
                EMj.frh = new EMj.LH(StringIndexOfProxy.X);
                EMj.fri = new EMj.Lc(StringIndexOfProxy.y);
                EMj.frj = new EMj.LY(StringIndexOfProxy.C);
                EMj.frk = new EMj.LO(StringIndexOfProxy.Q);
                EMj.frl = new EMj.Lb(StringIndexOfProxy.j);
                EMj.frm = new EMj.LV(StringIndexOfProxy.F);
            }
            else
            {
                EMj.frf = new EMj.WM(StringIndexOfProxy.r);
                EMj.G = new EMj.WZ(StringIndexOfProxy.i);
                EMj.frg = new EMj.LK(StringIndexOfProxy.y);
                EMj.frh = new EMj.LH(StringIndexOfProxy.T);
                EMj.fri = new EMj.Lc(StringIndexOfProxy.B);
                EMj.frj = new EMj.LY(StringIndexOfProxy.m);
                EMj.frk = new EMj.LO(StringIndexOfProxy.w);
                EMj.frl = new EMj.Lb(StringIndexOfProxy.K);
                EMj.frm = new EMj.LV(StringIndexOfProxy.u);
            }
        }

        /// <summary>
        /// The members below forward to StringIndexOfProxy unchanged. Pointer arguments are converted through XT.b
        /// before the call.
        /// </summary>
        public static bool a(IntPtr handle, int value)
        {
            return StringIndexOfProxy.Q(handle, value);
        }

        public static IntPtr y(int kind, byte[] data, int option)
        {
            return StringIndexOfProxy.N(kind, data, option);
        }

        public static bool L(int kind, int option, byte[] input, int inputOffset, int inputLength, byte[] output, ref int outputLength)
        {
            return StringIndexOfProxy.h(kind, option, input, inputOffset, inputLength, output, ref outputLength);
        }

        public static unsafe bool u(IntPtr handle, IntPtr target, int length)
        {
            // The last argument is fixed to null.
            return StringIndexOfProxy.tM(handle, (ECd*)XT.b(target, 1004, 932), length, null);
        }

        public static bool C(IntPtr handle)
        {
            return StringIndexOfProxy.L(handle);
        }

        public static unsafe IntPtr Q(IntPtr handle)
        {
            return EEu.A((void*)StringIndexOfProxy.y((ECd*)XT.b(handle, 247, 191)), 467, 'ǚ');
        }

        public static bool O(int kind, IntPtr first, IntPtr second, EMj.Wr callback)
        {
            return StringIndexOfProxy.E(kind, first, second, callback);
        }

        public static unsafe IntPtr V(IntPtr handle, int kind, int length, int flags, IntPtr first, IntPtr second)
        {
            // Only second goes through XT.b; first is passed as a plain IntPtr. The result is
            // wrapped by EEu.A before it is returned.
            return EEu.A((void*)StringIndexOfProxy.d(handle, kind, length, flags, first, (ECd*)XT.b(second, 704, 648)), 693, 'ʼ');
        }

        public static void N(IntPtr handle)
        {
            StringIndexOfProxy.m(handle);
        }

        public static unsafe int i(IntPtr handle)
        {
            return StringIndexOfProxy.N((ECd*)XT.b(handle, 598, 542));
        }

        public static unsafe bool i(IntPtr handle, int property, IntPtr buffer, ref int length)
        {
            // length is by ref: the caller's value goes in, and StringIndexOfProxy.tj may replace
            // it.
            return StringIndexOfProxy.tj((ECd*)XT.b(handle, 199, 143), property, buffer, ref length);
        }

        public static IntPtr P(int kind, int flags, IntPtr handle, int option, string name)
        {
            return StringIndexOfProxy.S(kind, flags, handle, option, name);
        }

        public static bool L(IntPtr handle, uint first, uint second, char[] result)
        {
            return StringIndexOfProxy.tu(handle, first, second, result);
        }

        public static unsafe bool y(IntPtr handle, int flags, ref IntPtr result, ref int keySpec, ref bool mustFree)
        {
            // The third argument is fixed to null. result, keySpec and mustFree are by-ref, so the
            // caller should read all three after the call.
            return StringIndexOfProxy.Y((ECd*)XT.b(handle, 264, 320), flags, null, ref result, ref keySpec, ref mustFree);
        }

        public static string B(uint id, byte[] data, int mode)
        {
            // Direct cast: a non-string result throws InvalidCastException.
            return (string)StringIndexOfProxy.K(id, data, mode);
        }

        public static unsafe bool D(IntPtr handle, ECw value, string name, uint flags)
        {
            // &value is the address of this method's own copy of the ECw argument and is valid
            // only during the call. Changes the callee makes through it do not reach the caller.
            return StringIndexOfProxy.J(handle, (void*)(&value), name, null, flags);
        }
    }
}
