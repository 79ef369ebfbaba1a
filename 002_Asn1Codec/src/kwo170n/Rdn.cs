using System;
using System.Configuration;
using System.Security.Principal;
namespace kwo170n
{
	internal class Rdn
	{
		public const string t = "";

		public const char Q = '\r';

		public const char W = '\n';

		public const char gea = ' ';

		public const char J = '\t';

		public const char i = ':';

		public const byte T = 13;

		public const byte B = 10;

		public const byte x = 32;

		public const byte geb = 9;

		public const byte d = 58;

		public const string f = "\\";

		public static byte[] ZeroLengthBytes = new byte[0];

		public static char[] Y = new char[0];

		public static string ged = "" + "\r";

		public static string gee = "" + "\n";

		public static string D = "" + ":";

		public static string h = ged + gee;

		public static byte[] gef = new byte[1] { 13 };

		public static byte[] r = new byte[1] { 10 };

		public static byte[] X = new byte[1] { 32 };

		public static byte[] q = new byte[1] { 9 };

		public static byte[] CrLfPair = new byte[2] { 13, 10 };

		/// <summary>
		/// Two CRLF pairs, the blank line that ends a header block.
		/// </summary>
		public static byte[] m = new byte[4] { 13, 10, 13, 10 };

		public static string V;

		public static byte[] n;

		public static string geh;

		internal int vl;

		internal System.Security.Cryptography.ICryptoTransform e;

		internal System.Security.Cryptography.ICryptoTransform K;

		internal byte[] u;

		internal string g;

		internal string I;

		internal bool A;

		internal object gei;

		internal object gej;

		internal bool k;

		public static string y()
		{
			return nCT.A('ˮ', 680);
		}

		public static string P()
		{
			// Prefixes the runtime version, for example "DN4.0.30319.42000".
			return "DN" + Environment.Version;
		}

		public static string a()
		{
			return ".NET 2.0";
		}

		public static int L()
		{
			// Only the major OS version number, for example 6 or 10.
			return Environment.OSVersion.Version.Major;
		}

		static Rdn()
		{
			// V must be set before n, because n is the encoded form of V.
			V = y();
			n = TextByteUtil.HP(V);
			geh = P();
			try
			{
				// Configuration is loaded early, and any failure is ignored so that the static
				// setup still completes.
				ConfigurationSettings.GetConfig("");
			}
			catch (Exception)
			{
			}
		}
	}
}
