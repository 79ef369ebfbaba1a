using System.Collections;

namespace Asn1Codec
{
	internal sealed class HeadersFrame2: Frame
	{
		public const int EndStreamFlagHeaders = 1;
		public const int EndHeadersFlag = 4;
		public const int PaddedFlagHeaders = 8;
		public const int PriorityFlag = 32;
		public const int IndexedFlag = 128;
		public const int HuffmanFlag = 128;
		public const int IncrementalIndexFlag = 64;
		public const int NeverIndexFlag = 16;
		public const int NeverIndexMask = 240;
		public const int NoFlags = 0;
		private static string[] connectionHeaders = new[]
		{
			"connection",
			"keep-alive",
			"proxy-connection",
			"te",
			"transfer-encoding",
			"upgrade"
		};
		private int padLength;
		private int weight;
		private Rc4Generator.Handle priority = new Rc4Generator.Handle();

		public void SetIsEndStream(bool value)
		{
			base.EndStream = value;
		}

		public void SetPadLength(int value)
		{
			padLength = value;
		}

		public new void SetFrameType(int value)
		{
			weight = value;
		}

		public void SetStreamDependency(int value)
		{
			HeadersFrame2 frame = this;
			int streamId = value;
			frame.priority.Position = streamId;
		}

		public bool GetIsEndStream()
		{
			bool value = base.EndStream;
			return value;
		}

		public int GetPadLength()
		{
			int value = padLength;
			return value;
		}

		public int GetWeight()
		{
			int value = weight;
			return value;
		}

		public int GetStreamDependency()
		{
			int value = priority.Position;
			return value;
		}

		public ObjectStack2 GetHeaderList()
		{
			object value = HeaderList;
			return value as ObjectStack2;
		}

		public bool HasEndStreamFlag()
		{
			bool set = (this.GetFlags() & 1) == 1;
			return set;
		}

		public bool HasEndHeaders()
		{
			bool set = (this.GetFlags() & 4) == 4;
			return set;
		}

		public bool HasPriority()
		{
			bool set = (this.GetFlags() & PriorityFlag) == PriorityFlag;
			return set;
		}

		public void SetEndStream()
		{
			SetFlags(this.GetFlags() | 1);
		}

		public new void GetFrameType()
		{
			SetFlags(this.GetFlags() | 4);
		}

		public void SetPriority()
		{
			SetFlags(this.GetFlags() | PriorityFlag);
		}

		public HeadersFrame2(FormatContext context)
		{
			base.EndStream = true;
			padLength = 0;
			weight = 0;
			int streamId = 0;
			priority.Position = streamId;
			HeaderList = new ObjectStack2();
			object owner = null;
			priority.Owner = owner as FormatContext;
			object current = context;
			priority.Owner = current as FormatContext;
		}

