/*
 * Static pass-throughs from EMM to EXp for blob and handle operations. Each method hands its
 * arguments to one EXp member unchanged and returns that member's result without checking it.
 * Parameters marked ref, such as blob, handle, attributes and expiry, are where EXp can hand
 * values back, so callers should read them after the call.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
namespace kwo170n
{
    using System;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EMM
    {
        public static int v(ref EiB blob, ref Eii handle)
        {
            return EXp.Q(ref blob, ref handle);
        }

        public static int T(ref EiB blob, Eii first, Eii second, uint flags, bool firstOption, bool secondOption, uint option)
        {
            return EXp.h(ref blob, first, second, flags, firstOption, secondOption, option);
        }

        public static int i(byte[] data, int offset, int length, int flags, Eii handle)
        {
            return EXp.y(data, offset, length, flags, handle);
        }

        /// <summary>
        /// attributes, expiry, result and blob are all by-ref and may be written by EXp.v; data and
        /// option are passed through as given.
        /// </summary>
        public static int Q(Eii handle, string name, uint flags, ref uint attributes, ref ulong expiry, ref Eii result, byte[] data, uint option, ref EiB blob)
        {
            return EXp.v(handle, name, flags, ref attributes, ref expiry, ref result, data, option, ref blob);
        }

        public static IntPtr f(EiB blob)
        {
            return EXp.r(blob);
        }

        public static void P(EiB blob)
        {
            EXp.C(blob);
        }

        public static byte[] D(EiB blob)
        {
            // The direct cast means a non-byte[] result from EXp.a throws InvalidCastException
            // instead of giving null.
            return (byte[])EXp.a(blob);
        }

        /// <summary>
        /// count is passed separately from blobs.Length and is not checked against it here.
        /// </summary>
        public static int i(byte[] data, EiB[] blobs, uint count, Eii handle, bool option, int offset, int length, ref EiB result, ref Eii resultHandle, ref uint attributes, ref ulong expiry)
        {
            return EXp.T(data, blobs, count, handle, option, offset, length, ref result, ref resultHandle, ref attributes, ref expiry);
        }

        /// <summary>
        /// length is by-ref, so EXp.C can report a changed value back to the caller.
        /// </summary>
        public static void T(byte[] data, EiB[] blobs, ref int length)
        {
            EXp.C(data, blobs, ref length);
        }

        public static int O(Eii handle, ref Eiu info)
        {
            return EXp.T(handle, ref info);
        }

        public static int g(Eii handle, ref EiZ info)
        {
            return EXp.J(handle, ref info);
        }

        public static int u(Eii handle, ref IntPtr result)
        {
            return EXp.w(handle, ref result);
        }

        public static bool Q(string name, IntPtr handle, uint flags, int kind, ref ECg info)
        {
            return EXp.u(name, handle, flags, kind, ref info);
        }

        public static int u(EiB[] blobs, Eii handle, byte[] data, int offset, int length)
        {
            return EXp.B(blobs, handle, data, offset, length);
        }

        /// <summary>
        /// offset and length are both by-ref, so EXp.P can move either of them for the caller.
        /// </summary>
        public static void f(byte[] data, EiB[] blobs, ref int offset, ref int length)
        {
            EXp.P(data, blobs, ref offset, ref length);
        }
    }
}
