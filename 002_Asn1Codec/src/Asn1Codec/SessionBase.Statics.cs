using System;

namespace Asn1Codec
{
    internal partial class SessionBase
    {
        public const int SuccessCode = 0;
        public const int SetupFailureCode = 508;
        public const int TimeoutErrorCode = 201;
        public const int ConfigErrorCode = 202;
        public const int ReadErrorCode = 285;
        public const int InterruptedErrorCode = 301;
        public const int RecordFileErrorCode = 303;
        public const int RecordWriteErrorCode = 304;
        public const int ReadFailureCode = 305;
        public const int WriteFailureCode = 306;
        public const int SessionClosedCode = 699;
        public const int StateErrorCode = 700;
        public const int PlatformUnavailableCode = 702;
        public const int NoMatchCode = -1;

        protected internal const int DefaultBufferSize = 65536;

        protected internal const int MaxBufferSize = 1048576;

        protected internal const int LargeBufferSize = 262144;

        protected internal const int ChunkSize = 65536;

        protected internal const int SmallBufferSize = 16384;


        /// <summary>
        /// Zero length string constant value, for convenience.
        /// </summary>
        public const string EmptyText = "";

        /// <summary>
        /// Carriage return character code constant value.
        /// </summary>
        public const int CarriageReturnByte = 13;

        /// <summary>
        /// Line feed character code constant value.
        /// </summary>
        public const int LineFeedByte = 10;

        /// <summary>
        /// Carriage return character string constant value.
        /// </summary>
        public const string CarriageReturnText = "\r";

        /// <summary>
        /// Line feed character string constant value.
        /// </summary>
        public const string LineFeedText = "\n";

        /// <summary>
        /// DOS style line-break string constant value.
        /// </summary>
        public const string NewLineText = "\r\n";

        /// <summary>
        /// Colon (":") character string constant.
        /// </summary>
        public const string ColonText = ":";

        public const int ModeSingle = 1;
        public const int ModeDouble = 2;
        public const int ModeTriple = 3;

        public const int ModeNone = 0;
        public const int ModeFirst = 1;
        public const int ModeSecond = 2;
        public const int ModeThird = 3;

        public const int OptionNone = 0;
        public const int OptionOne = 1;
        public const int OptionTwo = 2;
        public const int OptionThree = 3;
        public const int DefaultOption = 0;

        protected static bool RunningOnMono;
        public static byte[] EmptyBytes;
        public static char[] EmptyChars;
        public static byte[] CarriageReturnBytes;
        public static byte[] LineFeedBytes;
        public static byte[] CrLfBytes;
        public static byte[] DoubleCrLfBytes;
        public static string NewLine;
        public static byte[] NewLineBytes;
        public static string Backslash;
        public static bool PlatformSecurityEnabled;
        public static bool FipsCompliant;

        public static bool IsRunningOnMono()
        {
            return RunningOnMono;
        }


        public static bool IsWindowsPlatform()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT ||
                Environment.OSVersion.Platform == PlatformID.Win32S ||
                Environment.OSVersion.Platform == PlatformID.Win32Windows ||
                Environment.OSVersion.Platform == PlatformID.WinCE;
        }


        public static void SetPlatformSecurityApi(bool value)
        {
            if (value)
            {
                // Only Mono on a non-Windows OS is refused; the .NET Framework on Windows can
                // always enable the platform security API.
                if (IsRunningOnMono() && !IsWindowsPlatform())
                    throw new OpmlException(PlatformUnavailableCode,
                        "The 'UsePlatformSecurityAPI' functionality is unavailable in current platform.");
            }

            // Reached for false on any platform, and for true only where the check above passed.
            PlatformSecurityEnabled = value;
        }


        static SessionBase()
        {
            RunningOnMono = false;
            EmptyBytes = new byte[0];
            EmptyChars = new char[0];
            CarriageReturnBytes = new byte[1];
            LineFeedBytes = new byte[1];
            CrLfBytes = new byte[2];
            DoubleCrLfBytes = new byte[4];
            PlatformSecurityEnabled = true;
            FipsCompliant = false;
            // The byte arrays are filled after allocation so each holds CR, LF, CR LF and CR LF CR
            // LF respectively.
            CarriageReturnBytes[0] = CarriageReturnByte;
            LineFeedBytes[0] = LineFeedByte;
            CrLfBytes[0] = CarriageReturnByte;
            CrLfBytes[1] = LineFeedByte;
            DoubleCrLfBytes[0] = CarriageReturnByte;
            DoubleCrLfBytes[1] = LineFeedByte;
            DoubleCrLfBytes[2] = CarriageReturnByte;
            DoubleCrLfBytes[3] = LineFeedByte;
            NewLine = "\r\n";
            NewLineBytes = BufferHelper.Ux(NewLine);
            Backslash = "\\";

            // Mono is detected by the presence of the Mono.Runtime type; on Mono the platform
            // security API defaults to on only when the OS is Windows.
            if (Type.GetType("Mono.Runtime") != null)
            {
                RunningOnMono = true;
                PlatformSecurityEnabled = IsWindowsPlatform();
            }
        }

        public static string BooleanToDigit(bool value)
        {
            return value ? "1" : "0";
        }


        public static string IntToString(int value)
        {
            return "" + value;
        }


        public static string ToCharSequence(string text)
        {
            return text;
        }
    }
}