		public static bool IsConnectionHeader(string name)
		{
			for (int i = 0; i < connectionHeaders.Length; i++)
			{
				if (ByteConverter.EqualsOrdinalIgnoreCase(name, connectionHeaders[i]))
				{
					return true;
				}
			}

			return false;
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			if (padLength > 0)
			{
				buffer.WriteByteValue(padLength);
				SetFlags(this.GetFlags() | 8);
			}

			if (HasPriority())
			{
				buffer.WriteInt32(priority.Position);
				buffer.WriteByteValue(weight);
			}

			buffer.WriteBytes(EncodeHeaders(base.EndStream, priority.Owner.u, priority.Owner.H));
			if (padLength > 0)
			{
				buffer.WriteBytes(new byte[padLength]);
			}

			base.SetFrameType(1);
			SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] bytes)
		{
			base.Deserialize(bytes);
			PacketBuffer buffer = new PacketBuffer(this.GetPayload());
			if ((this.GetFlags() & 8) == 8)
			{
				padLength = buffer.ReadByte();
				if (!(padLength < GetPayloadLength()))
				{
					throw new MimeCodecException(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
				}
			}

			if (HasPriority())
			{
				priority.Position = buffer.ReadInt32();
				weight = buffer.ReadByte();
			}

			byte[] block = buffer.ReadRemaining();
			HeaderList = DecodeHeaders(block, 0, block.Length - padLength, priority.Owner.H);
		}

		public static byte[] EncodeInteger(int value, int prefixBits)
		{
			ContextState sink = new ContextState();
			int limit = (1 << prefixBits) - 1;
			if (value < limit)
			{
				sink.u((int) (byte) (value & 255));
			}
			else
			{
				sink.u((int) (byte) (limit & 255));
				value -= limit;
				while (value >= HuffmanFlag)
				{
					sink.u((int) (byte) (value % HuffmanFlag + HuffmanFlag & 255));
					value /= HuffmanFlag;
				}

				sink.u((int) (byte) (value & 255));
			}

			object result = sink.O();
			return result as byte[];
		}

		public static int DecodeInteger(PacketBuffer buffer, int prefixBits)
		{
			int limit = (1 << prefixBits) - 1;
			int value = buffer.ReadByte() & 255 & limit;
			if (value >= limit)
			{
				int shift = 0;
				int next;
				do
				{
					next = buffer.ReadByte() & 255;
					if (shift > 28 || (next & 127) > ((int.MaxValue - value) >> shift))
					{
						throw new MimeCodecException(9, "COMPRESSION_ERROR: Header integer exceeds the supported range");
					}

					value += (next & 127) * (1 << shift);
					shift += 7;
				} while ((next & HuffmanFlag) == HuffmanFlag);
			}

			return value;
		}

		public static byte[] EncodeHeaders(bool huffman, ObjectStack2 fields, StaticTable table)
		{
			PacketBuffer buffer = new PacketBuffer();
			for (int i = 0; i < fields.GetCount(); i++)
			{
				string name = (string) (object) MelmeTro.includes.infoModal_rst.GetPathPart<string>(((HeaderField2) fields.ReadAt(i)).GetName(), 119, 64);
				string value = (string) (object) ((HeaderField2) fields.ReadAt(i)).GetValue();
				int index = table.IndexOfField(new HeaderField2(name, value));
				if (index != -1)
				{
					byte[] indexed = EncodeInteger(index, 7);
					indexed[0] |= HuffmanFlag;
					buffer.WriteBytes(indexed);
					continue;
				}

				index = table.IndexOfName(name);
				if (index != -1)
				{
					byte[] indexedName = EncodeInteger(index, 6);
					indexedName[0] |= 64;
					buffer.WriteBytes(indexedName);
				}
				else
				{
					buffer.WriteByte((byte) 64);
					if (huffman)
					{
						byte[] encodedName = BitCodec.Encode(name) as byte[];
						int nameLength = encodedName.Length;
						byte[] nameHeader = EncodeInteger(nameLength, 7);
						nameHeader[0] |= HuffmanFlag;
						buffer.WriteBytes(nameHeader);
						buffer.WriteBytesRange(encodedName, 0, nameLength);
					}
					else
					{
						byte[] nameHeader = EncodeInteger(ValueHelper.MeasureStringLength<string>(name, 605, 584), 7);
						buffer.WriteBytes(nameHeader);
						buffer.WriteBytes(PemEncodingHelper.EncodeWithSpecialCharset(name));
					}
				}

				if (huffman)
				{
					byte[] encodedValue = BitCodec.Encode(value) as byte[];
					int valueLength = encodedValue.Length;
					byte[] valueHeader = EncodeInteger(valueLength, 7);
					valueHeader[0] |= HuffmanFlag;
					buffer.WriteBytes(valueHeader);
					buffer.WriteBytesRange(encodedValue, 0, valueLength);
				}
				else
				{
					byte[] valueHeader = EncodeInteger(ValueHelper.MeasureStringLength<string>(value, 752, 741), 7);
					buffer.WriteBytes(valueHeader);
					buffer.WriteBytes(PemEncodingHelper.EncodeWithSpecialCharset(value));
				}
			}

			return buffer.ToArray() as byte[];
		}

		private static string ReadString(PacketBuffer buffer)
		{
			int first = buffer.GetByteAt(buffer.GetReadPosition());
			bool huffman = (first & HuffmanFlag) == HuffmanFlag;
			int length = DecodeInteger(buffer, 7);
			object text;
			if (huffman)
			{
				text = BitCodec.Decode(buffer.ReadBytes(length));
			}
			else
			{
				text = PemEncodingHelper.DecodeTrimmedNull(buffer.ReadBytes(length));
			}

			return text as string;
		}

		public static ObjectStack2 DecodeHeaders(byte[] data, int offset, int length, StaticTable table)
		{
			ObjectStack2 fields = new ObjectStack2();
			PacketBuffer buffer = new PacketBuffer(data);
			while (buffer.GetReadPosition() + offset < length)
			{
				int index = 0;
				string name = "";
				string value = "";
				int first = buffer.GetByteAt(buffer.GetReadPosition());
				if ((first & HuffmanFlag) == HuffmanFlag)
				{
					index = DecodeInteger(buffer, 7);
					name = table.GetField(index).GetName();
					value = table.GetField(index).GetValue();
				}
				else if ((first & 64) == 64)
				{
					if (first == 64)
					{
						buffer.ReadByte();
						name = ReadString(buffer);
					}
					else
					{
						index = DecodeInteger(buffer, 6);
						name = table.GetField(index).GetName();
					}

					value = ReadString(buffer);
					table.AddField(name, value);
				}
				else if ((first & 32) == 32)
				{
					// A dynamic table size update carries no header; its size is read and skipped.
					DecodeInteger(buffer, 5);
					continue;
				}
				else if ((first & 16) == 16)
				{
					if (first == 16)
					{
						buffer.ReadByte();
						name = ReadString(buffer);
					}
					else
					{
						index = DecodeInteger(buffer, 4);
						name = table.GetField(index).GetName();
					}

					value = ReadString(buffer);
				}
				else if ((first & 240) == 0)
				{
					if (first == 0)
					{
						buffer.ReadByte();
						name = ReadString(buffer);
					}
					else
					{
						index = DecodeInteger(buffer, 4);
						name = table.GetField(index).GetName();
					}

					value = ReadString(buffer);
				}

				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(fields, new HeaderField2(name, value), 109, '{');
			}

			return fields;
		}
	}
}
