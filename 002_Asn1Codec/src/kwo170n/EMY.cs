/*
 * Static forwarders to EXw for native memory, error text, counters and socket calls. Each returns
 * EXw's value unchanged apart from casts. The as-casts in B, u and v yield null when EXw returns
 * some other type.
 */
namespace kwo170n
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Net.Sockets;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EMY
    {
        public static IntPtr P(int size)
        {
            return EXw.ft(size);
        }

        public static void T()
        {
            EXw.X();
        }

        public static string B()
        {
            return EXw.w() as string;
        }

        public static string u(int code)
        {
            return EXw.fV(code) as string;
        }

        /// <summary>
        /// pointer is passed by ref, so EXw.ff can overwrite the caller's variable.
        /// </summary>
        public static void L(ref IntPtr pointer)
        {
            EXw.ff(ref pointer);
        }

        public static int L()
        {
            return EXw.u();
        }

        public static byte[] v(IntPtr pointer, int length)
        {
            return EXw.v(pointer, length) as byte[];
        }

        public static bool i(ref long value)
        {
            return EXw.fP(ref value);
        }

        public static bool r(ref long value)
        {
            return EXw.fW(ref value);
        }

        public static bool Q(IntPtr pointer)
        {
            return EXw.fh(pointer);
        }

        /// <summary>
        /// S, o and K reach different EXw members. o adds an EndPoint, and K adds an EndPoint plus
        /// a timeout. pointer and length are by-ref in all three, so EXw can update them.
        /// </summary>
        public static void S(Socket source, Socket target, ref IntPtr pointer, short kind, ref int length)
        {
            EXw.T(source, target, ref pointer, kind, ref length);
        }

        public static void o(Socket source, Socket target, EndPoint endPoint, ref IntPtr pointer, short kind, ref int length)
        {
            EXw.Y(source, target, endPoint, ref pointer, kind, ref length);
        }

        public static void K(Socket source, Socket target, EndPoint endPoint, ref IntPtr pointer, short kind, ref int length, int timeout)
        {
            EXw.D(source, target, endPoint, ref pointer, kind, ref length, timeout);
        }
    }
}
