/*
 * Thin static forwarders that pass each call straight to the matching EXY member and return its
 * result, converting the returned object or Array to byte[] where needed. No state is kept between
 * calls.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace kwo170n
{
	[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]

	internal sealed class ECk
	{
		public static bool K(ref ECa context, uint flags, byte[] data, ref int length, nint handle)
		{
			// K and F both go to EXY.v, but to different overloads chosen by argument list: K
			// passes one buffer and a ref length, while F passes input and output buffers with a
			// plain length.
			bool result = EXY.v(ref context, flags, data, ref length, handle);
			return result;
		}

		public static bool w(ref ECa context, uint flags, byte[] input, byte[] output, int length, nint handle)
		{
			bool result = EXY.t(ref context, flags, input, output, length, handle);
			return result;
		}

		public static bool F(ref ECa context, uint flags, byte[] input, byte[] output, int length, nint handle)
		{
			bool result = EXY.v(ref context, flags, input, output, length, handle);
			return result;
		}

		public static byte[] H(byte[] input, byte[] key, nint[] handles, int count, EMT mode)
		{
			// This is a hard cast, so a result that is not a byte[] throws InvalidCastException
			// instead of returning null. Q casts the same way.
			global::System.Array result = EXY.O(input, key, handles, count, mode);
			return (byte[])(object)result;
		}

		public static byte[] Q(byte[] input, byte[] key, nint handle, bool flag, byte[] extra, bool option)
		{
			object result = EXY.P(input, key, handle, flag, extra, option);
			return (byte[])result;
		}

		public static byte[] v(byte[] input, nint handle)
		{
			// The as cast gives null rather than throwing when EXY returns something other than a
			// byte[], so callers of v and P must check for null.
			object result = EXY.K(input, handle);
			return result as byte[];
		}

		public static byte[] P(byte[] input, nint handle, int length)
		{
			object result = EXY.a(input, handle, length);
			return result as byte[];
		}

		public delegate nint LZ(nint p0, uint p1, nint p2, nint p3);

		/// <summary>
		/// Auto layout lets the runtime reorder K, x and q, so this struct has no fixed memory
		/// layout that native code could rely on.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct f
		{
			internal int K;
			internal int x;
			internal byte[] q;
		}
	}
}
