using System;

namespace kwo170n
{
	internal partial class ComponentCore
	{
		//
		// ERROR CONSTANTS
		//
		public const int Unexpected = 0;
		public const int UserCancel = 508;
		public const int InvalidArgument = 201;
		public const int NullReference = 202;
		public const int FileRenameFailed = 285;
		public const int Timeout = 301;
		public const int FileOpenFailed = 303;
		public const int FileWriteFailed = 304;
		public const int FileCreationFailed = 305;
		public const int FileCloseFailed = 306;
		public const int SecurityError = 699;
		public const int MissingFIPS = 700;
		public const int NotSupported = 702;

		public const int Any = -1;

		protected internal const int Internal = 65536;
		protected internal const int External = 1048576;
		protected internal const int DynamicCapacity = 262144;
		protected internal const int FixedCapacity = 65536;
		protected internal const int TemporaryCapacity = 16384;

		public const string Unknown = "";

		//
		// COMMON CONSTANTS
		//
		public const int CrChar = 13;
		public const int LfChar = 10;
		public const string CrString = "\r";
		public const string LfString = "\n";
		public const string CrLfString = "\r\n";
		public const string DelimiterString = ":";
		
		//
		// DEVICE CONSTANTS
		//
		public const int CLIENT = 1;
		public const int SERVER = 2;
		public const int INFO = 3;

		public const int INFINITE = 0;
		public const int NEVER = 1;
		public const int EXPECT = 2;
		public const int REUSE = 3;

		public const int NotContacted = 0;		
		public const int Contacted = 1;
		public const int FullyFiled = 2;
		public const int Completed = 3;

		public const int NotReceived = 0;	
		public const int Useless = 1;
		public const int Received = 2;
		public const int Apprehended = 3;

		public const int None = 0;

        protected static bool UsingMono = false;
		
		public static byte[] Empty      = new byte[0];
		public static char[] EmptyChar  = new char[0];
		
		public static byte[] CrWord     = new byte[1] { CrChar };
		public static byte[] LfWord     = new byte[1] { LfChar };
		public static byte[] CrLfWord   = new byte[2] { CrChar, LfChar };
		public static byte[] CrLfCrLfWord = new byte[4] { CrChar, LfChar, CrChar, LfChar };

		public static bool useManaged = true;
		public static bool useFIPS    = false;

		public static string CrLf      = "\r\n";
		public static byte[] CrLfBytes = TextByteUtil.HP(CrLf);

		public static string Esc      = "\\";

        public static bool IsMono()
        {
            return UsingMono;
        }

        public static bool Win32()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT ||
                Environment.OSVersion.Platform == PlatformID.Win32S ||
                Environment.OSVersion.Platform == PlatformID.Win32Windows ||
                Environment.OSVersion.Platform == PlatformID.WinCE;
        }

        public static void UsePlatformSecurityAPI(bool enable)
        {
            if (enable)
            {
                if (IsMono() && !Win32())
                    throw new CodedException(ComponentCore.NotSupported, "The 'UsePlatformSecurityAPI' functionality is unavailable in current platform.");
            }

            useManaged = enable;

        }

		static ComponentCore()
		{
            // Initialize statics

			CrWord[0]     = CrChar;
			LfWord[0]     = LfChar;
			CrLfWord[0]   = CrChar;
			CrLfWord[1]   = LfChar;
            CrLfCrLfWord[0] = CrChar;
            CrLfCrLfWord[1] = LfChar;
            CrLfCrLfWord[2] = CrChar;
            CrLfCrLfWord[3] = LfChar;

            try
            {
                RTF.f<string>("", 974, 'Ϟ');
            }
            catch (Exception)
            {
            }

            // Test for MONO

            if (Type.GetType("Mono.Runtime") != null)
            {
                UsingMono = true;
                useManaged = Win32();
            }
		}

		public static string Convert(bool param)
		{
            return param
                ? "1"
                : "0";
		}

        public static string Convert(int param)
        {
            return "" + param;
        }

        public static string Convert(string param)
		{
			return param;
		}
			// The short names the callers use for the members above.
		public const int V = MissingFIPS;
		public const int c = FileOpenFailed;
		public const int s = FileCloseFailed;
		public const int r = NotSupported;
		protected internal const int b = Internal;

		public static byte[] gfr
		{
			get { return Empty; }
		}

		public static byte[] U
		{
			get { return CrLfWord; }
		}

		public static byte[] gft
		{
			get { return LfWord; }
		}

		public static byte[] gfu
		{
			get { return CrLfCrLfWord; }
		}

		public static bool K
		{
			get { return useFIPS; }
		}

		public static bool l
		{
			get { return useManaged; }
			set { useManaged = value; }
		}

		public static bool gfq
		{
			get { return UsingMono; }
		}

		public static bool i()
		{
			return IsMono();
		}

		public static string ys(int param)
		{
			return Convert(param);
		}
	}
}
