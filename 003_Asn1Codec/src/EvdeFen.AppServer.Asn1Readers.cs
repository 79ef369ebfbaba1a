/*
 * Holds a family of BER readers that share the Asn1Reader base, plus a Windows logon and
 * impersonation helper and thin wrappers over platform calls. Decoding is incremental: Decode
 * reads a tag and length header, then the content, and returns the new offset. When bytes are
 * short it leaves its state in place, so the same reader can be called again with a longer buffer.
 * Once a value is complete, OnContentDecoded lets each subclass turn the raw Data bytes into a
 * typed value. Encoding goes the other way: each subclass writes its value under ExpectedTag into
 * a BerCodec, which GetNode and GetBytes wrap.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace Asn1Codec
{
	internal sealed partial class ImpersonationHelper
	{
		internal sealed class ImpersonationState
		{
			internal IErrorSink Identity;

			internal ImpersonationState()
			{
			}
		}

		internal const int LogonTypeInteractive = 2;
		internal const int LogonTypeNetwork = 3;
		internal const int LogonProviderDefault = 0;
		/// <summary>
		/// Logon token from LogonUser, or IntPtr.Zero when none is held; RevertImpersonation closes
		/// it and resets it to zero.
		/// </summary>
		private IntPtr token;
		[DllImport("advapi32.dll", EntryPoint = "DuplicateToken", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool DuplicateToken(IntPtr p0, int p1, out IntPtr p2);
		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto)]
		internal static extern bool CloseHandle(IntPtr p0);
		[DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
		public static extern bool LogonUser(string p0, string p1, string p2, int p3, int p4, out IntPtr p5);
		/// <summary>
		/// Reverts any active impersonation and closes the token, so a helper that is never
		/// reverted explicitly still releases its handle on finalization.
		/// </summary>
		~ImpersonationHelper()
		{
			RevertImpersonation();
		}

		/// <summary>
		/// Releases any earlier impersonation and token first, so calling it twice does not leak
		/// the first token. The name may carry a domain before a backslash, and b is the password.
		/// </summary>
		internal void LogonAndImpersonate(string a, string b)
		{
			RevertImpersonation();
			IComparable comparable = "";
			// num is -1 when the name has no backslash, and the domain then stays empty. For
			// "CORP\alice" the backslash is at index 4, so the domain is the text before it and
			// the user is the text after it.
			int num = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(a, "\\", 305, 'Ě');
			bool flag = num > -1;
			if (flag)
			{
				comparable = ZipEntry.ExtractSubstring<string>(a, 0, num, 151, '«');
				a = PaddedBlock.SliceFrom<string>(a, num + 1, 'Ȕ', 591);
			}
			// The returned bool is not used; success is judged by the token that comes back. The
			// literals 3 and 0 match LogonTypeNetwork and LogonProviderDefault.
			LogonUser(a, (string)comparable, b, 3, 0, out token);
			// When the token test against IntPtr.Zero holds, an exception is thrown before any
			// impersonation begins.
			flag = XPathEntry.IsSameHandle(token, IntPtr.Zero, 'ϭ', 1011);
			if (flag)
			{
				throw new nsoftware.Sys.Internal.Public.CSystemException();
			}
			ImpersonationHelper helper = this;
			// The context is kept so that RevertImpersonation can undo the impersonation later.
			object obj = WindowsIdentity.Impersonate(token);
			helper.u.I = (obj as WindowsImpersonationContext);
		}

		/// <summary>
		/// Can be called any number of times. It undoes and clears any stored context, closes the
		/// token when its comparison with IntPtr.Zero holds, and always leaves token at zero.
		/// </summary>
		internal void RevertImpersonation()
		{
			bool flag = u.I != null;
			if (flag)
			{
				IntStack.UndoImpersonation<WindowsImpersonationContext>(u.I, 'ʵ', 'ʅ');
			}
			ImpersonationHelper helper = this;
			object obj = null;
			helper.u.I = (WindowsImpersonationContext)obj;
			flag = KeyRing2.CompareHandles(token, IntPtr.Zero, 'ĕ', 275);
			if (flag)
			{
				CloseHandle(token);
			}
			token = IntPtr.Zero;
		}

		public ImpersonationHelper()
		{
			this.u = new BlockCipherTransform.Placeholder();
			this.token = IntPtr.Zero;
		}

		internal static string ReadEffectiveDate(IntPtr a, int b, int f)
		{
			// A result that is not a string comes back as null.
			IEnumerable enumerable = nsoftware.Sys.Internal.Public.CertLib.GetEffectiveDate(a);
			return enumerable as string;
		}
	}
}
namespace Asn1Codec
{
	/// <summary>
	/// Base reader for one BER value. HasHeader and IsComplete record progress between Decode calls
	/// on a growing buffer, and Data holds the content bytes in both directions.
	/// </summary>
	internal class Asn1Reader
	{
		public const int MismatchErrorCode = 222;
		internal int HeaderSize;
		internal bool HasDefinedLength;
		internal IBlockHandler Handler;
		internal bool IsEndOfContents;
		internal bool IsExpectingContent;
		internal bool IsDone;
		internal bool IsTagged;
		internal bool IsOptional;
		public void SetTag(int a)
		{
			this.ExpectedTag = a;
		}

		/// <summary>
		/// IsDefinite decides whether Decode checks the tag it read against ExpectedTag.
		/// </summary>
		public void SetDefinite(bool a)
		{
			this.IsDefinite = a;
		}

		public void SetIsValid(bool a)
		{
			this.IsValid = a;
		}

		public bool ReadIsValid()
		{
			bool flag = this.IsValid;
			return flag;
		}

		public virtual void Encode(BerCodec a)
		{
			a.WriteContent(this.Data, this.ExpectedTag);
		}

		/// <summary>
		/// Decodes a whole buffer from offset 0 and raises an error if the value did not finish,
		/// for example when the content is cut short.
		/// </summary>
		public void ReadRequired(byte[] a)
		{
			this.Decode(a, 0);
			bool flag = !this.IsComplete;
			if (flag)
			{
				throw new OpmlException(447, "No more data.");
			}
		}

		/// <summary>
		/// Returns the offset after the bytes it consumed. A value that is already complete
		/// consumes nothing. The header is read only once; if it is incomplete, the offset comes
		/// back unchanged and the next call starts the header again.
		/// </summary>
		public virtual int Decode(byte[] a, int b)
		{
			bool flag = this.IsComplete;
			int result;
			if (flag)
			{
				result = b;
			}
			else
			{
				flag = this.HasHeader;
				if (!flag)
				{
					b = this.ReadHeader(a, b);
					flag = this.HasHeader;
					if (!flag)
					{
						result = b;
						return result;
					}
					// A definite length of zero completes the value at once, with no content read
					// and no tag check, but OnContentDecoded still runs.
					flag = this.IsIndefinite || this.Length != 0;
					if (!flag)
					{
						this.IsComplete = true;
						this.OnContentDecoded();
						result = b;
						return result;
					}
					// Readers that clear IsDefinite accept any tag at this point.
					flag = this.IsDefinite;
					if (flag)
					{
						this.CheckTagMatch();
					}
				}
				b = this.DecodeContent(a, b);
				flag = this.IsComplete;
				if (flag)
				{
					this.OnContentDecoded();
				}
				result = b;
			}
			return result;
		}

		/// <summary>
		/// Indefinite-length content is rejected. Content is taken only when all Length bytes are
		/// present. Example: Length 5 at offset 2 of a 6-byte buffer leaves 4 bytes, so b is
		/// returned unchanged and the call can be repeated.
		/// </summary>
		protected internal virtual int DecodeContent(byte[] a, int b)
		{
			bool flag = this.IsIndefinite;
			if (flag)
			{
				throw new OpmlException(702, "Not implemented.");
			}
			flag = (!this.HasHeader || this.Length > a.Length - b);
			if (flag)
			{
				return b;
			}
			this.Data = PemEncodingHelper.CopySegment(a, b, this.Length);
			b += this.Length;
			this.IsComplete = true;
			return this.SkipEndOfContents(a, b);
		}

		protected internal virtual void OnContentDecoded()
		{
		}

		/// <summary>
		/// Needs at least the tag byte and the first length byte; with fewer, b is returned
		/// untouched.
		/// </summary>
		public int ReadHeader(byte[] a, int b)
		{
			bool flag = a.Length - b < 2;
			int result;
			if (flag)
			{
				result = b;
			}
			else
			{
				this.Tag = this.ReadByte(a, b++);
				int num = 1;
				// Low five bits all set mark a multi-byte tag number, which is not supported.
				flag = ((this.Tag & 31) == 31);
				if (flag)
				{
					throw new OpmlException(305, "Unsupported version.");
				}
				int num2 = this.ReadByte(a, b++);
				num++;
				// A tag of 0x00 and a length of 0x00 (bit 0x20 ignored) is an end-of-contents
				// pair. It completes the reader without setting HasHeader.
				this.IsComplete = ((this.Tag & -33) == 0 && (num2 & -33) == 0);
				flag = this.IsComplete;
				if (flag)
				{
					result = b;
				}
				else
				{
					// Long form: the low seven bits give the count of length bytes that follow,
					// and a count of zero means indefinite length.
					flag = ((num2 & 128) > 0);
					if (flag)
					{
						num2 = (num2 & -129);
						this.IsIndefinite = (num2 == 0);
						flag = this.IsIndefinite;
						if (flag)
						{
							this.HasHeader = true;
							result = b;
							return result;
						}
						// More than four length bytes cannot fit an int length.
						flag = (num2 > 4);
						if (flag)
						{
							throw new OpmlException(446, "Error decoding.");
						}
						this.Length = 0;
						// If the length bytes are not all present yet, the offset backs up over
						// the two bytes already read, so the next call re-reads the header from
						// its start.
						flag = (b + num2 > a.Length);
						if (flag)
						{
							result = b - 2;
							return result;
						}
						// Big-endian accumulation. Example: 0x82 0x01 0x2C gives a count of 2,
						// Length 0x012C = 300, and HeaderLength 4.
						for (int i = 0; i < num2; i++)
						{
							this.Length = (this.Length << 8 | this.ReadByte(a, b++));
							num++;
						}
						// Four length bytes with the top bit set overflow into a negative int.
						flag = (this.Length < 0);
						if (flag)
						{
							throw new OpmlException(446, "Error decoding.");
						}
					}
					else
					{
						// Short form: the byte itself is the length, 0 to 127.
						this.Length = num2;
					}
					this.HasHeader = true;
					this.HeaderLength = num;
					result = b;
				}
			}
			return result;
		}

		protected internal int ReadByte(byte[] a, int b)
		{
			int reference = a[b] & 255;
			return reference;
		}

		public byte[] GetBytes()
		{
			object obj = this.GetNode();
			object obj2 = ((EncodedValue)obj).v;
			return obj2 as byte[];
		}

		/// <summary>
		/// Each call encodes into a fresh BerCodec, so repeated calls do not share output.
		/// </summary>
		public EncodedValue GetNode()
		{
			object obj = new BerCodec();
			this.Encode((BerCodec)obj);
			object obj2 = ((BerCodec)obj).EncodeValue();
			return (EncodedValue)obj2;
		}

		/// <summary>
		/// Bit 0x20, the constructed flag, is masked out on both sides, so tags 0x30 and 0x10 count
		/// as equal.
		/// </summary>
		protected internal void CheckTagMatch()
		{
			int num = this.Tag & -33;
			bool flag = num != (this.ExpectedTag & -33);
			if (flag)
			{
				int num2 = Asn1Reader.MismatchErrorCode;
				object[] array = new object[4];
				array[0] = "ASN type mismatch. Expected: ";
				array[1] = this.ExpectedTag;
				array[2] = " Found: ";
				array[3] = this.Tag;
				throw new OpmlException(num2, TextValue2.JoinStrings(array, 872, '\u0379'));
			}
		}

		/// <summary>
		/// After a decode, a later Encode writes the tag that was actually read.
		/// </summary>
		public void SaveTagAsExpected()
		{
			this.ExpectedTag = this.Tag;
		}

		/// <summary>
		/// For indefinite length, two zero bytes must follow. With fewer than two bytes left, it
		/// returns b and leaves IsComplete unchanged; any other pair raises an error. For definite
		/// length, it only marks the value complete.
		/// </summary>
		public int SkipEndOfContents(byte[] a, int b)
		{
			bool flag = this.IsIndefinite;
			int result;
			if (flag)
			{
				flag = (b + 1 >= a.Length);
				if (flag)
				{
					result = b;
					return result;
				}
				flag = (this.ReadByte(a, b) != 0 || this.ReadByte(a, b + 1) != 0);
				if (!flag)
				{
					b += 2;
				}
				else
				{
					throw new OpmlException(446, "Error decoding.");
				}
			}
			this.IsComplete = true;
			result = b;
			return result;
		}

		internal int ExpectedTag = 5;
		internal byte[] Data = new byte[0];
		internal bool IsDefinite = true;
		internal bool IsValid = true;
		internal int HeaderLength = 0;
		internal int Tag = 0;
		internal int Length = 0;
		internal bool IsIndefinite = false;
		internal bool HasHeader = false;
		internal bool IsComplete = false;
		public Asn1Reader()
		{
		}

		internal static long TicksFromSpan(ref TimeSpan a, int b, int h)
		{
			return a.Ticks;
		}
	}
}
namespace Asn1Codec
{
	/// <summary>
	/// Accepts any tag, because IsDefinite is false, and then adopts the tag it read, so
	/// re-encoding reproduces it.
	/// </summary>
	internal sealed class Asn1DeferredReader : Asn1Reader
	{
		public Asn1DeferredReader()
		{
			base.IsDefinite = false;
		}

		protected internal override void OnContentDecoded()
		{
			this.SaveTagAsExpected();
		}
	}
}
namespace Asn1Codec
{
	internal class Asn1DateTimeReader : Asn1Reader
	{
		public Asn1DateTimeReader()
		{
		}

		/// <summary>
		/// Parses a as exact format b under provider h; text that does not match raises
		/// FormatException.
		/// </summary>
		internal static DateTime ParseDateTime<T0, T1, T2>(T2 a, T0 b, T1 h, char n, char p) where T0 : class where T1 : IFormatProvider where T2 : class
		{
			return DateTime.ParseExact((string)(object)a, (string)(object)b, (IFormatProvider)h);
		}

		internal static nsoftware.Sys.Internal.Public.servent LookupService<T0, T1>(T1 a, T0 b, char h, char n) where T0 : class where T1 : class
		{
			return nsoftware.Sys.Internal.Public.Ws2_32.GetServiceByName((string)(object)a, (string)(object)b);
		}

		internal sealed class ServiceRecord
		{
			internal EntryList Record;
			internal string ServiceName;
			internal PathNode Details;

			internal ServiceRecord()
			{
			}
		}
	}
}
namespace Asn1Codec
{
	internal sealed class Asn1NullReader : Asn1Reader
	{
		public Asn1NullReader()
		{
			this.ExpectedTag = 5;
		}

		public override void Encode(BerCodec a)
		{
			a.WriteTagOnly(this.ExpectedTag);
		}

		/// <summary>
		/// Zero-length NULLs are completed in Decode before this runs, so a NULL with content fails
		/// here.
		/// </summary>
		protected internal override int DecodeContent(byte[] a, int b)
		{
			bool flag = this.Length != 0;
			if (flag)
			{
				throw new OpmlException(446, "Error decoding: malformed NULL.");
			}
			return b;
		}
	}
}
namespace Asn1Codec
{
	internal class Asn1IntegerReader : Asn1Reader
	{
		private const int MaxLength = 4;
		internal int IntegerValue;
		public Asn1IntegerReader()
		{
			this.ExpectedTag = 2;
		}

		public override void Encode(BerCodec a)
		{
			a.WriteInt32WithTag(this.IntegerValue, this.ExpectedTag);
		}

		/// <summary>
		/// Reads 1 to 4 content bytes as a big-endian two's-complement int. The value starts at -1
		/// when the first byte's top bit is set, which extends the sign. Example: FF 7F gives -1,
		/// then (-1&lt;&lt;8)|0x7F = -129.
		/// </summary>
		protected internal override void OnContentDecoded()
		{
			bool flag = this.Length > 4 || this.Length < 1 || this.Data.Length < this.Length;
			if (flag)
			{
				throw new OpmlException(446, "Error decoding.");
			}
			this.IntegerValue = (((this.Data[0] & 128) != 0) ? -1 : 0);
			for (int i = 0; i < this.Length; i++)
			{
				this.IntegerValue = (this.IntegerValue << 8 | (int)(this.Data[i] & 255));
			}
		}
	}
}
namespace Asn1Codec
{
	internal class Asn1StatusWriter : Asn1Reader
	{
		public BigNumber2 CreateNode()
		{
			object obj = new BigNumber2(1, base.Data);
			return (BigNumber2)obj;
		}

		public Asn1StatusWriter()
		{
			this.ExpectedTag = 2;
		}

		/// <summary>
		/// Writes the raw content bytes under tag 2, with no integer conversion.
		/// </summary>
		public override void Encode(BerCodec a)
		{
			a.WriteContent(base.Data, this.ExpectedTag);
		}

		internal static void ReportStatus<T0, T1>(T0 a, int b, T1 h, char j, short n) where T0 : HttpWorkerRequest where T1 : class
		{
			a.SendStatus(b, (string)(object)h);
		}
	}
}
namespace Asn1Codec
{
	internal class Asn1ObjectIdReader : Asn1Reader
	{
		internal string ObjectId;
		public Asn1ObjectIdReader()
		{
			this.ExpectedTag = 6;
		}

		public override void Encode(BerCodec a)
		{
			a.WriteObjectIdWithTag(this.ObjectId, this.ExpectedTag);
		}

		protected internal override void OnContentDecoded()
		{
			this.ObjectId = Asn1ObjectIdReader.FormatObjectId(this.DecodeSubidentifiers());
		}

		/// <summary>
		/// Each subidentifier is base-128, and a set high bit means another byte follows. Values
		/// are stored from slot 1, so the first one can be split into two arcs in slots 0 and 1.
		/// Example: 2A 86 48 gives 42 and (6&lt;&lt;7)+0x48 = 840, which yields arcs 1, 2 and 840.
		/// </summary>
		private int[] DecodeSubidentifiers()
		{
			int count = 1;
			int[] srcArray = new int[255];
			bool flag = this.Length == 0;
			if (flag)
			{
				throw new OpmlException(446, "Error decoding.");
			}
			int index = 0;
			int remaining = this.Length;
			while (remaining > 0)
			{
				int value = 0;
				int current;
				do
				{
					flag = index >= this.Length || index >= this.Data.Length;
					if (flag)
					{
						throw new OpmlException(446, "Error decoding.");
					}
					current = this.Data[index++] & 255;
					// The bits that the next seven-bit shift would push out must be clear, so a
					// subidentifier cannot overflow.
					flag = (value & 4261412864L) != 0L;
					if (flag)
					{
						throw new OpmlException(446, "Error decoding: subidentifier too loong.");
					}
					value = (value << 7) + (current & -129);
					remaining--;
				}
				while ((current & 128) != 0);
				// Slot 0 is reserved, so at most 254 subidentifiers are stored.
				flag = count == 255;
				if (flag)
				{
					throw new OpmlException(446, TemplateFormatter.X<object, object, object>("Error decoding: MaxObjID value (", 255, ") has been reached.", 821, 842));
				}
				srcArray[count++] = value;
			}
			int[] array = new int[count];
			ArrayCopier.F(srcArray, 0, array, 0, count);
			// The first encoded value packs two arcs as first*40 + second.
			int first = array[1];
			array[0] = first / 40;
			array[1] = first % 40;
			return array;
		}

		/// <summary>
		/// Writes each arc masked to 32 bits, so it prints as an unsigned number, and joins the
		/// arcs with dots.
		/// </summary>
		private static string FormatObjectId(int[] a)
		{
			StringBuilder builder = new StringBuilder();
			int num = a.Length;
			int num2 = 0;
			while (num2 < num)
			{
				OutputWriter.F<StringBuilder>(builder, 4294967295L & (long)a[num2], 634, 624);
				if (num2 < num - 1)
				{
					CharAppender.D<StringBuilder>(builder, '.', '{', 27);
				}
				num2++;
			}
			return builder.ToString();
		}
	}
}
namespace Asn1Codec
{
	internal sealed class Asn1TextReader : Asn1Reader
	{
		internal string Text = "";
		public Asn1TextReader()
		{
			this.ExpectedTag = 19;
		}

		public Asn1TextReader(string a)
		{
			this.ExpectedTag = 19;
			this.Text = a;
		}

		public override void Encode(BerCodec a)
		{
			a.WriteContent(PemEncodingHelper.EncodeDefault(this.Text), this.ExpectedTag);
		}

		protected internal override void OnContentDecoded()
		{
			this.Text = PemEncodingHelper.DecodeDefaultText(this.Data);
		}

		internal static int ReadStreamSizes<T0>(T0 a, ref nsoftware.Sys.Internal.Public.SecPkgContext_StreamSizes b, int h, int j) where T0 : nsoftware.Sys.Internal.Public.SecHandle
		{
			return nsoftware.Sys.Internal.Public.SSLSockFilter.QueryContextAttributes((nsoftware.Sys.Internal.Public.SecHandle)a, ref b);
		}
	}
}
namespace Asn1Codec
{
	/// <summary>
	/// IsDefinite is false, so both UTCTime (23) and GeneralizedTime (24) are accepted.
	/// OnContentDecoded keeps the tag it read, so the value is re-encoded in the same form.
	/// </summary>
	internal sealed class Asn1UtcTimeReader : Asn1Reader
	{
		internal string Timestamp = "";
		public Asn1UtcTimeReader()
		{
			this.ExpectedTag = 23;
			this.SetDefinite(false);
		}

		public Asn1UtcTimeReader(string a)
		{
			this.ExpectedTag = 23;
			this.Timestamp = a;
			this.SetDefinite(false);
		}

		/// <summary>
		/// A 13-character result (twelve digits plus Z) keeps tag 23; the four-digit-year form
		/// switches to tag 24.
		/// </summary>
		public void UpdateTimestamp()
		{
			this.Timestamp = Asn1UtcTimeReader.FormatCurrentTime();
			bool flag = !(StringLengthHelper.LengthOf<string>(this.Timestamp, 184, 155) == 13);
			if (!flag)
			{
				this.ExpectedTag = 23;
			}
			else
			{
				this.ExpectedTag = 24;
			}
		}

		/// <summary>
		/// Years from 2050 on use the four-digit year format, and earlier years use two digits;
		/// both end in Z.
		/// </summary>
		private static string FormatCurrentTime()
		{
			object shortForm = AtomFeed.ConcatValues<string, string>(EntityTypeWithNavigation.ReadTimestamp('ί', 995).ToString("yyMMddHHmmss", (IFormatProvider)ConnectionSettings.GetInvariantFormat(507, 'Ǹ')), "Z", 738, 731);
			IConvertible longForm = AtomFeed.ConcatValues<string, string>(EntityTypeWithNavigation.ReadTimestamp('ɳ', 575).ToString("yyyyMMddHHmmss", (IFormatProvider)ConnectionSettings.GetInvariantFormat(783, '̌')), "Z", 425, 400);
			IConvertible reference;
			bool flag = EntityTypeWithNavigation.ReadTimestamp('ʋ', 711).Year >= 2050;
			if (!flag)
			{
				reference = (shortForm as string);
			}
			else
			{
				reference = (longForm as string);
			}
			return reference as string;
		}

		public override void Encode(BerCodec a)
		{
			a.WriteContent(PemEncodingHelper.EncodeDefault(this.Timestamp), this.ExpectedTag);
		}

		protected internal override void OnContentDecoded()
		{
			this.Timestamp = PemEncodingHelper.DecodeDefaultText(this.Data);
			this.ExpectedTag = this.Tag;
		}

		internal static object GetSocketOptionValue<T0>(T0 a, SocketOptionLevel b, SocketOptionName h, int j, char n) where T0 : Socket
		{
			return a.GetSocketOption(b, h);
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct DecodedTag
		{
			internal int Number;
			internal bool IsConstructed;
			internal ByteBuffer3 Class;
			internal IRequestHandler Content;
		}
	}
}
namespace Asn1Codec
{
	internal class Asn1BytesReader : Asn1Reader
	{
		public Asn1BytesReader()
		{
			this.ExpectedTag = 4;
		}

		public Asn1BytesReader(byte[] a)
		{
			this.ExpectedTag = 4;
			this.Data = a;
		}

		public override void Encode(BerCodec a)
		{
			a.WriteContent(this.Data, this.ExpectedTag);
		}
	}
}
namespace Asn1Codec
{
	/// <summary>
	/// Inherits the byte-copy behaviour and only changes the tag to 22.
	/// </summary>
	internal sealed class Asn1IA5Reader : Asn1BytesReader
	{
		public Asn1IA5Reader()
		{
			this.ExpectedTag = 22;
		}
	}
}
namespace Asn1Codec
{
	internal sealed partial class Asn1DigestReader : Asn1Reader
	{
		public Asn1DigestReader()
		{
			this.ExpectedTag = 12;
		}

		public Asn1DigestReader(byte[] a)
		{
			this.ExpectedTag = 12;
			this.Data = a;
		}

		public override void Encode(BerCodec a)
		{
			a.WriteContent(this.Data, this.ExpectedTag);
		}

		internal static byte[] ComputeDigest<T0>(T0 a, byte[] b, int h, int j) where T0 : HashAlgorithm
		{
			return a.ComputeHash(b);
		}

		internal static void RenewDhcpLease<T0>(T0 a, bool b, char h, char j) where T0 : class
		{
			nsoftware.Sys.Internal.Public.SystemIPHlpAPI.DHCPReleaseRenew((string)(object)a, b);
		}
	}
}
namespace Asn1Codec
{
	internal sealed partial class Asn1IPAddressReader : Asn1Reader
	{
		public Asn1IPAddressReader()
		{
			this.ExpectedTag = 3;
		}

		public Asn1IPAddressReader(byte[] a)
		{
			this.ExpectedTag = 3;
			this.Data = a;
		}

		/// <summary>
		/// Data is written through the bit-string encoder rather than as plain content.
		/// </summary>
		public override void Encode(BerCodec a)
		{
			a.WriteBitStringWithTag(this.Data, this.ExpectedTag);
		}

		internal static long GetAddressValue<T0>(T0 a, short b, short j) where T0 : IPAddress
		{
			// IPAddress.Address raises SocketException for IPv6 addresses.
			return a.Address;
		}

		/// <summary>
		/// b is the pending-connection backlog passed to Socket.Listen.
		/// </summary>
		internal static void StartListening<T0>(T0 a, int b, char j, short n) where T0 : Socket
		{
			a.Listen(b);
		}
	}
}
