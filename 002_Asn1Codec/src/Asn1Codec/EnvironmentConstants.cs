using System;

namespace Asn1Codec
{
	public class EnvironmentConstants
	{
		public  static string ReadSchemaColumns()
		{
			return MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(560, 'ȑ');
		}

		public  static string GetRuntimeName()
		{
			return "DN" + ResponseListenerBase.s<Version>(BufferWriter.G(389, 491), 111, 'V');
		}

		public  static string GetTargetFramework()
		{
			return ".NET 2.0";
		}

		public  static int GetOsMajorVersion()
		{
			return HttpContextAdapter.c<OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('̒', 781), 243, 165).Major;
		}

		static EnvironmentConstants()
		{
			try
			{
				System.Configuration.ConfigurationSettings.GetConfig("");
			}
			catch (Exception)
			{
			}
		}

		public const char CarriageReturnChar = '\r';

		public  const char LineFeedChar = '\n';

		public const char SpaceChar = ' ';

		public const char TabChar = '\t';

		public const char ColonChar = ':';

		public const byte CarriageReturnByte = 13;

		public const byte LineFeedByte = 10;

		public const byte SpaceByte = 32;

		public const byte TabByte = 9;

		public const byte ColonByte = 58;

		public static byte[] EmptyBytes = new byte[0];

		public static char[] EmptyChars = new char[0];

		public static string EmptyString = "";

		public static string CarriageReturn = ColumnVisitor.ConcatToString<Object, Object>("", '\r', 121, 53);

		public static string LineFeed = ColumnVisitor.ConcatToString<Object, Object>("", '\n', 628, 568);

		public static string Colon = ColumnVisitor.ConcatToString<Object, Object>("", ':', 482, 430);

		public static string NewLine = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(CarriageReturn, LineFeed, 191, '\u0086');

		public static byte[] CarriageReturnBytes = new byte[]
		{
			13
		};

		public static byte[] LineFeedBytes = new byte[]
		{
			10
		};

		public static byte[] SpaceBytes = new byte[]
		{
			32
		};

		public static byte[] TabBytes = new byte[]
		{
			9
		};

		public static byte[] CrLfBytes = new byte[]
		{
			13,
			10
		};

		public static byte[] HeaderEndBytes = new byte[]
		{
			13,
			10,
			13,
			10
		};

		public static string Backslash = "\\";

		public static string ColumnsText = EnvironmentConstants.ReadSchemaColumns();

		public static byte[] ColumnsBytes = ByteConverter.EncodeDefault(EnvironmentConstants.ColumnsText);

		public static string RuntimeName = EnvironmentConstants.GetRuntimeName();
	}
}
