/*
 * Base for OpenPGP packets and subpackets. It keeps the encoded body, the tag and critical flag in
 * tagState, and a state value that keeps the body and the parsed fields in step. State 1 means
 * fields changed, so GetRoot rebuilds the body with WriteBody. State 2 means raw bytes arrived
 * through Append, so ReadPacket parses them once with ParseBody. Either step returns state to 0.
 * Parsing reads at the Position cursor through helpers checked by EnsureAvailable, while the
 * static Write helpers and length codecs build encodings.
 */
using System;
using static MelmeTro.Formatters.json_max;
using Asn1Codec;

namespace Asn1Codec
{
	internal class OpenPgpPacket : KeyBase
	{
		protected internal const int ModeNone = 0;

		protected internal const int ModePartialLast = 254;

		protected internal const int ByteMask = 255;

		private const int StateIdle = 0;

		private const int StateDirty = 1;

		private const int StateParsed = 2;

		protected internal ByteBuffer3 Builder;

		protected internal int Position;

		private bool enabled;

		private ByteBuffer3 body;

		/// <summary>
		/// Takes the values of StateIdle, StateDirty and StateParsed: 0 means in step, 1 means the
		/// body is stale, 2 means the fields are stale.
		/// </summary>
		private int state;

		private bool isSubpacket;

		/// <summary>
		/// Position holds the packet tag or subpacket type, and IsComplete holds the subpacket
		/// critical flag.
		/// </summary>
		private MaxState tagState;

		internal IPacketWriter Downstream;

		internal int PacketTag;

		internal int Length;

		internal bool IsPartial;

		internal ByteBuffer3 Sink;

		internal int Mode;

		internal byte HeaderByte;

		internal ByteBuffer3 Scratch;

		internal int Offset;

		internal int Marker;

		internal EntryList Children;

		internal ByteBuffer3 Staging;

		internal int Counter;

		internal int Index;

		internal ByteBuffer3 Payload;

		public OpenPgpPacket()
		{
			tagState = new MaxState();
			Builder = new ByteBuffer3();
			this.body = new ByteBuffer3();
			enabled = true;
			int num = 0;
			tagState.Position = num;
			this.body.l();
			state = 0;
			Position = 0;
			isSubpacket = false;
			bool flag = false;
			tagState.IsComplete = flag;
		}

		/// <summary>
		/// Stores the tag, not a length, and sets state 1 so the body is rebuilt.
		/// </summary>
		public void SetLength(int tag)
		{
			OpenPgpPacket obj = this;
			obj.tagState.Position = tag;
			state = 1;
		}

		public void SetLengthAndFlag(int tag, bool critical)
		{
			OpenPgpPacket obj = this;
			obj.tagState.IsComplete = critical;
			isSubpacket = true;
			SetLength(tag);
		}

		/// <summary>
		/// Rebuilds the body only in state 1, so repeated calls reuse it until a field changes.
		/// </summary>
		public byte[] GetRoot()
		{
			object obj;
			bool num = !this.GetDivFlag();
			if (!num)
			{
				this.body.l();
				WriteBody(this.body);
				ClearState();
			}
			obj = this.body.r();
			return obj as byte[];
		}

		public int GetLength()
		{
			this.GetRoot();
			return this.body.Q();
		}

		/// <summary>
		/// Sets state 2 so the next ReadPacket parses the given bytes.
		/// </summary>
		public void Append(byte[] data, int count)
		{
			this.body.B(data, count);
			this.MarkComplete();
		}

		public bool IsEnabled()
		{
			return enabled;
		}

		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		public int GetTag()
		{
			return tagState.Position;
		}

		public bool HasSubpacketFlag()
		{
			return isSubpacket;
		}

		public bool IsCritical()
		{
			return tagState.IsComplete;
		}

		public virtual bool CanStream()
		{
			return false;
		}

		public void Reset()
		{
			this.body.l();
			ClearState();
			ResetPosition();
		}

		protected internal virtual void ParseBody()
		{
		}

		protected internal virtual void WriteBody(ByteBuffer3 target)
		{
		}

		protected internal void ReadPacket()
		{
			bool num = !IsComplete();
			if (!num)
			{
				ResetPosition();
				ParseBody();
				ClearState();
			}
		}

