/*
 * Static facade over EBR for handle operations on ECv, ECH, ECT, ECw and ECL values. Every member
 * calls exactly one EBR member and adds no logic of its own. Output buffers are filled by EBR, and
 * sizes come back through ref length. A few members fix arguments: u supplies null for the two
 * extra arrays that j accepts, and g reads index 0 of what P reads at any index.
 */
namespace kwo170n
{
    using System;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EMO
    {
        public static void v(byte[] data, ref ECv info)
        {
            EBR.a(data, ref info);
        }

        public static void r(int kind, IntPtr handle, int length, ref ECL result)
        {
            EBR.P(kind, handle, length, ref result);
        }

        public static void w(string first, string second, uint flags, int kind, IntPtr handle)
        {
            EBR.T(first, second, flags, kind, handle);
        }

        public static void K(string first, string second, uint flags, int kind, uint option, IntPtr handle)
        {
            EBR.K(first, second, flags, kind, option, handle);
        }

        /// <summary>
        /// length is by-ref: the caller's value goes in, and whatever EBR.H writes comes back.
        /// </summary>
        public static void j(IntPtr handle, int kind, ECv info, ECT parameters, byte[] output, ref int length)
        {
            EBR.H(handle, kind, info, parameters, output, ref length);
        }

        public static ECT K(IntPtr handle)
        {
            return EBR.f(handle);
        }

        public static ECw H(IntPtr handle)
        {
            return EBR.P(handle);
        }

        /// <summary>
        /// Same EBR.b call as the eight-argument j, with first and second fixed to null.
        /// </summary>
        public static void u(IntPtr handle, int kind, byte[] input, ECH info, byte[] output, ref int length)
        {
            EBR.b(handle, kind, input, info, output, null, null, ref length);
        }

        public static void j(IntPtr handle, int kind, byte[] input, ECH info, byte[] output, byte[] first, byte[] second, ref int length)
        {
            EBR.b(handle, kind, input, info, output, first, second, ref length);
        }

        public static byte[] Q(int kind, IntPtr handle, ECw value, string name, uint flags)
        {
            // The object from EBR.B is cast directly, so a non-byte[] value throws rather than
            // yielding null.
            return (byte[])EBR.B(kind, handle, value, name, flags);
        }

        public static ECH O(byte[] data)
        {
            return EBR.D(data);
        }

        /// <summary>
        /// Equivalent to P(handle, 0).
        /// </summary>
        public static IntPtr g(IntPtr handle)
        {
            return EBR.L(handle, 0);
        }

        public static IntPtr P(IntPtr handle, int index)
        {
            return EBR.L(handle, index);
        }

        public static IntPtr J(IntPtr handle)
        {
            return EBR.E(handle);
        }

        public static int a(IntPtr handle)
        {
            return EBR.r(handle);
        }

        public static IntPtr i(IntPtr handle)
        {
            return EBR.a(handle);
        }

        public static IntPtr D(IntPtr handle)
        {
            return EBR.K(handle);
        }

        public static int u(IntPtr handle)
        {
            return EBR.u(handle);
        }

        /// <summary>
        /// Unlike P(handle, index), this overload calls EBR.Q, not EBR.L.
        /// </summary>
        public static IntPtr P(IntPtr handle)
        {
            return EBR.Q(handle);
        }

        public static IntPtr r(IntPtr handle)
        {
            return EBR.g(handle);
        }

        public static ECp L(IntPtr handle)
        {
            return EBR.ft(handle);
        }

        public static IntPtr Z(IntPtr handle)
        {
            return EBR.ff(handle);
        }
    }
}
