/*
 * Gives ASN.1 BER element types: each BerReader subclass sets expectedTag in its constructor,
 * serializes itself through BerCodec in WriteTo, and, where it overrides OnContentRead, turns the
 * raw content bytes read by the base class into a typed Value. Asn1SetCodec reads its members one
 * after another and can stop partway when input runs out, picking up the unfinished member on the
 * next ReadContent call. ByteArrayMap is a pair of linear lookup tables keyed by byte-array
 * content, and ArticleInfo is a plain holder of article header fields.
 */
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
	internal partial class AsnIntegerEncoder : BerReader
	{
		private const int MaxLength = 4;

		internal int Value;

		public AsnIntegerEncoder()
		{
			this.expectedTag = 2;
		}

		public override void WriteTo(BerCodec c)
		{
			c.WriteTaggedInteger(this.Value, this.expectedTag);
		}

		protected internal override void OnContentRead()
		{
			bool flag;
			int num;
			// Only up to four content bytes fit the 32-bit Value; anything longer fails with code
			// 446 before any byte is used.
			flag = this.length <= 4;
			if (!flag)
			{
				throw new OpmlException(446, "Error decoding.");
			}
			// Seeding with all one bits when the first byte's top bit is set sign-extends the
			// big-endian two's-complement value. For example, content FF 7F gives -1, then
			// (-1<<8)|0xFF = -1, then (-1<<8)|0x7F = -129.
			this.Value = ((this.content[0] & 128) == 0) ? 0 : (-1);
			for (num = 0; num < this.length; num++)
			{
				this.Value = this.Value << 8 | ((int)this.content[num] & 255);
			}
		}

		internal static void SetExceptionDetails<T0, T1>(T0 c, T1 d, int f, short k) where T0 : MelmeTro.MIRORELException
			where T1 : class
		{
			c.SetDetails((string)(object)d);
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct KeyMaterial
		{
			internal ByteBuffer3 Secondary;

			internal ByteBuffer3 Primary;
		}
	}

	internal class CoderBase : BerReader
	{
		public BigNumber IsEmptyAllowed()
		{
			return new BigNumber(1, this.content);
		}

		public CoderBase()
		{
			this.expectedTag = 2;
		}

		public override void WriteTo(BerCodec c)
		{
			c.WriteTaggedRaw(this.content, this.expectedTag);
		}
	}

	internal class AsnSequenceBase : BerReader
	{
		internal string Value;

		public AsnSequenceBase()
		{
			this.expectedTag = 6;
		}

		public override void WriteTo(BerCodec c)
		{
			c.WriteTaggedObjectId(this.Value, this.expectedTag);
		}

		protected internal override void OnContentRead()
		{
			this.Value = AsnSequenceBase.FormatArcs(this.DecodeArcs());
		}

		private int[] DecodeArcs()
		{
			int num;
			// Counting starts at 1 so slot 0 stays free for the split of the first subidentifier
			// into two arcs at the end.
			int num2 = 1;
			int[] array = new int[255];
			int num3;
			int num4;
			int num5;
			int[] result;
			bool flag = this.length == 0;
			if (flag)
			{
				throw new OpmlException(446, "Error decoding.");
			}
			num3 = 0;
			num4 = this.length;
			// Each subidentifier is base-128, seven bits per byte, with the 0x80 bit set on every
			// byte except its last.
			while (num4 > 0)
			{
				num = 0;

				do
				{
					num5 = ((int)this.content[num3++] & 255);
					// The mask covers the top seven bits of num; if any is set, the next shift by
					// seven would overflow an int, so the value is rejected as too long.
					flag = (num & 4261412864L) == 0L;
					if (!flag)
					{
						throw new OpmlException(446, "Error decoding: subidentifier too loong.");
					}
					num = (num << 7) + (num5 & 127);
					num4--;
					flag = (num5 & 128) != 0;
				}
				while (flag);
				// The check runs before storing, so at most 254 subidentifiers are kept, giving a
				// result of at most 255 arcs.
				flag = num2 == 255;
				if (flag)
				{
					throw new OpmlException(446, MessageFormatter2.r<object, object, object>("Error decoding: MaxObjID value (", 255, ") has been reached.", 'ν', 'δ'));
				}
				array[num2++] = num;
			}
			result = new int[num2];
			global::System.Array.Copy(array, 0, result, 0, num2);

			// The first subidentifier holds 40 times the first arc plus the second. For example,
			// bytes 2A 86 48 give 42 and then (6<<7)+0x48 = 840; 42 splits into 1 and 2, so the
			// arcs are 1, 2, 840.
			num = result[1];
			result[0] = num / 40;

			result[1] = num % 40;

			return result;
		}

		private static string FormatArcs(int[] c)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int num = c.Length;

			int num2;
			for (num2 = 0; num2 < num; num2++)
			{
				// Each arc is passed as its unsigned value, and a '.' goes between neighbours but
				// not after the last, so {1,2,840} becomes "1.2.840".
				FileAttachment.h<StringBuilder>(stringBuilder, (long)((uint)c[num2]), 676, 727);
				if (num2 < num - 1)
				{
					CacheEntry4.I<StringBuilder>(stringBuilder, '.', 'Ĥ', 343);
				}
			}
			return stringBuilder.ToString();
		}
	}

	internal sealed class PrintableStringCodec : BerReader
	{
		internal string Value;

		public PrintableStringCodec()
		{
			this.expectedTag = 19;
			this.Value = "";
		}

		public PrintableStringCodec(string c)
		{
			this.expectedTag = 19;
			this.Value = c;
		}

		public override void WriteTo(BerCodec c)
		{
			c.WriteTaggedRaw(BufferHelper.Ux(this.Value), this.expectedTag);
		}

		protected internal override void OnContentRead()
		{
			this.Value = BufferHelper.Us(this.content);
		}

		internal static ICollection GetValues<T0>(T0 c, short d, short f) where T0 : SortedList
		{
			return c.Values;
		}

		internal sealed class TaskSettings
		{
			internal string Name;

			internal string Category;

			internal string Source;

			internal string Destination;

			internal string Format;

			internal string Key;

			internal MIRORELEngine Engine;

			internal bool IsEnabled;

			internal bool IsRunning;

			internal TaskSettings()
			{
			}
		}
	}

	internal sealed class DateField : BerReader
	{
		internal string Value = "";

		public DateField()
		{
			this.expectedTag = 23;
			// Used by both constructors; the one-argument constructor keeps tag 23 whatever the
			// length of the text passed in, until y or ToDataObject sets it again.
			this.SetRequireEnd(false);
		}

		/// <summary>The tag the time is read or written with: 23 UTCTime, 24 GeneralizedTime.</summary>
		internal int Kind
		{
			get { return this.expectedTag; }
		}

		/// <summary>The time text; set, it takes the tag its length calls for, as ToDataObject does.</summary>
		internal string y
		{
			get { return this.Value; }
			set
			{
				this.Value = value;
				this.expectedTag = value.Length != 13 ? 24 : 23;
			}
		}

		public DateField(string c)
		{
			this.expectedTag = 23;
			this.Value = c;
			this.SetRequireEnd(false);
		}

		public void ToDataObject()
		{
			this.Value = DateField.CurrentTime();
			// A 13-character text is the yyMMddHHmmss form plus 'Z' and goes out as UTCTime (23);
			// any other length is written as GeneralizedTime (24).
			bool flag = this.Value.Length != 13;
			if (!flag)
			{
				this.expectedTag = 23;
			}
			else
			{
				this.expectedTag = 24;
			}
		}

		private static string CurrentTime()
		{
			string shortTime = DateTime.UtcNow.ToString("yyMMddHHmmss", (IFormatProvider)CertificateEncoder.GetInvariantFormat(468, 'ƺ')) + "Z";
			string longTime = DateTime.UtcNow.ToString("yyyyMMddHHmmss", (IFormatProvider)CertificateEncoder.GetInvariantFormat(562, 'ɜ')) + "Z";
			// UTCTime has a two-digit year, so from 2050 on the four-digit GeneralizedTime form is
			// returned instead.
			if (DateTime.UtcNow.Year >= 2050)
			{
				return longTime;
			}
			return shortTime;
		}

		public override void WriteTo(BerCodec c)
		{
			c.WriteTaggedRaw(BufferHelper.Ux(this.Value), this.expectedTag);
		}

		protected internal override void OnContentRead()
		{
			this.Value = BufferHelper.Us(this.content);
			// The tag actually met on input is kept, so writing the value back uses the same time
			// type it was read with.
			this.expectedTag = this.tag;
		}
	}

	internal partial class AsnPrimitive : BerReader
	{
		public AsnPrimitive()
		{
			this.expectedTag = 4;
		}

		public AsnPrimitive(byte[] c)
		{
			this.expectedTag = 4;
			this.content = c;
		}

		public override void WriteTo(BerCodec c)
		{
			c.WriteTaggedRaw(this.content, this.expectedTag);
		}
	}

	internal sealed class OctetStringCodec : AsnPrimitive
	{
		public OctetStringCodec()
		{
			// Reuses AsnPrimitive's raw-content writing under tag 22 instead of 4.
			this.expectedTag = 22;
		}
	}

	internal sealed class PolicyCodec : BerReader
	{
		public PolicyCodec()
		{
			this.expectedTag = 12;
		}

		public PolicyCodec(byte[] c)
		{
			this.expectedTag = 12;
			this.content = c;
		}

		public override void WriteTo(BerCodec c)
		{
			c.WriteTaggedRaw(this.content, this.expectedTag);
		}
	}

	internal sealed class IndexOfAny2 : BerReader
	{
		public IndexOfAny2()
		{
			this.expectedTag = 3;
		}

		public IndexOfAny2(byte[] c)
		{
			this.expectedTag = 3;
			this.content = c;
		}

		public override void WriteTo(BerCodec c)
		{
			// Unlike its sibling codecs, this goes through WriteBitStringValue rather than
			// WriteTaggedRaw.
			c.WriteBitStringValue(this.content, this.expectedTag);
		}

		internal static int IndexOfAny<T0>(T0 c, char[] d, int f, char k, int n) where T0 : class
		{
			return ((string)(object)c).IndexOfAny(d, f);
		}
	}

	internal abstract class Asn1SetCodec : BerReader
	{
		public abstract override void WriteTo(BerCodec p0);

		protected internal abstract BerReader CreateItem();

		private int consumedLength;

		internal EntryList Items;

		public Asn1SetCodec()
		{
			// 49 is 0x31, the constructed SET tag.
			this.expectedTag = 49;
			this.Items = new EntryList();
		}

		public void Add(BerReader c)
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.Items, c, 973, 'ϛ');
		}

		public int CaptureTag()
		{
			return this.Items.GetCount();
		}

		public BerReader GetItem(int c)
		{
			return (BerReader)this.Items.PeekItem(c);
		}

		protected internal override int ReadContent(byte[] c, int d)
		{
			int num;
			BerReader cky;
			// ReadContent may return before the set is complete and be called again with more
			// input, so the members read so far live in Items between calls.
			while (!this.complete)
			{
				num = this.Items.GetCount();
				// An unfinished last member means the previous call ran out of input inside it;
				// reading resumes there instead of starting a new member.
				bool flag = num > 0 && !this.GetItem(num - 1).complete;
				if (flag)
				{
					cky = this.GetItem(num - 1);
				}
				else
				{
					cky = this.CreateItem();
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.Items, cky, 881, 'ͧ');
				}
				cky.SetRequireEnd(false);
				int start = d;
				d = cky.ReadFrom(c, d);
				// Bytes used by the member count toward the set's own length, which Advance
				// compares against for definite-length sets.
				this.consumedLength += d - start;

				flag = cky.complete;
				if (!flag)
				{
					// Input ended inside this member; the set stays incomplete and the member is
					// resumed next time.
					return d;
				}
				cky.CaptureTag();

				// Each member's bytes were counted toward the set's own length as they were read;
				// this only checks whether the set has ended.
				d = this.Advance(0, c, d);
			}
			return d;
		}

		protected internal int Advance(int c, byte[] d, int f)
		{
			this.consumedLength += c;
			if (this.indefinite)
			{
				// An indefinite-length set ends at two zero bytes, which are stepped over; if
				// fewer than two bytes remain, the set is left open.
				if (d.Length > f + 1 && this.ReadByte(d, f) == 0 && this.ReadByte(d, f + 1) == 0)
				{
					this.complete = true;
					f += 2;
				}
			}
			else if (this.consumedLength >= this.length)
			{
				this.complete = true;
			}
			return f;
		}

		internal static DbType GetDbType<T0>(T0 c, char d, char f) where T0 : DbParameter
		{
			return c.DbType;
		}
	}

	internal sealed class ByteArrayMap
	{
		private EntryList forwardKeys;
		private EntryList reverseKeys;
		private EntryList reverseValues;
		private MapDirective.MapTarget forwardTarget;

		public ByteArrayMap()
		{
			this.forwardTarget = new MapDirective.MapTarget();
			this.forwardKeys = new EntryList();
			EntryList entryList = new EntryList();
			this.forwardTarget.owner = entryList;
			this.reverseKeys = new EntryList();
			this.reverseValues = new EntryList();
		}

		/// <summary>
		/// Keys and values sit in parallel lists at the same index; matching is by byte content,
		/// the first equal key wins when keys repeat, and null means no key matched.
		/// </summary>
		private static byte[] FindMatch(byte[] d, EntryList e, EntryList f)
		{
			int num = 0;
			while (num < e.GetCount())
			{
				if (ByteBuilder.ContentEquals(d, (byte[])e.GetItem(num)))
				{
					return (byte[])f.GetItem(num);
				}
				num++;
			}
			return null;
		}

		internal void AddForward(byte[] d, byte[] e)
		{
			this.forwardKeys.AddItem(d);

			// Forward values are kept in the owner list of forwardTarget, which the constructor
			// fills with a new EntryList.
			this.forwardTarget.owner.AddItem(e);
		}

		internal byte[] LookupForward(byte[] d)
		{
			return ByteArrayMap.FindMatch(d, this.forwardKeys, this.forwardTarget.owner);
		}

		internal void AddReverse(byte[] d, byte[] e)
		{
			this.reverseKeys.AddItem(d);

			this.reverseValues.AddItem(e);
		}

		internal byte[] LookupReverse(byte[] d)
		{
			return ByteArrayMap.FindMatch(d, this.reverseKeys, this.reverseValues);
		}
	}

	internal sealed partial class ArticleInfo : KeyBase
	{
		private string subject;

		private string sender;

		private string date;

		private string messageId;

		private RdnSequence.NameValuePair headers;

		public long GetArticleNumber()
		{
			return this.ArticleNumber;
		}

		public string GetSubject()
		{
			return this.subject;
		}

		public string GetFrom()
		{
			return this.sender;
		}

		public string GetDivFlag()
		{
			// Returns the date text given to the constructor.
			return this.date;
		}

		public string GetMessageId()
		{
			return this.messageId;
		}

		public string GetRoot()
		{
			// The headers field's Type holds what the nine-argument constructor receives as
			// references, and its Value holds the other headers.
			return this.headers.Type;
		}

		public long GetByteCount()
		{
			return this.ByteCount;
		}

		public long GetLineCount()
		{
			return this.LineCount;
		}

		public string GetOtherHeaders()
		{
			return this.headers.Value;
		}

		public ArticleInfo()
		{
			this.ArticleNumber = 0L;
			this.subject = "";
			this.sender = "";
			this.date = "";
			this.messageId = "";
			this.headers.Type = "";
			this.ByteCount = 0L;
			this.LineCount = 0L;
			this.headers.Value = "";
		}

		public ArticleInfo(long number, string subject, string sender, string date, string messageId, string references, long byteCount, long lineCount, string otherHeaders)
		{
			this.ArticleNumber = number;
			this.subject = subject;
			this.sender = sender;
			this.date = date;
			this.messageId = messageId;
			this.headers.Type = references;
			this.ByteCount = byteCount;
			this.LineCount = lineCount;
			this.headers.Value = otherHeaders;
		}

		public override object Clone()
		{
			// MemberwiseClone makes a shallow copy, so reference-typed fields end up shared
			// between the original and the clone.
			return base.MemberwiseClone();
		}
	}
}
