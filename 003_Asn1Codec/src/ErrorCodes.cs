/*
 * Groups the program's numeric error codes as compile-time constants; the class carries no state
 * and its constructor does nothing.
 */
namespace Asn1Codec
{
	internal sealed class ErrorCodes
	{
		/// <summary>
		/// Codes 100 to 106 cover opening, reading, writing, seeking, closing and argument or range
		/// errors. Because these are const fields, their values are copied into calling code when
		/// it is compiled, so a changed value reaches callers only after they are rebuilt.
		/// </summary>
		internal const int ErrorOpenFailed = 100;

		internal const int ErrorReadFailed = 101;

		internal const int ErrorWriteFailed = 102;

		internal const int ErrorSeekFailed = 103;

		internal const int ErrorCloseFailed = 104;

		internal const int ErrorInvalidArgument = 105;

		internal const int ErrorOutOfRange = 106;

		internal const int ErrorCorruptHeader = 111;

		internal const int ErrorCorruptData = 112;

		internal const int ErrorChecksum = 113;

		internal const int ErrorUnsupported = 114;

		internal const int ErrorEncrypted = 115;

		internal const int ErrorPassword = 116;

		internal const int ErrorTruncated = 117;

		internal const int ErrorDuplicate = 118;

		internal const int ErrorNotFound = 119;

		internal const int ErrorAccessDenied = 120;

		internal const int ErrorDiskFull = 121;

		internal const int ErrorCanceled = 122;

		/// <summary>
		/// The sequence skips 123, so a code cannot be found by counting up from ErrorOpenFailed.
		/// </summary>
		internal const int ErrorTimeout = 124;

		internal const int ErrorBusy = 125;

		internal const int ErrorLocked = 126;

		internal const int ErrorClosed = 127;

		internal const int ErrorNotOpen = 128;

		internal const int ErrorAlreadyOpen = 129;

		internal const int ErrorInvalidState = 130;

		internal const int ErrorVersion = 131;

		internal const int ErrorMethod = 132;

		internal const int ErrorStrength = 133;

		internal const int ErrorExtraField = 134;

		internal const int ErrorDirectory = 135;

		/// <summary>
		/// Name and space errors start a new block at 150, after a gap that follows 135.
		/// </summary>
		internal const int ErrorLinkLoop = 150;

		internal const int ErrorPathTooLong = 151;

		internal const int ErrorEmptyName = 152;

		internal const int ErrorInvalidName = 153;

		internal const int ErrorNoSpace = 154;

		internal const int ErrorQuota = 155;

		internal const int ErrorInterrupted = 156;

		internal const int ErrorUnknown = 199;

		internal const int ErrorInternal = 250;

		internal const int ErrorFatal = 300;

		internal const int ErrorAbort = 301;

		public ErrorCodes()
		{
		}
	}
}