		protected internal void StartReading()
		{
			this.body.l();
			state = 1;
		}

		protected internal void MarkComplete()
		{
			state = 2;
		}

		protected internal void ClearState()
		{
			state = 0;
		}

		protected internal bool GetDivFlag()
		{
			return state == 1;
		}

		protected internal bool IsComplete()
		{
			return state == 2;
		}

		protected internal int GetPosition()
		{
			return Position;
		}

		protected internal void ResetPosition()
		{
			Position = 0;
		}

		protected internal bool HasMoreData()
		{
			return Position < this.body.Q();
		}

		/// <summary>
		/// Accepts only 1 to 4 octets. A single octet is masked to 0..255, and longer values come
		/// from CryptoHelper4.ComputeChecksumValue.
		/// </summary>
		protected internal int ReadOctets(int count)
		{
			bool num = count >= 1 && !(count > 4);
			if (!num)
			{
				throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
			}
			this.EnsureAvailable(count);
			int value = count == 1 ? this.body.r()[Position] & 255 : CryptoHelper4.ComputeChecksumValue(this.body.r(), Position, count);
			Position += count;
			return value;
		}

		protected internal static void WriteNumber(ByteBuffer3 target, int value, int count)
		{
			bool num = count >= 1 && !(count > 4);
			if (!num)
			{
				throw new OpmlException(106, CryptoHelper4.GetErrorMessage(106));
			}
			num = !(count == 1);
			if (!num)
			{
				target.P((byte)(value & 255));
			}
			else
			{
				CryptoHelper4.AppendLongBytes(target, (long)value, count);
			}
		}

		/// <summary>
		/// Stored as 4 octets of seconds and returned in milliseconds. WriteTimestamp divides by
		/// 1000, so 1500 ms is written as 1 and read back as 1000.
		/// </summary>
		protected internal long ReadTimestamp()
		{
			this.EnsureAvailable(4);
			long num = CryptoHelper4.ComputeChecksumValue(this.body.r(), Position, 4);
			Position += 4;
			return num * 1000L;
		}

		protected internal static void WriteTimestamp(ByteBuffer3 target, long milliseconds)
		{
			WriteNumber(target, (int)(milliseconds / 1000L), 4);
		}

		protected internal void ReadMpiTrimmed(ByteBuffer3 target)
		{
			this.ReadMpi(target, true);
		}

		/// <summary>
		/// Reads a 2-octet bit count and then (bits + 7) / 8 octets, so 1023 bits means 128 octets
		/// and 9 bits means 2. Trimming drops leading zero octets only from the copy; Position
		/// still moves past all of them.
		/// </summary>
		protected internal void ReadMpi(ByteBuffer3 target, bool trim)
		{
			this.EnsureAvailable(2);
			int num = (this.ReadOctets(2) + 7) / 8;
			this.EnsureAvailable(num);
			object obj = new ByteBuffer3();
			((ByteBuffer3)obj).B(this.body.hs(Position), num);
			bool num2 = trim && (obj as ByteBuffer3).Q() > 0 && (obj as ByteBuffer3).r()[0] == 0;
			while (num2)
			{
				(obj as ByteBuffer3).hw(1);
				num2 = trim && (obj as ByteBuffer3).Q() > 0 && (obj as ByteBuffer3).r()[0] == 0;
			}
			target.S(((ByteBuffer3)obj).r(), (obj as ByteBuffer3).Q());
			Position += num;
		}

		/// <summary>
		/// Writes only the 2-octet bit length. Starting from count * 8, one is subtracted for each
		/// bit tested before IsBitSet first holds. If that happens at bit 2 of the second of two
		/// octets, bits = 16 - 8 - 5 = 3; data with no set bit gives 0.
		/// </summary>
		protected internal static void WriteMpiBits(ByteBuffer3 target, byte[] data, int count)
		{
			bool num = data == null;
			if (num)
			{
				throw new OpmlException(106, CryptoHelper4.GetErrorMessage(106));
			}
			int bits = count * 8;
			int index = 0;
			int bit = -1;
			while (bit < 0 && index < count)
			{
				bit = 7;
				while (bit >= 0)
				{
					num = CryptoHelper4.IsBitSet(data[index], bit);
					if (num)
					{
						break;
					}
					bit--;
					bits--;
				}
				index++;
			}
			WriteNumber(target, bits, 2);
		}

