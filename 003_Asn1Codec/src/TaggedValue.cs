/*
 * Models typed packet values and converts packet data to and from bytes. TaggedValue fixes its
 * value type once through InitType, and every typed getter and setter first checks that type.
 * CreateValue turns a header byte into the matching packet subclass. DecodeRange and DecodeStream
 * read a header byte, its length bytes and the body into that packet, joining partial-length
 * chunks, and add it to an EntryList. EncodeRange writes each listed packet back out with either a
 * new-format or an old-format header.
 */
using System;
using System.Collections;
namespace Asn1Codec
{
	/// <summary>
	/// Packet carrying one typed value; the Type constants are the valid values of valueType, and
	/// each accessor pair works only for its own type.
	/// </summary>
	internal class TaggedValue : OpenPgpPacket
	{
		protected internal const int TypeNone = 0;
		protected internal const int TypeString = 1;
		protected internal const int TypeTime = 2;
		protected internal const int TypeKeyId = 3;
		protected internal const int TypeBytes = 4;
		protected internal const int TypeBool = 5;
		protected internal const int TypeSeconds = 6;
		/// <summary>
		/// Starts at TypeNone, so every typed accessor throws until InitType or InitTypeWithFlag
		/// sets a real type.
		/// </summary>
		private int valueType;
		/// <summary>
		/// Number of tab characters ToString writes before the value; defaults to 1.
		/// </summary>
		protected internal int IndentLevel;
		/// <summary>
		/// Reused by Start, which resets it before each decode, so it holds only the last string
		/// read.
		/// </summary>
		private ByteBuffer2 textBuffer = new ByteBuffer2();
		public TaggedValue()
		{
			valueType = 0;
			IndentLevel = 1;
		}

		public void InitType(int tag, int type)
		{
			base.SetTag(tag);
			valueType = type;
		}

		/// <summary>
		/// Like InitType, but passes flag to SetHeader together with the tag.
		/// </summary>
		public void InitTypeWithFlag(int tag, int type, bool flag)
		{
			base.SetHeader(tag, flag);
			valueType = type;
		}

		/// <summary>
		/// String getter: decodes the packet's stored bytes, up to GetOsMajor() of them, into the
		/// reused textBuffer.
		/// </summary>
		public string Start()
		{
			CheckType(1);
			textBuffer.K();
			CryptoHelper4.Q(textBuffer, base.GetDnTag(), 0, GetOsMajor());
			return textBuffer.Q() as string;
		}

		/// <summary>
		/// Each setter encodes into a fresh buffer, appends the result to the packet body, then
		/// calls MarkIdle.
		/// </summary>
		public void SetString(string text)
		{
			object buffer = new ByteBuffer2();
			CheckType(1);
			CryptoHelper4.j(buffer as ByteBuffer2, text);
			Append(((ByteBuffer2) buffer).j(), ((ByteBuffer2) buffer).S());
			MarkIdle();
		}

		/// <summary>
		/// After ResetOffset, reads a four-byte value when body bytes remain; an empty body falls
		/// back to CryptoHelper4.P().
		/// </summary>
		public long GetTimestamp()
		{
			CheckType(2);
			ResetOffset();
			return (HasMore()) ? ReadFourByteLength() : CryptoHelper4.P();
		}

		public void SetTimestamp(long time)
		{
			object buffer = new ByteBuffer2();
			CheckType(2);
			OpenPgpPacket.WriteTime(buffer as ByteBuffer2, time);
			Append(((ByteBuffer2) buffer).j(), ((ByteBuffer2) buffer).S());
			MarkIdle();
		}

		/// <summary>
		/// Reads a four-byte number from the start of the body, matching the four bytes SetSeconds
		/// writes.
		/// </summary>
		public int GetSeconds()
		{
			CheckType(6);
			ResetOffset();
			return ReadNumber(4);
		}

		public void SetSeconds(int seconds)
		{
			object buffer = new ByteBuffer2();
			CheckType(6);
			OpenPgpPacket.WriteNumber(buffer as ByteBuffer2, seconds, 4);
			Append(((ByteBuffer2) buffer).j(), ((ByteBuffer2) buffer).S());
			MarkIdle();
		}

