/*
 * Holds a compressed data packet whose body is one algorithm octet followed by compressed bytes.
 * In memory, WriteBytes compresses a whole buffer into RawData and DecompressTo expands it. When
 * streaming, Decompress and Compress put a codec chain between the base Buffer and a
 * CompressedDataReader or CompressedDataWriter, which call back into ReadInto and the base
 * WriteBytes. Id 0 passes bytes through, 1 uses InflaterStream or EncryptionStreamBase, 2 uses the
 * zlib streams and 3 uses bzip2.
 */
using System;

namespace Asn1Codec
{
	internal sealed partial class CompressedDataPacket : BufferedPacketStream
	{
		private byte algorithm;

		/// <summary>
		/// The cast reaches OpenPgpPacket.SetLength, which sets the packet tag to 8; the inherited
		/// BufferedPacketStream.SetLength would set the chunk length instead.
		/// </summary>
		public CompressedDataPacket()
		{
			RawData = new ByteBuffer3();
			((OpenPgpPacket)this).SetLength(8);
			this.algorithm = 1;
			this.Level = 4;
			Decompressor = null;
			Compressor = null;
		}

		/// <summary>
		/// Parses any waiting body bytes first, so an algorithm read from the packet replaces the
		/// default 1.
		/// </summary>
		public new byte Reset()
		{
			this.ReadPacket();
			return this.algorithm;
		}

		public void SetAlgorithm(byte value)
		{
			bool num = this.algorithm == value;
			if (!num)
			{
				this.algorithm = value;
				this.StartReading();
			}
		}

		public byte[] GetRawData()
		{
			this.ReadPacket();
			return RawData.r();
		}

		public new int GetRoot()
		{
			this.ReadPacket();
			return RawData.Q();
		}

		public void SetRawData(byte[] data, int count)
		{
			RawData.B(data, count);
			this.StartReading();
		}

		/// <summary>
		/// Hides the base MarkComplete and returns Level without touching state; base code such as
		/// Append still calls the base version.
		/// </summary>
		public new int MarkComplete()
		{
			return this.Level;
		}

		public void SetLevel(int level)
		{
			this.Level = level;
		}

		public override int GetAlgorithmId()
		{
			return 1;
		}