		/// <summary>
		/// Writes the same bit length, then the octets from the first one with a set bit. With no
		/// set bit, index ends at count and no octets follow.
		/// </summary>
		protected internal static void WriteMpiWithBytes(ByteBuffer3 target, byte[] data, int count)
		{
			bool num = data == null;
			if (num)
			{
				throw new OpmlException(106, CryptoHelper4.GetErrorMessage(106));
			}
			int bits = count * 8;
			int index = 0;
			int bit = -1;
			while (bit < 0 && index < count)
			{
				bit = 7;
				while (bit >= 0)
				{
					num = CryptoHelper4.IsBitSet(data[index], bit);
					if (num)
					{
						break;
					}
					bit--;
					bits--;
				}
				index++;
			}
			WriteNumber(target, bits, 2);
			// When a set bit was found, index is one past the octet that holds it, so it steps back
			// to start the copy at that octet.
			index -= bit >= 0 ? 1 : 0;
			target.h(BufferHelper.F(data, index, count - index));
		}

		/// <summary>
		/// A negative count means everything left in the body.
		/// </summary>
		protected internal void ReadBytesTo(ByteBuffer3 target, int count)
		{
			bool num = count >= 0;
			if (!num)
			{
				count = this.body.Q() - Position;
			}
			this.EnsureAvailable(count);
			target.S(this.body.hs(Position), count);
			Position += count;
		}

		protected internal void CopyBytesTo(ByteBuffer3 target, int count)
		{
			bool num = count >= 0;
			if (!num)
			{
				count = this.body.Q() - Position;
			}
			this.EnsureAvailable(count);
			CryptoHelper4.AppendEncodedBytes(target, this.body.r(), Position, count);
			Position += count;
		}

		protected internal static void WriteString(ByteBuffer3 target, string text)
		{
			CryptoHelper4.AppendEncodedString(target, text);
		}

		protected internal void ReadKeyId(ByteBuffer3 target)
		{
			ReadBytesTo(target, 8);
		}

		protected internal static void WriteKeyId(ByteBuffer3 target, byte[] keyId, int count)
		{
			bool num = keyId != null && count == 8;
			if (!num)
			{
				throw new OpmlException(106, CryptoHelper4.GetErrorMessage(106));
			}
			target.S(keyId, count);
		}

		/// <summary>
		/// Needs 2 octets present, then advances Position by the value s2k.l returns for the body
		/// at Position.
		/// </summary>
		protected internal void ReadSubpacket(S2k s2k)
		{
			this.EnsureAvailable(2);
			Position += s2k.l(this.body.r(), Position);
		}

		protected internal static void WriteSubpacket(ByteBuffer3 target, S2k s2k)
		{
			bool num = s2k == null;
			if (!num)
			{
				s2k.l(target);
				return;
			}
			throw new OpmlException(106, CryptoHelper4.GetErrorMessage(106));
		}

		/// <summary>
		/// Every read helper calls this, so reading past the body throws 105.
		/// </summary>
		protected internal void EnsureAvailable(int count)
		{
			bool num = Position + count <= this.body.Q();
			if (!num)
			{
				throw new OpmlException(105, CryptoHelper4.GetErrorMessage(105));
			}
		}

		/// <summary>
		/// A null list writes nothing. With brief set each item goes through ConvertToString,
		/// otherwise through ToDescription, one item per line.
		/// </summary>
		public static void WriteList(ByteBuffer3 target, EntryList items, bool brief)
		{
			int num = 0;
			while (items != null && num < items.GetCount())
			{
				KeyBase item = (OpenPgpPacket)items.PeekItem(num);
				target.l(brief ? ValueHelper2.ConvertToString<object>(item, 'ŧ', 324) : ((OpenPgpPacket)item).ToDescription());
				target.l("\r\n");
				num++;
			}
		}

		/// <summary>
		/// First bytes 224 to 254 mark a partial length; 255 is left to the four-octet form.
		/// </summary>
		public static bool IsPartialLength(byte value)
		{
			int num = value & 0xFF;
			return num > 223 && num < 255;
		}

