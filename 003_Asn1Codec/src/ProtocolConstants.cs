using System;

namespace Asn1Codec
{
	/// <summary>
	/// Shared protocol text and byte constants, plus per-instance fields inherited by connection
	/// records.
	/// </summary>
	internal class ProtocolConstants
	{
		public const string Empty = "";

		public const char CarriageReturn = '\r';

		public const char LineFeed = '\n';

		public const char Space = ' ';

		public const char Tab = '\t';

		public const char Colon = ':';

		public const byte CrByte = 13;

		public const byte LfByte = 10;

		public const byte SpaceByte = 32;

		public const byte TabByte = 9;

		public const byte ColonByte = 58;

		public const string Backslash = "\\";

		public static byte[] EmptyBytes;

		public static char[] EmptyChars;

		public static string CrString;

		public static string LfString;

		public static string ColonString;

		public static string NewLine;

		public static byte[] CrBytes;

		public static byte[] LfBytes;

		public static byte[] SpaceBytes;

		public static byte[] TabBytes;

		public static byte[] CrLfBytes;

		/// <summary>
		/// CR LF CR LF, the sequence that ends a header block.
		/// </summary>
		public static byte[] BlankLineBytes;

		public static string Platform;

		public static byte[] PlatformBytes;

		public static string Identity;

		internal int Counter;

		internal System.Security.Cryptography.ICryptoTransform Encryptor;

		internal System.Security.Cryptography.ICryptoTransform Decryptor;

		internal string Label;

		internal object Context;

		internal object State;

		internal int Flags;

		internal TextBuilder Handle;

		public static string GetTag()
		{
			return XPathEntry.CreateTempName('T', 54) as string;
		}

		public static string GetDnTag()
		{
			string tag;
			tag = "DN" + SafeBagSequence.v<Version>(VersionHelper.GetEnvironmentVersion(91, 116), 114, 93);
			return tag as string;
		}

		public static string GetNetVersion()
		{
			// A fixed string, independent of the running runtime.
			return ".NET 2.0";
		}

		public static int GetOsMajor()
		{
			return ComboSelectedItemGetter.O<OperatingSystem>(NotationPacket.Y(644, 681), '\u009C', 173).Major;
		}

		/// <summary>
		/// Byte arrays are shared static instances; callers that write into them change them for
		/// every user.
		/// </summary>
		static ProtocolConstants()
		{
			ProtocolConstants.EmptyBytes = new byte[0];
			ProtocolConstants.EmptyChars = new char[0];
			ProtocolConstants.CrString = NumberBlock.ToStringValue<object, object>("", '\r', 407, 466);
			ProtocolConstants.LfString = NumberBlock.ToStringValue<object, object>("", '\n', 202, 143);
			ProtocolConstants.ColonString = NumberBlock.ToStringValue<object, object>("", ':', 533, 592);
			// NewLine is built from CrString and LfString, so those two must be set first.
			ProtocolConstants.NewLine = AtomFeed.ConcatValues<string, string>(ProtocolConstants.CrString, ProtocolConstants.LfString, 510, 455);
			ProtocolConstants.CrBytes = new byte[] { 13 };
			ProtocolConstants.LfBytes = new byte[] { 10 };
			ProtocolConstants.SpaceBytes = new byte[] { 32 };
			ProtocolConstants.TabBytes = new byte[] { 9 };
			ProtocolConstants.CrLfBytes = new byte[] { 13, 10 };
			ProtocolConstants.BlankLineBytes = new byte[]{ 13, 10, 13, 10};
			// Platform is computed first because PlatformBytes is its encoded form.
			ProtocolConstants.Platform = ProtocolConstants.GetTag();
			ProtocolConstants.PlatformBytes = TextCodec3.EncodeDefault(ProtocolConstants.Platform);
			ProtocolConstants.Identity = ProtocolConstants.GetDnTag();
			// Reading configuration here forces the configuration system to load early; any
			// exception is swallowed so type initialization never fails because of it.
			try
			{
				System.Configuration.ConfigurationSettings.GetConfig("");
			}
			catch (Exception)
			{
			}
			return;
		}
	}
}
