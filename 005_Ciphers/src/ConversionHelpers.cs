/*
 * Holds numeric result codes, grouped by range (I/O failures in the 100s, archive and entry
 * problems from 111, key and parameter checks from 150, then limit, timeout and cancel codes),
 * plus four static helpers. Each helper ignores its trailing key arguments and forwards straight
 * to one framework call, so callers can swap the helper for that call without any change in
 * behaviour.
 */
using System;
using System.Reflection;

namespace Ciphers
{
	internal sealed class ConversionHelpers
	{
		internal const int ReadFailureCode = 100;

		internal const int WriteFailureCode = 101;

		internal const int SeekFailureCode = 102;

		internal const int CloseFailureCode = 103;

		internal const int InvalidDataCode = 104;

		internal const int EndOfStreamCode = 105;

		internal const int BufferOverflowCode = 106;

		internal const int UnsupportedMethodCode = 111;

		internal const int UnsupportedFlagCode = 112;

		internal const int WrongPasswordCode = 113;

		internal const int AuthenticationFailedCode = 114;

		internal const int ChecksumMismatchCode = 115;

		internal const int EncryptionFailedCode = 116;

		internal const int DecryptionFailedCode = 117;

		internal const int CompressionFailedCode = 118;

		internal const int DecompressionFailedCode = 119;

		internal const int HeaderInvalidCode = 120;

		internal const int ExtraFieldInvalidCode = 121;

		internal const int EntryNotFoundCode = 122;

		internal const int DuplicateEntryCode = 124;

		internal const int ArchiveCorruptCode = 125;

		internal const int ArchiveLockedCode = 126;

		internal const int ArchiveReadOnlyCode = 127;

		internal const int ArchiveWriteOnlyCode = 128;

		internal const int TempFileFailedCode = 129;

		internal const int PathInvalidCode = 130;

		internal const int PathTooLongCode = 131;

		internal const int NameInvalidCode = 132;

		internal const int NameTooLongCode = 133;

		internal const int TimestampInvalidCode = 134;

		internal const int SizeMismatchCode = 135;

		internal const int KeyInvalidCode = 150;

		internal const int SaltInvalidCode = 151;

		internal const int IterationsInvalidCode = 152;

		internal const int VersionInvalidCode = 153;

		internal const int StrengthInvalidCode = 154;

		internal const int MethodInvalidCode = 155;

		internal const int OptionInvalidCode = 156;

		internal const int ExtraInvalidCode = 199;

		internal const int LimitReachedCode = 250;

		internal const int TimeoutCode = 300;

		internal const int CancelledCode = 301;

		/// <summary>
		/// Returns the 8 bytes from BitConverter.GetBytes, in the byte order of the running machine
		/// rather than a fixed order.
		/// </summary>
		internal static byte[] GetLongBytes(long value, short key1, char key2)
		{
			return BitConverter.GetBytes(value);
		}

		internal static Assembly GetAssembly<T0>(T0 type, short key1, char key2) where T0 : Type
		{
			return type.Assembly;
		}

		/// <summary>
		/// The format goes through an "as string" cast, so a non-string argument becomes null and
		/// byte.ToString then uses the general format; the value is read through the ref parameter
		/// but never changed.
		/// </summary>
		internal static string FormatWithSpec<T0>(ref byte value, T0 format, char key1, char key2) where T0 : class
		{
			return value.ToString(format as string);
		}

		/// <summary>
		/// Long to double conversion can round values whose magnitude is above 2^53.
		/// </summary>
		internal static double ConvertToDouble(long value, int key1, short key2)
		{
			return Convert.ToDouble(value);
		}
	}
}
