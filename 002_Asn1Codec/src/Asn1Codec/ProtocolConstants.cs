/*
 * Provides shared text and byte constants for line endings, whitespace and colons, plus product
 * and runtime labels. Field initializers build the string forms first. The static constructor then
 * fills the single-byte, CRLF and double-CRLF arrays and derives Header, its encoded HeaderBytes
 * and DotNetVersionLabel, so all of these are set before any inheriting class reads them.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Configuration;

namespace Asn1Codec
{
	internal class ProtocolConstants
	{
		public const string Empty = "";

		public const char CarriageReturn = '\r';

		public const char LineFeed = '\n';

		public const char Space = ' ';

		public const char Tab = '\t';

		public const char Colon = ':';

		public const byte CarriageReturnByte = 13;

		public const byte LineFeedByte = 10;

		public const byte SpaceByte = 32;

		public const byte TabByte = 9;

		public const byte ColonByte = 58;

		public const string Backslash = "\\";

		public static byte[] EmptyBytes = new byte[0];

		public static char[] EmptyChars = new char[0];

		public static string CarriageReturnString = "" + '\r';

		public static string LineFeedString = "" + '\n';

		public static string ColonString = "" + ':';

		/// <summary>
		/// Static initializers run in textual order, so this line must stay below
		/// CarriageReturnString and LineFeedString; otherwise it would combine nulls.
		/// </summary>
		public static string NewLine = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ProtocolConstants.CarriageReturnString, ProtocolConstants.LineFeedString, 219, 'â');

		public static byte[] CarriageReturnBytes;

		public static byte[] LineFeedBytes;

		public static byte[] SpaceBytes;

		public static byte[] TabBytes;

		public static byte[] CrLfBytes;

		public static byte[] DoubleCrLfBytes;

		public static string Header;

		public static byte[] HeaderBytes;

		public static string DotNetVersionLabel;

		public static string GetProductLabel()
		{
			return MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(163, '\u0082');
		}

		public static string GetDotNetVersionLabel()
		{
			// Prefixes "DN" to the text that ResponseListenerBase.s produces from the version
			// returned by BufferWriter.G.
			return "DN" + ResponseListenerBase.s<Version>(BufferWriter.G(941, 963), 71, '~');
		}

		public static string GetFrameworkName()
		{
			return ".NET 2.0";
		}

		public static int GetOperatingSystemMajor()
		{
			return HttpContextAdapter.c<OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('Ɔ', 409), 90, 12).Major;
		}

		static ProtocolConstants()
		{
			byte[] bytes = new byte[1];
			bytes[0] = 13;
			ProtocolConstants.CarriageReturnBytes = bytes;
			bytes = new byte[1];
			bytes[0] = 10;
			ProtocolConstants.LineFeedBytes = bytes;
			bytes = new byte[1];
			bytes[0] = 32;
			ProtocolConstants.SpaceBytes = bytes;
			bytes = new byte[1];
			bytes[0] = 9;
			ProtocolConstants.TabBytes = bytes;
			bytes = new byte[2];
			bytes[0] = 13;
			bytes[1] = 10;
			ProtocolConstants.CrLfBytes = bytes;
			bytes = new byte[4];
			bytes[0] = 13;
			bytes[1] = 10;
			bytes[2] = 13;
			bytes[3] = 10;
			ProtocolConstants.DoubleCrLfBytes = bytes;
			// HeaderBytes is encoded from Header, so Header has to be assigned first.
			ProtocolConstants.Header = ProtocolConstants.GetProductLabel();
			ProtocolConstants.HeaderBytes = PemEncodingHelper.EncodeDefault(ProtocolConstants.Header);
			ProtocolConstants.DotNetVersionLabel = ProtocolConstants.GetDotNetVersionLabel();
			// Exceptions from the configuration read are swallowed, because one escaping a static
			// constructor would surface as a TypeInitializationException and leave the type
			// unusable.
			try
			{
				ConfigurationSettings.GetConfig("");
			}
			catch (Exception)
			{
			}
		}
	}
}
