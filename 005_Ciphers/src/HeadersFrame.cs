/*
 * Encodes and decodes HEADERS frames and the header block inside them. Serialize writes an
 * optional pad length, an optional priority (four-byte dependency, one-byte weight), the encoded
 * header list from headerTables, then zero padding; Deserialize reads the same pieces in the same
 * order. EncodeHeaders and DecodeHeaders share one HeaderTable, and the decoder adds each
 * literal-with-indexing entry to it, so frames must be decoded in the order received for later
 * index references to resolve. GetStreamId and GetLength here test the end-headers (4) and
 * priority (32) flags, and GetPayload sets end-headers.
 */
using System.Collections;
using PacketBuffer = Asn1Codec.PacketBuffer;

namespace Ciphers
{
	internal sealed class HeadersFrame : Http2Frame
	{
		public const int EndStreamFlag = 1;

		public const int EndHeadersFlag = 4;

		public const int PaddedFlag = 8;

		public const int PriorityFlag = 32;

		public const int HighBit = 128;

		public const int HuffmanFlag = 128;

		public const int IndexedFlag = 64;

		public const int NeverIndexFlag = 16;

		public const int PrefixMask = 240;

		public const int NoFlags = 0;

		private static string[] connectionHeaders;

		private bool useHuffman;

		private int padLength;

		private AsnPublicKeyAlgorithm headerTables;

		/// <summary>
		/// first holds the weight and second the stream dependency.
		/// </summary>
		private EcKeySpec.CoordinatePair priority;

		public void SetUseHuffman(bool _useHuffman)
		{
			this.useHuffman = _useHuffman;
		}

		public void SetPadLength(int _padLength)
		{
			this.padLength = _padLength;
		}

		public void SetWeight(int _weight)
		{
			this.priority.first = _weight;
		}

		public void SetDependency(int _streamDependency)
		{
			this.priority.second = _streamDependency;
		}

		public bool UsesHuffman()
		{
			return this.useHuffman;
		}

		public int GetPadLength()
		{
			return this.padLength;
		}

		public int GetWeight()
		{
			return this.priority.first;
		}

		public int GetDependency()
		{
			return this.priority.second;
		}

		public ObjectList GetHeaders()
		{
			return (ObjectList)this.Headers;
		}

		public bool HasEndStream()
		{
			return (this.GetFlags() & 1) == 1;
		}

		public new bool GetStreamId()
		{
			return (this.GetFlags() & 4) == 4;
		}

		public new bool GetLength()
		{
			return (this.GetFlags() & 32) == 32;
		}

		public void SetEndStream()
		{
			this.SetFlags(this.GetFlags() | 1);
		}

		public new void GetPayload()
		{
			this.SetFlags(this.GetFlags() | 4);
		}

		public void SetPriority()
		{
			this.SetFlags(this.GetFlags() | 32);
		}

		/// <summary>
		/// Huffman coding is on by default. headerTables must be non-null before Serialize, which
		/// reads its B list and brl table.
		/// </summary>
		public HeadersFrame(AsnPublicKeyAlgorithm _headerTables)
		{
			this.useHuffman = true;
			this.padLength = 0;
			this.priority.first = 0;
			this.priority.second = 0;
			this.Headers = new ObjectList();
			this.headerTables = null;
			this.headerTables = _headerTables;
		}