		/// <summary>
		/// Algorithm 0, or any unlisted id, leaves the plain ByteStream2 in place, so RawData is
		/// copied unchanged here instead of being rejected as Decompress does.
		/// </summary>
		public void DecompressTo(ByteBuffer3 target)
		{
			object stream = new ByteStream2(GetRawData());
			try
			{
				switch (this.Reset())
				{
				case 1:
					stream = (StreamAdapter)new ReadOnlyStreamAdapter(new InflaterStream(new ForwardingReadStream(stream as StreamAdapter)));
					break;
				case 2:
					stream = (StreamAdapter)new ReadOnlyStreamAdapter(new ZlibInputStream(new ForwardingReadStream((StreamAdapter)stream)));
					break;
				case 3:
					stream = new IStreamFinalizer((StreamAdapter)stream, new Bzip2Decoder(), 4096, 0, false);
					break;
				}
				int count;
				object chunk = new byte[65536];
				while ((count = (stream as StreamAdapter).ReadBlock((byte[])chunk, 0, ((byte[])chunk).Length)) > 0)
				{
					target.S(chunk as byte[], count);
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new OpmlException(ex, 132, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Compresses data in one pass into RawData using the current algorithm and Level. Null or
		/// empty input is ignored, and ids other than 1 to 3 store data unchanged.
		/// </summary>
		public new void WriteBytes(byte[] data, int count)
		{
			bool num = data == null || count <= 0;
			if (num)
			{
				return;
			}
			object obj = new StreamBuffer();
			object obj2 = null;
			try
			{
				switch (this.Reset())
				{
				case 1:
					obj2 = new EncryptionStreamBase((StreamAdapter)(StreamBuffer)obj);
					((EncryptionStreamBase)obj2).SetCompressionLevel(this.Level);
					break;
				case 2:
					obj2 = new ZlibOutputStream((StreamAdapter)(StreamBuffer)obj);
					((ZlibOutputStream)obj2).d(this.Level);
					break;
				case 3:
					obj2 = new HeaderedOutputStream((StreamBuffer)obj, 4096, null);
					break;
				default:
					this.SetRawData(data, count);
					return;
				}
				((StreamAdapter)obj2).WriteRange(data, 0, count);
				(obj2 as StreamAdapter).Close();
				object obj3 = ((StreamBuffer)obj).ToBytes();
				this.SetRawData((byte[])obj3, (obj3 as byte[]).Length);
			}
			catch (System.IO.IOException ex)
			{
				throw new OpmlException(ex, 133, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Builds the codec chain on first use over a CompressedDataReader, which pulls raw body
		/// bytes through ReadInto. It then refills Buffer with up to 131072 decompressed bytes. A
		/// read of 0 or less leaves BufferLength at 0, which ReadByte and Read treat as end of
		/// data.
		/// </summary>
		protected internal override void Decompress()
		{
			object reader;
			try
			{
				bool num = Decompressor == null;
				if (num)
				{
					reader = new CompressedDataReader(this);
					switch (this.Reset())
					{
					case 1:
						Decompressor = new ReadOnlyStreamAdapter(new InflaterStream(new ForwardingReadStream((CompressedDataReader)reader)));
						break;
					case 2:
						Decompressor = new ReadOnlyStreamAdapter(new ZlibInputStream(new ForwardingReadStream((CompressedDataReader)reader)));
						break;
					case 3:
						Decompressor = new IStreamFinalizer((CompressedDataReader)reader, new Bzip2Decoder(), 4096, 0, false);
						break;
					case 0:
						Decompressor = (CompressedDataReader)reader;
						break;
					default:
						throw new OpmlException(132, "Unsupported compression algorithm.");
					}
				}
				ReadPos = 0;
				BufferLength = 0;
				int num2 = Decompressor.ReadBlock(Buffer, 0, 131072);
				num = num2 <= 0;
				if (num)
				{
					return;
				}
				BufferLength = num2;
			}
			catch (System.IO.IOException ex)
			{
				throw new OpmlException(ex, 132, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Builds the compressor on first use over a CompressedDataWriter, pushes Buffer through it
		/// and empties Buffer. Output reaches the packet framing only when the writer flushes.
		/// </summary>
		protected internal override void Compress()
		{
			object writer;
			try
			{
				bool num = Compressor == null;
				if (num)
				{
					writer = new CompressedDataWriter(this);
					switch (this.Reset())
					{
					case 1:
						Compressor = new EncryptionStreamBase((StreamAdapter)(CompressedDataWriter)writer);
						((EncryptionStreamBase)Compressor).SetCompressionLevel(this.Level);
						break;
					case 2:
						Compressor = new ZlibOutputStream((StreamAdapter)(writer as CompressedDataWriter));
						((ZlibOutputStream)Compressor).d(this.Level);
						break;
					case 3:
						Compressor = new HeaderedOutputStream(writer as CompressedDataWriter, 4096, null);
						break;
					case 0:
						Compressor = writer as CompressedDataWriter;
						break;
					default:
						throw new OpmlException(133, "Unsupported compression algorithm.");
					}
				}
				Compressor.WriteRange(Buffer, 0, BufferLength);
				BufferLength = 0;
			}
			catch (System.IO.IOException ex)
			{
				throw new OpmlException(ex, 133, "Decompress data failed.");
			}
		}

		/// <summary>
		/// Closing the compressor sends its remaining output through the writer into WriteBytes
		/// before Finish writes the last length. Finish calls Flush before this, and Flush creates
		/// Compressor.
		/// </summary>
		protected internal override void FinishBody()
		{
			try
			{
				Compressor.Close();
			}
			catch (System.IO.IOException ex)
			{
				throw new OpmlException(ex, 133, "Decompress data failed.");
			}
		}

		/// <summary>
		/// With a downstream set, only the algorithm octet is written here;
		/// BufferedPacketStream.WriteBytes sends it first and streams the compressed bytes after
		/// it. Without a downstream, RawData must hold data, or error 131 is thrown.
		/// </summary>
		protected internal override void WriteBody(ByteBuffer3 target)
		{
			OpenPgpPacket.WriteNumber(target, (int)this.algorithm, 1);
			bool num = this.HasDownstream();
			if (!num)
			{
				num = RawData.Q() > 0;
				if (!num)
				{
					throw new OpmlException(131, CryptoHelper4.GetErrorMessage(131));
				}
				target.S(RawData.r(), RawData.Q());
			}
		}

		protected internal override void ParseBody()
		{
			this.algorithm = (byte)((OpenPgpPacket)this).ReadOctets(1);
			RawData.l();
			ReadBytesTo(RawData, -1);
		}

		/// <summary>
		/// base.ToString() refills Builder with the packet description, and the lines below extend
		/// it. A packet tied to a source or downstream shows only [Dynamic Data], plus the
		/// remaining chunk length when a source is set.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Builder.l("\r\n\tCompression Algorithm: ");
			Builder.l(CryptoHelper4.GetCompressionAlgorithmName(this.Reset()));
			Builder.l("\r\n\tCompressed Data: ");
			object obj;
			bool num = !this.GetPassword() && !this.HasDownstream();
			if (!num)
			{
				Builder.l("[Dynamic Data]");
				num = !this.GetPassword();
				if (!num)
				{
					Builder.l(", len = ");
					Builder.d(ClearState());
				}
			}
			else
			{
				CryptoHelper4.AppendEncodedData(GetRawData(), this.GetRoot(), Builder);
			}
			obj = Builder.o();
			return (string)obj;
		}
	}
}