		public byte[] GetDnTag()
		{
			CheckType(3);
			return base.GetDnTag() as byte[];
		}

		/// <summary>
		/// Appends the caller's bytes as they are; ToString later prints 8 bytes of this value.
		/// </summary>
		public void SetKeyId(byte[] data, int length)
		{
			CheckType(3);
			Append(data, length);
			MarkIdle();
		}

		public byte[] GetBytes()
		{
			CheckType(4);
			return (byte[]) base.GetDnTag();
		}

		/// <summary>
		/// For the Bytes type, returns the stored length used with GetBytes.
		/// </summary>
		public int Process()
		{
			CheckType(4);
			return GetOsMajor();
		}

		public void SetBytes(byte[] data, int length)
		{
			CheckType(4);
			Append(data, length);
			MarkIdle();
		}

		/// <summary>
		/// Bool getter: true only when at least one byte is stored and the first byte is nonzero,
		/// so an empty body reads as false.
		/// </summary>
		public bool MarkPartial()
		{
			CheckType(5);
			return GetOsMajor() >= 1 && base.GetDnTag()[0] > 0;
		}

		/// <summary>
		/// The byte is prepared before the type check, but nothing is appended if the check throws.
		/// </summary>
		public void SetBool(bool value)
		{
			object buffer = new ByteBuffer2();
			((ByteBuffer2) buffer).b((value) ? ((byte) 1) : ((byte) 0));
			CheckType(5);
			Append(((ByteBuffer2) buffer).j(), 1);
			MarkIdle();
		}

		/// <summary>
		/// Throws OpmlException 111 whenever the requested type differs from valueType, including
		/// while the value is still TypeNone.
		/// </summary>
		private void CheckType(int type)
		{
			bool matches = type == valueType;
			if (!matches)
			{
				throw new OpmlException(111, "The value type is not match.");
			}
		}

