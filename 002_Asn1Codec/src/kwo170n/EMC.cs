/*
 * Static entry points that forward handle operations to EOC and cast each result to byte[] or
 * string. The h, f and A overloads all reach the same EOC.Q call. h supplies a null third handle
 * and flag false, f fixes mode 0, and A lets the caller choose the mode. Handles passed by ref may
 * be replaced by EOC, so callers must keep using the updated variables. j is a separate state loop
 * that yields either the bytes of a ushort or null.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
namespace kwo170n
{
    using System;

    internal sealed class EMC
    {
        public static void i(ref Eii first, ref Eii second)
        {
            EOC.D(ref first, ref second);
        }

        public static byte[] h(string first, string second, string third, string fourth, string fifth, byte[] data, bool option, ref Eii firstHandle, ref Eii secondHandle)
        {
            // thirdHandle is local, so any handle EOC writes into it is dropped when h returns.
            Eii thirdHandle = null;
            return f(first, second, third, fourth, fifth, data, option, ref firstHandle, ref secondHandle, ref thirdHandle, false) as byte[];
        }

        public static byte[] f(string first, string second, string third, string fourth, string fifth, byte[] data, bool option, ref Eii firstHandle, ref Eii secondHandle, ref Eii thirdHandle, bool flag)
        {
            // The direct cast throws InvalidCastException on a non-byte[] result, unlike the
            // as-casts in h, S, Gl and Gx, which give null.
            return (byte[])EOC.Q(first, second, third, fourth, fifth, data, option, ref firstHandle, ref secondHandle, ref thirdHandle, flag, 0);
        }

        public static byte[] A(string first, string second, string third, string fourth, string fifth, byte[] data, bool option, ref Eii firstHandle, ref Eii secondHandle, ref Eii thirdHandle, bool flag, int mode)
        {
            return (byte[])EOC.Q(first, second, third, fourth, fifth, data, option, ref firstHandle, ref secondHandle, ref thirdHandle, flag, mode);
        }

        public static byte[] L(Eii handle, byte[] data, int length, ref bool result)
        {
            return (byte[])EOC.X(handle, data, length, ref result);
        }

        public static byte[] S(Eii handle, bool option, byte[] data, int length)
        {
            return EOC.u(handle, option, data, length) as byte[];
        }

        public static string Gl(Eii handle)
        {
            return EOC.w(handle) as string;
        }

        public static string Gx(Eii handle)
        {
            return EOC.Q(handle) as string;
        }

        /// <summary>
        /// Starts in state 4, which resets pass and moves to state 9. State 9 compares (check ^
        /// seed) - 99 with pass and takes the next state from hitTable or missTable. State 11
        /// stores BitConverter.GetBytes(value), two bytes in the machine's byte order. State 7
        /// clears the result, and state 8 returns whatever result holds.
        /// </summary>
        internal static byte[] j(ushort value, char check, short seed)
        {
            int[] fallbackTable = SaslPlainMechanism.S;
            char[] missTable = nXQ.DK;
            char[] hitTable = nnu.DF;
            byte[] stepTable = nYd.t;
            object result = null;
            int parity = 0;
            int pass = 0;
            int state = 4;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        pass++;
                        // Together with the next addition, parity becomes check * (check + 1), a
                        // product of consecutive integers. It stays even even when it wraps, so
                        // state 1 always moves to state 8.
                        parity = check * check;
                        // Each visit to state 0 writes into the shared static array Rgd.DG, so the
                        // call has an effect beyond its return value.
                        Rgd.DG[376] = (char)((Rgd.DG[376] ^ seed) & 5);
                        parity = check + parity;
                        state = stepTable[56] - 216;
                        break;
                    case 1:
                        state = parity % 2 != 0 ? 9 : 8;
                        break;
                    case 2:
                    case 5:
                    case 9:
                        state = (((check ^ seed) - 99) ^ pass) == 0 ? hitTable[424] - 23317 : missTable[454] - 29612;
                        break;
                    case 3:
                    case 10:
                        state = 9;
                        break;
                    case 4:
                        pass = 0;
                        state = 9;
                        break;
                    case 7:
                        result = null;
                        state = 0;
                        break;
                    case 8:
                        return (byte[])result;
                    case 11:
                        result = BitConverter.GetBytes(value);
                        state = 0;
                        break;
                    default:
                        state = fallbackTable[169] - 52291;
                        break;
                }
            }
        }
    }
}