		public static bool IsConnectionSpecificHeader(string _header)
		{
			for (int i = 0; i < HeadersFrame.connectionHeaders.Length; i++)
			{
				bool flag = ByteConverter.EqualsIgnoreCase(_header, HeadersFrame.connectionHeaders[i]);
				if (flag)
				{
					return true;
				}
			}
			return false;
		}

		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			bool flag = this.padLength > 0;
			if (flag)
			{
				buffer.WriteByte(this.padLength);
				this.SetFlags(this.GetFlags() | 8);
			}
			// GetLength here is the priority-flag test, not the frame length.
			flag = this.GetLength();
			if (flag)
			{
				buffer.WriteInt32(this.priority.second);
				buffer.WriteByte(this.priority.first);
			}
			buffer.WriteBytes(HeadersFrame.EncodeHeaders(this.useHuffman, this.headerTables.B, this.headerTables.brl));
			flag = this.padLength > 0;
			if (flag)
			{
				buffer.WriteBytes(new byte[this.padLength]);
			}
			this.SetType(1);
			this.SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] _data)
		{
			base.Deserialize(_data);
			PacketBuffer buffer = new PacketBuffer(base.GetPayload());
			bool flag = (this.GetFlags() & 8) == 8;
			if (flag)
			{
				this.padLength = buffer.ReadByte();
				// Compared with the whole frame length: a pad length equal to or above it leaves
				// no room for header data and is rejected.
				flag = this.padLength >= base.GetLength();
				if (flag)
				{
					throw new CodecException(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
				}
			}
			flag = this.GetLength();
			if (flag)
			{
				this.priority.second = buffer.ReadInt32();
				this.priority.first = buffer.ReadByte();
			}
			// The padding stays in these bytes; DecodeHeaders is told to stop padLength bytes
			// before the end.
			byte[] _data2 = buffer.ReadRemaining();
			base.Headers = HeadersFrame.DecodeHeaders(_data2, 0, _data2.Length - this.padLength, this.headerTables.brl);
		}

		/// <summary>
		/// Writes an integer with an N-bit prefix. Values below 2^N - 1 fit in one byte; larger
		/// ones put 2^N - 1 in the prefix and the rest in 7-bit groups, low group first, with the
		/// top bit marking continuation. For 1337 with N = 5: the prefix is 31, and the remainder
		/// 1306 gives 154 (26 + 128), then 10. The caller ORs its pattern bits into the first byte,
		/// so the bits above N stay zero here.
		/// </summary>
		public static byte[] EncodeInteger(int _value, int _N)
		{
			ExecBuffer execBuffer = new ExecBuffer();
			int num = (1 << _N) - 1;
			bool flag = _value < num;
			if (flag)
			{
				execBuffer.fT(_value & 255);
			}
			else
			{
				execBuffer.fT(num & 255);
				_value -= num;
				while (_value >= 128)
				{
					execBuffer.fT(_value % 128 + 128 & 255);
					_value /= 128;
				}
				execBuffer.fT(_value & 255);
			}
			return execBuffer.p();
		}

		/// <summary>
		/// Reverses EncodeInteger. The first byte is masked to N bits, and only a full prefix reads
		/// continuation bytes, each adding its low seven bits shifted 7 further than the last.
		/// Bytes 31, 154, 10 with N = 5 give 31 + 26 + (10 &lt;&lt; 7) = 1337. A shift past 28 or a
		/// sum above int.MaxValue throws a compression error instead of overflowing.
		/// </summary>
		public static int DecodeInteger(PacketBuffer _myInputByteBuffer, int _N)
		{
			int num = (1 << _N) - 1;
			int num2 = _myInputByteBuffer.ReadByte() & 255 & num;
			bool flag = num2 < num;
			int result;
			if (flag)
			{
				result = num2;
			}
			else
			{
				int num3 = 0;
				int num4;
				do
				{
					num4 = (int)_myInputByteBuffer.ReadByte() & 255;
					if (num3 > 28 || (long)num2 + ((long)(num4 & 127) << num3) > int.MaxValue)
					{
						throw new CodecException(9, "COMPRESSION_ERROR: Received header integer exceeds the supported range");
					}
					num2 += (num4 & 127) * (1 << num3);
					num3 += 7;
					flag = (num4 & 128) == 128;
				}
				while (flag);
				result = num2;
			}
			return result;
		}

		/// <summary>
		/// Each field takes one of three forms. When name and value are both in the table it is
		/// fully indexed (top bit set, 7-bit index). When only the name is, it is a literal with
		/// incremental indexing (0x40 plus a 6-bit name index). Otherwise it is a 0x40 byte
		/// followed by a literal name. The value is then written as a literal, and with Huffman on
		/// its length prefix gets the top bit. Entries are looked up here but not added.
		/// </summary>
		public static byte[] EncodeHeaders(bool _isWithHuffmanCoding, ObjectList _headerTable, HeaderTable _myStaticHeaderTable)
		{
			PacketBuffer buffer = new PacketBuffer();
			for (int i = 0; i < _headerTable.GetCount(); i++)
			{
				HeaderField field = (HeaderField)_headerTable.Get(i);
				// The name passes through CsvWriter.TransformValue before both the lookup and the
				// literal write.
				string name = CsvWriter.TransformValue<string>(field.GetName(), 568, 546) as string;
				string value = field.GetValue();
				int num = _myStaticHeaderTable.FindIndex(new HeaderField(name, value));
				bool flag = num != -1;
				if (flag)
				{
					byte[] value1 = HeadersFrame.EncodeInteger(num, 7);
					value1[0] |= 128;
					buffer.WriteBytes(value1);
				}
				else
				{
					num = _myStaticHeaderTable.FindNameIndex(name);
					bool flag2 = num != -1;
					if (flag2)
					{
						byte[] value2 = HeadersFrame.EncodeInteger(num, 6);
						value2[0] |= 64;
						buffer.WriteBytes(value2);
					}
					else
					{
						buffer.AppendByte(64);
						bool flag3 = _isWithHuffmanCoding;
						if (flag3)
						{
							byte[] array = CodeTable.Encode(name);
							int num2 = array.Length;
							byte[] array2 = HeadersFrame.EncodeInteger(num2, 7);
							array2[0] |= 128;
							buffer.WriteBytes(array2);
							buffer.WriteBytesRange(array, 0, num2);
						}
						else
						{
							byte[] value3 = HeadersFrame.EncodeInteger(AtomFeedWriter3.GetStringLength<string>(name, 'Ϋ', 983), 7);
							buffer.WriteBytes(value3);
							buffer.WriteBytes(Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(name));
						}
					}
					bool flag4 = _isWithHuffmanCoding;
					if (flag4)
					{
						byte[] array3 = CodeTable.Encode(value);
						int num3 = array3.Length;
						byte[] array4 = HeadersFrame.EncodeInteger(num3, 7);
						array4[0] |= 128;
						buffer.WriteBytes(array4);
						buffer.WriteBytesRange(array3, 0, num3);
					}
					else
					{
						byte[] value4 = HeadersFrame.EncodeInteger(AtomFeedWriter3.GetStringLength<string>(value, 'ȴ', 584), 7);
						buffer.WriteBytes(value4);
						buffer.WriteBytes(Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(value));
					}
				}
			}
			return buffer.ToArray();
		}

		private static string ReadString(PacketBuffer _myInputByteBuffer)
		{
			// Peeks at the first byte without consuming it, because DecodeInteger reads that same
			// byte and masks off the Huffman bit.
			int num = _myInputByteBuffer.GetByte(_myInputByteBuffer.GetPosition());
			bool flag = (num & 128) == 128;
			int k = HeadersFrame.DecodeInteger(_myInputByteBuffer, 7);
			bool flag2 = flag;
			string result;
			if (flag2)
			{
				result = CodeTable.Decode(_myInputByteBuffer.ReadBytesOf(k));
			}
			else
			{
				result = Asn1Codec.PemEncodingHelper.DecodeTrimmedNull(_myInputByteBuffer.ReadBytesOf(k));
			}
			return result;
		}

		/// <summary>
		/// Dispatches on the first byte's pattern: 1xxxxxxx is an indexed field, 01xxxxxx a literal
		/// added to the table, 001xxxxx a table size update, 0001xxxx a never-indexed literal and
		/// 0000xxxx a literal without indexing. In the literal forms, a first byte of exactly 0x40,
		/// 0x10 or 0x00 means index zero and a literal name follows, so that byte is consumed
		/// first.
		/// </summary>
		public static ObjectList DecodeHeaders(byte[] _data, int _offset, int _dataLengthToRead, HeaderTable _myStaticHeaderTable)
		{
			ObjectList headers = new ObjectList();
			PacketBuffer buffer = new PacketBuffer(_data);
			// The offset is added to the read position, and _dataLengthToRead stops the loop
			// before any trailing padding.
			while (buffer.GetPosition() + _offset < _dataLengthToRead)
			{
				int i = 0;
				string text = "";
				string text2 = "";
				int num = buffer.GetByte(buffer.GetPosition());
				bool flag = (num & 128) == 128;
				if (flag)
				{
					i = HeadersFrame.DecodeInteger(buffer, 7);
					text = _myStaticHeaderTable.GetEntry(i).GetName();
					text2 = _myStaticHeaderTable.GetEntry(i).GetValue();
				}
				else
				{
					bool flag2 = (num & 64) == 64;
					if (flag2)
					{
						bool flag3 = num != 64;
						if (flag3)
						{
							i = HeadersFrame.DecodeInteger(buffer, 6);
							text = _myStaticHeaderTable.GetEntry(i).GetName();
						}
						else
						{
							buffer.ReadByte();
							text = HeadersFrame.ReadString(buffer);
						}
						text2 = HeadersFrame.ReadString(buffer);
						_myStaticHeaderTable.Add(text, text2);
					}
					else if ((num & 32) == 32)
					{
						// A dynamic table size update carries no header; its size is read and
						// skipped.
						HeadersFrame.DecodeInteger(buffer, 5);
						continue;
					}
					else
					{
						bool flag4 = (num & 16) == 16;
						if (flag4)
						{
							bool flag5 = num != 16;
							if (flag5)
							{
								i = HeadersFrame.DecodeInteger(buffer, 4);
								text = _myStaticHeaderTable.GetEntry(i).GetName();
							}
							else
							{
								buffer.ReadByte();
								text = HeadersFrame.ReadString(buffer);
							}
							text2 = HeadersFrame.ReadString(buffer);
						}
						else
						{
							bool flag6 = (num & 240) == 0;
							if (flag6)
							{
								bool flag7 = num != 0;
								if (flag7)
								{
									i = HeadersFrame.DecodeInteger(buffer, 4);
									text = _myStaticHeaderTable.GetEntry(i).GetName();
								}
								else
								{
									buffer.ReadByte();
									text = HeadersFrame.ReadString(buffer);
								}
								text2 = HeadersFrame.ReadString(buffer);
							}
						}
					}
				}
				// Every pattern except a size update reaches this line, so each appends exactly
				// one field.
				FinallyElement.AppendItem<object, ArrayList>(headers, new HeaderField(text, text2), 236, '©');
			}
			return headers;
		}

		static HeadersFrame()
		{
			string[] array = new string[6];
			array[0] = "connection";
			array[1] = "keep-alive";
			array[2] = "proxy-connection";
			array[3] = "te";
			array[4] = "transfer-encoding";
			array[5] = "upgrade";
			HeadersFrame.connectionHeaders = array;
		}
	}
}