		/// <summary>
		/// With sizeOnly set, this returns how many bytes follow data[0]; otherwise it returns the
		/// length. Partial: 1 &lt;&lt; (low five bits), so 241 gives 131072. Two-octet: ((b0 - 192)
		/// &lt;&lt; 8) + b1 + 192, so 0xC5 0x10 gives 1280 + 16 + 192 = 1488. 255: the four
		/// following octets. Below 192: the byte itself. Old format reads the low two bits as
		/// length type: 0, 1 and 2 mean 1, 2 and 4 octets, and 3 gives -1.
		/// </summary>
		public static int DecodeLength(byte[] data, bool newFormat, bool sizeOnly)
		{
			int num = data[0] & 0xFF;
			int result;
			if (newFormat)
			{
				if (IsPartialLength(data[0]))
				{
					result = sizeOnly ? 0 : (1 << (num & 0x1F));
				}
				else if (num >= 192 && num <= 223)
				{
					result = sizeOnly ? 1 : (((num - 192) << 8) + (data[1] & 0xFF) + 192);
				}
				else if (num == 255)
				{
					result = sizeOnly ? 4 : CryptoHelper4.ComputeChecksumValue(data, 1, 4);
				}
				else
				{
					result = sizeOnly ? 0 : num;
				}
			}
			else
			{
				int num3 = data[0] & 0xFF & 3;
				if (num3 < 3)
				{
					num3 += (num3 == 2) ? 2 : 1;
					result = sizeOnly ? num3 : CryptoHelper4.ComputeChecksumValue(data, 1, num3);
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// A partial length of 131072 or more writes the single byte 241, which always means
		/// exactly 131072. Otherwise one octet is used up to 191 and two octets up to 8383; for
		/// example, 1000 gives 195, 40, since 808 = 3 * 256 + 40. Above that, 255 is written with
		/// four octets.
		/// </summary>
		public static void WriteLength(ByteBuffer3 target, int length, bool partial)
		{
			bool num = !partial || length < 131072;
			if (!num)
			{
				target.P((byte)241);
			}
			else if (length > 8383)
			{
				target.P((byte)255);
				CryptoHelper4.AppendLongBytes(target, (long)length, 4);
			}
			else if (length >= 192)
			{
				int rest = length - 192;
				target.P((byte)((rest >> 8) + 192));
				target.P((byte)(rest & 255));
			}
			else
			{
				target.P((byte)(length & 255));
			}
		}

		protected internal static void WriteNamedList(string name, EntryList items, ByteBuffer3 target)
		{
			bool num = items == null || !(items.GetCount() > 0);
			if (!num)
			{
				target.l("\r\n\t");
				target.l(name);
				target.l(": ");
				for (int index = 0; index < items.GetCount(); index++)
				{
					object item = (OpenPgpPacket)items.PeekItem(index);
					target.l("\r\n\t\t");
					target.l(ValueHelper2.ConvertToString<object>(item as OpenPgpPacket, 'ȶ', 533));
				}
			}
		}

		/// <summary>
		/// Builder is shared, so a subclass ToString can keep appending after this call. The length
		/// shown comes from GetRoot, which first rebuilds a stale body.
		/// </summary>
		public string ToDescription()
		{
			object copy = new ByteBuffer3();
			((ByteBuffer3)copy).B(this.GetRoot(), GetLength());
			Builder.l();
			Builder.x(isSubpacket ? "subpacket type:\t" : "packet tag:\t");
			Builder.d(tagState.Position);
			Builder.l(",\t");
			if (isSubpacket)
			{
				Builder.l("critical:\t");
				Builder.l(tagState.IsComplete ? "True" : "False");
				Builder.l(",\t");
			}
			Builder.l(isSubpacket ? CryptoHelper4.GetSubpacketTypeName(tagState.Position) : CryptoHelper4.GetPacketTypeName(tagState.Position));
			Builder.l(",\tlen: ");
			Builder.d(((ByteBuffer3)copy).Q());
			return Builder.o();
		}

		public override string ToString()
		{
			return ToDescription();
		}
	}
}
