/*
 * Static facade over EBE for handles, names and byte data. Each member forwards to one EBE member
 * and casts the result. Members using as return null when EBE hands back an unexpected type, while
 * direct casts throw InvalidCastException, so the two groups fail differently on the same
 * mismatch. Names such as K, D and O are overloaded onto different EBE calls, so the argument list
 * decides which EBE member runs.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
namespace kwo170n
{
    using System;
    using System.Collections;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EMw
    {
        public static Eii R(int kind, bool firstOption, bool secondOption, bool thirdOption, int flags, string firstText, string secondText, IntPtr handle, Eii parent)
        {
            // The result is cast directly to the Eii handle type, so an unexpected result type
            // throws.
            return (Eii)EBE.f(kind, firstOption, secondOption, thirdOption, flags, firstText, secondText, handle, parent);
        }

        public static void r(IntPtr handle, IntPtr target, int length)
        {
            EBE.K(handle, target, length);
        }

        public static void f(IntPtr handle, byte[] data, int length, ref IntPtr result)
        {
            // result is by ref, so EBE.w can hand back a new pointer through it.
            EBE.w(handle, data, length, ref result);
        }

        public static void w(IntPtr handle)
        {
            EBE.tE(handle);
        }

        public static IntPtr D(IntPtr handle, string name, byte[] data)
        {
            // Same as K(handle, name, data, false).
            return EBE.Q(handle, name, data, false);
        }

        public static IntPtr K(IntPtr handle, string name, byte[] data, bool option)
        {
            return EBE.Q(handle, name, data, option);
        }

        public static IntPtr B(IntPtr handle, string name, string value)
        {
            return EBE.H(handle, name, value);
        }

        public static ArrayList Q(IntPtr handle)
        {
            // The as-cast gives null when EBE.a returns something other than an ArrayList.
            return EBE.a(handle) as ArrayList;
        }

        public static byte[] C(IntPtr handle)
        {
            return (byte[])EBE.E(handle);
        }

        public static string N(IntPtr handle)
        {
            // N uses an as-cast while u uses a direct cast, even though both take only a handle.
            return EBE.f(handle) as string;
        }

        public static string u(IntPtr handle)
        {
            return (string)EBE.H(handle);
        }

        public static int K(IntPtr handle)
        {
            return EBE.tr(handle);
        }

        public static string a(IntPtr handle)
        {
            return EBE.tQ(handle) as string;
        }

        public static byte[] D(IntPtr handle)
        {
            return EBE.ty(handle) as byte[];
        }

        public static bool E(IntPtr handle)
        {
            return EBE.tf(handle);
        }

        public static string g(IntPtr handle)
        {
            return (string)EBE.y(handle);
        }

        /// <summary>
        /// This two-pointer overload of K calls EBE.T; the other K overloads call EBE.tr and EBE.Q.
        /// </summary>
        public static IntPtr K(IntPtr handle, IntPtr other)
        {
            return EBE.T(handle, other);
        }

        /// <summary>
        /// T and FF both take an ECL but call different EBE members, ti and tL.
        /// </summary>
        public static byte[] T(ECL value)
        {
            return (byte[])EBE.ti(value);
        }

        public static string O(IntPtr handle)
        {
            return (string)EBE.tH(handle);
        }

        public static int Z(IntPtr handle)
        {
            return EBE.i(handle);
        }

        public static string Fw(IntPtr handle)
        {
            return (string)EBE.r(handle);
        }

        public static byte[] FF(ECL value)
        {
            return (byte[])EBE.tL(value);
        }

        public static string FR(IntPtr handle)
        {
            return (string)EBE.P(handle);
        }

        public static string FQ(IntPtr handle)
        {
            return EBE.u(handle) as string;
        }

        public static string FC(IntPtr handle)
        {
            return EBE.Q(handle) as string;
        }

        public static ECL Fj(IntPtr handle)
        {
            return EBE.tu(handle);
        }

        public static string Fh(IntPtr handle)
        {
            return EBE.L(handle) as string;
        }

        public static IntPtr H(byte[] data, string name)
        {
            return EBE.B(data, name);
        }

        public static IntPtr O(ECw value, string name)
        {
            return EBE.L(value, name);
        }

        public static string FY(string text)
        {
            return EBE.tw(text) as string;
        }

        public static string FN(IntPtr handle)
        {
            return (string)EBE.ta(handle);
        }

        /// <summary>
        /// result is by ref, and the bool from EBE.v is returned unchanged.
        /// </summary>
        public static bool g(string text, ref uint result)
        {
            return EBE.v(text, ref result);
        }
    }
}
