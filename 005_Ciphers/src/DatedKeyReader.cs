/*
 * Builds a DSA key from two buffers and validates it. Static helpers act only when their two check
 * arguments combine to a set value, and otherwise return a fixed fallback.
 */
using System;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using System.Xml.Schema;
using System.Web;
using System.Collections;
using System.Timers;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;
using System.Security.Cryptography;
using Ciphers;
using PacketBuffer = Asn1Codec.PacketBuffer;

#pragma warning disable 1591

namespace Ciphers
{
	internal sealed class DatedKeyReader : DsaKeyBase
	{
		public DatedKeyReader(PacketBuffer dsaP, PacketBuffer dsaQ, string comment)
		{
			// Reads P, Q, G and Y from dsaP and X from dsaQ, in that order. Any read failure
			// becomes the password error, and ValidateDsaKeyData is not reached.
			try
			{
				PrimeP = new CipherKey(1, dsaP.ReadBlock());
				PrimeQ = new CipherKey(1, dsaP.ReadBlock());
				Generator = new CipherKey(1, dsaP.ReadBlock());
				PublicValue = new CipherKey(1, dsaP.ReadBlock());
				PrivateValue = new CipherKey(1, dsaQ.ReadBlock());
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			ValidateDsaKeyData(comment);
		}

		/// <summary>
		/// Compares only when (check1 ^ check2) - 27 is zero; otherwise it returns false even for
		/// equal dates.
		/// </summary>
		internal static bool AreDatesEqual(DateTime first, DateTime second, short check1, int check2)
		{
			bool result = false;
			int num = 0;
			switch ((check1 ^ check2) - 27 ^ num)
			{
				case 0:
					result = first == second;
					break;
			}
			return result;
		}

		/// <summary>
		/// Returns 11 instead of the count unless (check2 ^ check1) - 19 is zero.
		/// </summary>
		internal static int CountEntries<T0>(T0 table, char check1, int check2) where T0 : Hashtable
		{
			int result = 11;
			int num = 0;
			switch ((check2 ^ check1) - 19 ^ num)
			{
				case 0:
					result = table.Count;
					break;
			}
			return result;
		}

		/// <summary>
		/// Returns the fixed fallback constant unless check1 ^ check2 equals 86.
		/// </summary>
		internal static double ToTotalSeconds(ref TimeSpan ts, char check1, char check2)
		{
			double result = 0.3512934785418264;
			int num = 0;
			switch ((check1 ^ check2) - 86 ^ num)
			{
				case 0:
					result = ts.TotalSeconds;
					break;
			}
			return result;
		}

		/// <summary>
		/// Reports true, as if the handle were invalid, unless check2 ^ check1 equals 71.
		/// </summary>
		internal static bool IsHandleInvalid<T0>(T0 handle, int check1, short check2) where T0 : SafeHandle
		{
			bool result = true;
			int num = 0;
			switch ((check2 ^ check1) - 71 ^ num)
			{
				case 0:
					result = handle.IsInvalid;
					break;
			}
			return result;
		}

		/// <summary>
		/// Auto layout lets the runtime order these fields, so this struct cannot be marshalled to
		/// unmanaged code.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct ScanState
		{
			internal bool IsReady;

			internal int Length;

			internal bool IsSet;

			internal ObjectList Entry;

			internal int Offset;

			internal string Label;

			internal string Tag;
		}
	}
}
