/*
 * Unwraps an EC private key held in an outer structure of a version, an algorithm sequence
 * carrying the curve, and an inner encoded key. LoadKeyData then decodes the inner key with the
 * curve already set.
 */
using System;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using System.Xml.Schema;
using System.Web;
using System.Timers;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;
using System.Security.Cryptography;
using Ciphers;

#pragma warning disable 1591

namespace Ciphers
{
	internal sealed class WrappedEcKeyReader : EcPrivateKeyReader
	{
		public WrappedEcKeyReader(byte[] encodedKey, string comment)
		{
			BerStream reader = new BerStream(encodedKey);
			try
			{
				reader.TrimToContent();
				reader.ReadInteger();
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			object obj = reader.ReadContent();
			string curveStr = null;
			// All further work, validation included, happens only when this element is a
			// constructed sequence; otherwise the constructor returns with the key fields unset.
			if ((reader.GetFlags() & 0x10) == 16)
			{
				BerStream paramReader = new BerStream((byte[])obj);
				// The algorithm OID is read past without being compared.
				paramReader.ReadObjectIdentifier();
				if ((paramReader.PeekByte() & 0x10) == 16)
				{
					Curve = EcPrivateKeyReader.ParseEcParameters(paramReader.ReadContent());
					curveStr = Asn1Codec.EcUtilities.GetCurveOid(GetCurveBits(Curve));
				}
				else
				{
					curveStr = paramReader.ReadObjectIdentifier();
					Curve = EcKeyBase.CurveFromName(curveStr);
				}
				obj = reader.ReadContent();
				// Curve is already set here, so an inner key without its own parameters still
				// validates, and curveStr lets its public point be decoded.
				LoadKeyData((byte[])obj, comment, curveStr);
			}
		}

		/// <summary>
		/// Allocates only when (check1 ^ check2) - 48 is zero, and returns IntPtr.Zero otherwise.
		/// Memory from StringToCoTaskMemUni must be freed by the caller with Marshal.FreeCoTaskMem.
		/// </summary>
		internal static IntPtr AllocateUnicodeString<T0>(T0 value, short check1, short check2) where T0 : class
		{
			IntPtr result = IntPtr.Zero;
			int num = 0;
			switch ((check1 ^ check2) - 48 ^ num)
			{
				case 0:
					result = Marshal.StringToCoTaskMemUni((string)(object)value);
					break;
			}
			return result;
		}
	}
}
