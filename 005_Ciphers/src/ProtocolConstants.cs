/*
 * Shared character, byte and string markers for line-based framing: CR, LF, CRLF and the doubled
 * CRLF that ends a header block. Static values computed at type initialization include a local
 * name, its UTF-8 bytes and a runtime version string. Static field initializers run in textual
 * order, so any field built from another must stay below it. Each instance also carries a crypto
 * transform, a label and a revision number.
 */
namespace Ciphers
{
	using System;
	using System.Configuration;
	using System.Security.Cryptography;

	internal class ProtocolConstants
	{
		public const string EmptyString = "";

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

		public const string Backslash = @"\";

		public static byte[] EmptyBytes = new byte[0];

		public static char[] EmptyChars = new char[0];

		public static string CrLf = global::Ciphers.Sha256Hash.ConcatPair<object, object>("", '\r', '\u024F', '\u0238');

		public static string Lf = global::Ciphers.Sha256Hash.ConcatPair<object, object>("", '\n', '\u0212', '\u0265');

		public static string ColonString = global::Ciphers.Sha256Hash.ConcatPair<object, object>("", ':', '\u00D0', '\u00A7');

		/// <summary>
		/// Built from CrLf and Lf, so this must stay below both of them or it would read them
		/// before they are assigned.
		/// </summary>
		public static string LineSeparator = global::MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(CrLf, Lf, 477, 422);

		public static byte[] CrBytes = new byte[] { 13 };

		public static byte[] LfBytes = new byte[] { 10 };

		public static byte[] SpaceBytes = new byte[] { 32 };

		public static byte[] TabBytes = new byte[] { 9 };

		public static byte[] CrLfBytes = new byte[] { 13, 10 };

		public static byte[] CrLfCrLfBytes = new byte[] { 13, 10, 13, 10 };

		public static string LocalName = GetLocalName();

		/// <summary>
		/// Encodes LocalName, so this must stay below LocalName in the file.
		/// </summary>
		public static byte[] KeyBytes = global::Ciphers.EncodingUtilities.EncodeUtf8(LocalName);

		public static string DotNetVersion = GetDotNetVersionString();

		internal ICryptoTransform Transform;

		internal string Label;

		internal int Revision;

		/// <summary>
		/// Probes the configuration system with an empty section name and discards any exception,
		/// so a configuration problem cannot make type initialization fail.
		/// </summary>
		static ProtocolConstants()
		{
			try
			{
				ConfigurationSettings.GetConfig("");
			}
			catch (Exception)
			{
			}
		}

		public static string GetLocalName()
		{
			return global::Ciphers.TextHelpers.GetNewLine('\u02E9', 681);
		}

		public static string GetDotNetVersionString()
		{
			// The result is "DN" followed by a value taken from the runtime version.
			return String.Concat("DN", global::Ciphers.CatchKeyword.P<Version>(global::Ciphers.CheckNode.GetRuntimeVersion(458, 421), 423, 403));
		}

		public static string GetDotNetFrameworkLabel()
		{
			// Returns this fixed label whatever runtime is actually running.
			return ".NET 2.0";
		}

		/// <summary>
		/// Returns only the Major part of the operating-system version obtained through the helper
		/// calls.
		/// </summary>
		public static int GetOsMajorVersion()
		{
			return global::MelmeTro.FileOps.MakeDir.X<OperatingSystem>(global::Ciphers.SystemInfoHelper.GetOperatingSystem(758, '\u0287'), '\u011C', 256).Major;
		}
	}
}