		/// <summary>
		/// Calls base.ToString() first, then appends a line break, IndentLevel tabs and a labelled
		/// value to Output, and returns Output's contents.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Output.O("\r\n");
			int indent = IndentLevel;
			// Post-decrement writes exactly IndentLevel tabs; zero or a negative level writes
			// none.
			while (indent-- > 0)
			{
				Output.P('\t');
			}
			switch(valueType)
			{
				case 1:
				{
					Output.O("String: ");
					Output.O(Start());
					break;
				}
				case 2:
				{
					Output.O("Time: ");
					CryptoHelper4.Dw(GetTimestamp(), "dd-MMM-yyyy HH:mm:ss", Output);
					break;
				}
				case 6:
				{
					Output.O("Time(seconds): ");
					Output.S(GetSeconds());
					break;
				}
				case 3:
				{
					Output.O("KeyId: ");
					// Always prints 8 bytes of the key id, whatever length was stored.
					CryptoHelper4.Dk(this.GetDnTag(), 8, Output);
					break;
				}
				case 4:
				{
					Output.O("Bytes: ");
					CryptoHelper4.Dk(GetBytes(), Process(), Output);
					break;
				}
				case 5:
				{
					Output.O("Bool: ");
					Output.O((MarkPartial()) ? "True" : "False");
					break;
				}
				default:
				{
					Output.O("Unknown value type!!!");
					break;
				}
			}
			return Output.Q() as string;
		}
	}
	
	/// <summary>
	/// String-typed value bound to tag 13.
	/// </summary>
	internal sealed class TextValue : TaggedValue
	{
		public TextValue()
		{
			InitType(13, 1);
		}

		public string GetText()
		{
			return Start() as string;
		}

		public void SetText(string text)
		{
			SetString(text);
		}
	}
	
	/// <summary>
	/// Packet bound to tag 10 with no typed value; the nested holder keeps an Rc4RandomGenerator
	/// reference.
	/// </summary>
	internal sealed class CredentialValue : OpenPgpPacket
	{
		public CredentialValue()
		{
			SetTag(10);
		}

		internal sealed class ContextHolder
		{
			internal Rc4RandomGenerator Context;

			internal ContextHolder()
			{
			}
		}
	}
	
	/// <summary>
	/// Bytes-typed value bound to tag 12.
	/// </summary>
	internal sealed class TabValue : TaggedValue
	{
		public TabValue()
		{
			InitType(12, 4);
		}
	}
	
	/// <summary>
	/// Packet bound to tag 17; the nested RecordInfo pairs a sequence number with a label.
	/// </summary>
	internal sealed class ControlIndexValue : OpenPgpPacket
	{
		public ControlIndexValue()
		{
			SetTag(17);
		}

		internal sealed class RecordInfo
		{
			internal long Sequence;
			internal string Label;

			internal RecordInfo()
			{
			}
		}
	}
	
	/// <summary>
	/// Bytes-typed value bound to tag 19.
	/// </summary>
	internal sealed class ExtendedValue : TaggedValue
	{
		public ExtendedValue()
		{
			InitType(19, 4);
		}
	}
	
	internal sealed class ValueSerializer
	{
		/// <summary>
		/// Tags outside 1..19 give null, which both decoders turn into error 107; tags 15 and 16
		/// fall to the default case and get a plain OpenPgpPacket.
		/// </summary>
		public static OpenPgpPacket CreateValue(byte first)
		{
			bool newFormat = CryptoHelper4.vv(first, 6);
			int tag = CryptoHelper4.qi(first);
			bool known = tag > 0 && tag < 20;
			if (!known)
			{
				return null;
			}
			OpenPgpPacket packet = null;
			switch (tag)
			{
				case 1:
				{
					packet = new EncryptedSessionKeyPacket();
					break;
				}
				case 11:
				{
					packet = new LiteralDataPacket();
					break;
				}
				case 8:
				{
					packet = new CompressedDataPacket();
					break;
				}
				case 3:
				{
					packet = new SymmetricKeyEncryptedSessionKey();
					break;
				}
				case 4:
				{
					packet = new OnePassSignaturePacket();
					break;
				}
				case 9:
				{
					packet = new EncryptedDataPacket();
					break;
				}
				case 18:
				{
					packet = new EncryptedIntegrityPacket();
					break;
				}
				case 5:
				{
					packet = new SecretKeyPacket();
					break;
				}
				case 7:
				{
					packet = new SecretSubkeyPacket();
					break;
				}
				case 14:
				{
					packet = new PublicSubkeyPacket();
					break;
				}
				case 6:
				{
					packet = new PublicKeyPacket();
					break;
				}
				case 2:
				{
					packet = new SignaturePacket();
					break;
				}
				case 17:
				{
					packet = new ControlIndexValue();
					break;
				}
				case 12:
				{
					packet = new TabValue();
					break;
				}
				case 10:
				{
					packet = new CredentialValue();
					break;
				}
				case 19:
				{
					packet = new ExtendedValue();
					break;
				}
				case 13:
				{
					packet = new TextValue();
					break;
				}
				default:
				{
					packet = new OpenPgpPacket();
					packet.SetTag(tag);
					break;
				}
			}
			// The flag derived from the header byte picks which header format the decoders and
			// EncodeRange use for this packet.
			packet.SetEnabled(newFormat);
			return packet;
		}

		/// <summary>
		/// Treats a stored length of zero or less as empty.
		/// </summary>
		public static bool IsEmpty(OpenPgpPacket packet)
		{
			bool empty = packet.GetOsMajor() <= 0;
			return empty;
		}

		public static void DecodeAll(EntryList list, byte[] data, int length)
		{
			DecodeRange(list, data, 0, length);
		}

		/// <summary>
		/// Returns without error when data is null or shorter than offset plus length; otherwise it
		/// decodes packets one after another until end.
		/// </summary>
		public static void DecodeRange(EntryList list, byte[] data, int offset, int length)
		{
			int end = offset + length;
			bool valid = data != null && !(CryptoHelper4.b(data) < end);
			if (!valid)
			{
				return;
			}
			ByteBuffer2 body = new ByteBuffer2();
			// Slot 0 holds the length-type byte and slots 1 to 4 the length bytes, so a length
			// needing more than four bytes is rejected.
			byte[] header = new byte[5];
			while (offset < end)
			{
				body.K();
				byte first = data[offset++];
				if (!CryptoHelper4.vv(first, 7))
				{
					throw new OpmlException(105, CryptoHelper4.qW(105));
				}
				OpenPgpPacket packet = CreateValue(first);
				if (packet == null)
				{
					throw new OpmlException(107, CryptoHelper4.qW(107));
				}
				bool more;
				do
				{
					if (packet.GetEnabled())
					{
						if (offset >= end)
						{
							throw new OpmlException(105, CryptoHelper4.qW(105));
						}
						// New-format packets read a separate length byte; old-format packets take
						// their length type from the tag byte itself.
						header[0] = data[offset++];
					}
					else
					{
						header[0] = first;
					}
					// The first ReadLength call gives how many length bytes follow, and the second
					// decodes the body length from them.
					int count = OpenPgpPacket.ReadLength(header, packet.GetEnabled(), true);
					if (count < 0 || count > header.Length - 1 || count > end - offset)
					{
						throw new OpmlException(105, CryptoHelper4.qW(105));
					}
					for (int index = 0; index < count; index++)
					{
						header[index + 1] = data[offset++];
					}
					int bodyLength = OpenPgpPacket.ReadLength(header, packet.GetEnabled(), false);
					// An old-format packet with a negative length takes the rest of the data as
					// its body.
					if (!(packet.GetEnabled() || bodyLength >= 0))
					{
						body.j(PemEncodingHelper.CopySegment(data, offset, end - offset));
						offset = end;
					}
					else
					{
						if (bodyLength < 0 || bodyLength > end - offset)
						{
							throw new OpmlException(105, CryptoHelper4.qW(105));
						}
						body.j(PemEncodingHelper.CopySegment(data, offset, bodyLength));
						offset += bodyLength;
					}
					// Partial-length chunks repeat the length-and-body step, and the chunks are
					// appended to the same body buffer.
					more = packet.GetEnabled() && OpenPgpPacket.IsPartialLength(header[0]);
				}
				while (more);
				packet.Append(body.j(), body.S());
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(list, packet, 'ʙ', 649);
			}
		}

		/// <summary>
		/// Reads exactly one packet; a first byte of zero or less ends the call without adding
		/// anything.
		/// </summary>
		public static void DecodeStream(IHashSource source, EntryList list)
		{
			OpenPgpPacket packet = null;
			int value = 0;
			value = source.ReadByte();
			if (value <= 0)
			{
				return;
			}
			byte first = (byte) (value & 255);
			if (!CryptoHelper4.vv(first, 7))
			{
				throw new OpmlException(105, CryptoHelper4.qW(105));
			}
			packet = CreateValue(first);
			if (packet == null)
			{
				throw new OpmlException(107, CryptoHelper4.qW(107));
			}
			// The packet is added to the list before its body is read, so an exception below still
			// leaves it listed.
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(list, packet, 'ɞ', 590);
			byte[] header = new byte[5];
			// Each read asks for at most 131072 bytes.
			byte[] chunk = new byte[131072];
			ByteBuffer2 body = new ByteBuffer2();
			bool more;
			do
			{
				if (packet.GetEnabled())
				{
					value = source.ReadByte();
					if (value < 0)
					{
						throw new OpmlException(105, CryptoHelper4.qW(105));
					}
					header[0] = (byte) value;
				}
				else
				{
					header[0] = first;
				}
				int count = OpenPgpPacket.ReadLength(header, packet.GetEnabled(), true);
				for (int index = 0; index < count; index++)
				{
					value = source.ReadByte();
					if (value < 0)
					{
						throw new OpmlException(105, CryptoHelper4.qW(105));
					}
					header[index + 1] = (byte) value;
				}
				int remaining = OpenPgpPacket.ReadLength(header, packet.GetEnabled(), false);
				// Buffered packets get the source as receiver and only a leading part of their
				// body read here; SetChunkLength records how many bytes are left in the source.
				if (packet.IsBuffered())
				{
					BufferedPacket buffered = (BufferedPacket) packet;
					buffered.SetReceiver(source);
					if (packet.GetEnabled())
					{
						buffered.SetConfigFlag(OpenPgpPacket.IsPartialLength(header[0]));
					}
					if (packet.GetTag2() == 11)
					{
						LiteralDataPacket literal = (LiteralDataPacket) packet;
						// For tag 11, reads GetVersion() bytes, then ComputeBodyLength on them
						// gives how many more bytes to read now.
						value = source.Read(chunk, buffered.GetVersion());
						if (value < buffered.GetVersion())
						{
							throw new OpmlException(105, CryptoHelper4.qW(105));
						}
						buffered.SetChunkLength(remaining - buffered.GetVersion() - literal.ComputeBodyLength(chunk));
						remaining = literal.ComputeBodyLength(chunk);
						body.f(chunk, buffered.GetVersion());
					}
					else
					{
						buffered.SetChunkLength(remaining - buffered.GetVersion());
						remaining = buffered.GetVersion();
					}
					while (remaining > 0)
					{
						value = source.Read(chunk, (remaining != -1) && (remaining < 131072) ? remaining : 131072);
						if (value <= 0)
						{
							throw new OpmlException(105, CryptoHelper4.qW(105));
						}
						body.f(chunk, value);
						remaining -= value;
					}
				}
				else
				{
					// A remaining of -1 means an unknown length, so reading continues until the
					// source returns no data.
					while (remaining > 0 || remaining == -1)
					{
						value = source.Read(chunk, (remaining != -1) && (remaining < 131072) ? remaining : 131072);
						if (value > 0)
						{
							body.f(chunk, value);
							if (remaining != -1)
							{
								remaining -= value;
							}
						}
						else
						{
							if (remaining == -1)
							{
								break;
							}
							throw new OpmlException(105, CryptoHelper4.qW(105));
						}
					}
				}
				// Partial-length repetition applies only to packets that are not buffered.
				more = !packet.IsBuffered() && packet.GetEnabled() && OpenPgpPacket.IsPartialLength(header[0]);
			}
			while (more);
			packet.Append(body.j(), body.S());
		}

		public static void EncodeAll(EntryList list, ByteBuffer2 output)
		{
			bool present = !(list == null);
			if (!present)
			{
				return;
			}
			EncodeRange(list, 0, list.ItemCount(), output);
		}

		/// <summary>
		/// Example header: tag 11 in old format with a 300-byte body gives 128 | (11 &lt;&lt; 2) |
		/// 1 = 173, followed by two length bytes; in new format it gives 128 | 64 | 11 = 203.
		/// </summary>
		public static void EncodeRange(EntryList list, int start, int end, ByteBuffer2 output)
		{
			object body = new ByteBuffer2();
			for (int index = start; list != null && index < end; index++)
			{
				OpenPgpPacket packet = (OpenPgpPacket) list.GetItemAt(index);
				int tag = 128;
				((body as ByteBuffer2)).X(packet.GetDnTag(), packet.GetOsMajor());
				if (packet.GetEnabled())
				{
					tag |= 64;
					tag |= packet.GetTag2() & 63;
					output.b((byte) (tag & 255));
					OpenPgpPacket.WriteLength(output, ((body as ByteBuffer2)).S(), false);
				}
				else
				{
					int size = 0;
					tag |= (packet.GetTag2() & 15) << 2;
					// Old-format length type: 2 means four length bytes, 1 means two, and 0 means
					// one.
					if ((body as ByteBuffer2).S() > 65535)
					{
						tag |= 2;
						size = 4;
					}
					else if (((ByteBuffer2) body).S() > 255)
					{
						tag |= 1;
						size = 2;
					}
					else
					{
						size = 1;
					}
					output.b((byte) (tag & 255));
					CryptoHelper4.Dh(output, ((body as ByteBuffer2)).S(), size);
				}
				output.f(((body as ByteBuffer2)).j(), ((body as ByteBuffer2)).S());
			}
		}

		public ValueSerializer()
		{
		}
	}
}
