using System;
using System.Collections;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Configuration;
using MelmeTro;

namespace Asn1Codec
{
	public class Defaults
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

		public static byte[] EmptyBytes;

		/// <summary>The empty byte array under the name most callers use.</summary>
		public static byte[] gfk;

		public static char[] EmptyChars;

		public static string CarriageReturnText;

		public static string LineFeedText;

		public static string ColonText;

		public static string CrLfText;

		public static byte[] CarriageReturnBytes;

		public static byte[] LineFeedBytes;

		public static byte[] SpaceBytes;

		public static byte[] TabBytes;

		public static byte[] CrLfBytes;

		public static byte[] DoubleCrLfBytes;

		public static string HostInfo;

		public static byte[] HostInfoBytes;

		public static string PlatformName;

		internal bool IsInitialized;

		internal ICryptoTransform Transform;

		internal byte[] KeyBytes;

		internal byte[] IvBytes;

		internal string Algorithm;

		internal bool IsEncrypted;

		public static string ContributorUri()
		{
			return MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(492, 'Ǎ');
		}

		public static string GetPassword()
		{
			return "DN" + Environment.Version;
		}

		public static string GetDivFlag()
		{
			return ".NET 2.0";
		}

		public static int GetRoot()
		{
			return Environment.OSVersion.Version.Major;
		}

		static Defaults()
		{
			Defaults.EmptyBytes = new byte[0];
			Defaults.gfk = Defaults.EmptyBytes;
			Defaults.EmptyChars = new char[0];
			Defaults.CarriageReturnText = "" + '\r';
			Defaults.LineFeedText = "" + '\n';
			Defaults.ColonText = "" + ':';
			Defaults.CrLfText = Defaults.CarriageReturnText + Defaults.LineFeedText;
			Defaults.CarriageReturnBytes = new byte[1];
			Defaults.CarriageReturnBytes[0] = 13;
			Defaults.LineFeedBytes = new byte[1];
			Defaults.LineFeedBytes[0] = 10;
			Defaults.SpaceBytes = new byte[1];
			Defaults.SpaceBytes[0] = 32;
			Defaults.TabBytes = new byte[1];
			Defaults.TabBytes[0] = 9;
			Defaults.CrLfBytes = new byte[2];
			Defaults.CrLfBytes[0] = 13;
			Defaults.CrLfBytes[1] = 10;
			Defaults.DoubleCrLfBytes = new byte[]
			{
				13,
				10,
				13,
				10
			};
			// Host information is read once when the type is first used and cached both as text
			// and as bytes.
			Defaults.HostInfo = Defaults.ContributorUri();
			Defaults.HostInfoBytes = BufferHelper.Ux(Defaults.HostInfo);
			Defaults.PlatformName = Defaults.GetPassword();
			// Any exception from loading configuration is swallowed so that the type initializer
			// itself never fails.
			try
			{
				ConfigurationSettings.GetConfig("");
			}
			catch (Exception)
			{
			}
		}
	}

	public abstract class KeyBase : Defaults, ICloneable
	{
		internal long ArticleNumber;

		internal long ByteCount;

		internal long LineCount;

		internal int Code;

		internal int Status;

		internal int Flags;

		internal XPathNode Node;

		internal int Port;

		internal int Timeout;

		internal string Host;

		internal string UserName;

		internal string Credential;

		internal int RetryCount;

		internal bool IsSecure;

		internal bool IsActive;

		internal string Header;

		internal int Index;

		internal string Reference;

		internal string Method;

		internal string Url;

		internal string ContentType;

		internal string Charset;

		internal byte[] Data;

		internal ArrayList Items;

		internal ByteBuilder Builder;

		internal bool IsModified;

		internal long q;

		internal string Title;

		internal string Summary;

		internal long Length;

		internal string Author;

		internal string Category;

		internal string Link;

		internal string Comments;

		internal string UniqueId;

		internal string Source;

		internal string Target;

		internal string Notes;

		internal string Enclosure;

		internal string PublishDate;

		internal long Size;

		internal int Count;

		internal string Description;

		internal int Progress;

		internal byte[] Buffer;

		internal EntryList Entries;

		internal int State;

		internal ByteBuffer3 InputBuffer;

		internal ByteBuffer3 OutputBuffer;

		internal EntryList Attachments;

		internal StreamAdapter Stream;

		internal string Name;

		internal long Duration;

		internal string d;

		internal bool isReady;

		internal string Y;

		internal int e;

		internal int J;

		internal string H;

		internal string M;

		internal string r;

		internal int o;

		internal string I;

		internal string c;

		internal string x;

		internal EntryList y;

		internal int OV;

		internal byte[] P;

		internal XPathNode R;

		internal int gfp;

		internal string V;

		internal int Ob;

		/// <summary>
		/// The copy is shallow: arrays, lists and buffers stay shared between the original and the
		/// clone.
		/// </summary>
		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		public override bool Equals(object p)
		{
			return base.Equals(p);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public virtual string GetText()
		{
			object text = null;
			return text as string;
		}

		public virtual void Assign(KeyBase p)
		{
		}
	}
}
