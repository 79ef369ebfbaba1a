/*
 * Builds and parses DATA frame payloads on top of Http2Frame. Serialize lays out an optional
 * pad-length byte, the data bytes and then that many zero bytes of padding, and hands the result
 * to the base header writer. Deserialize does the reverse after the base class has split off the
 * nine-byte header. The frameData segment carries both the pad length, in Length, and the data, in
 * Buffer.
 */
using System;
using System.Data.Common;
using PacketBuffer = Asn1Codec.PacketBuffer;

namespace Ciphers
{
	internal sealed class DataFrame : Http2Frame
	{
		public const int EndStreamFlag = 1;

		public const int PaddedFlag = 8;

		/// <summary>
		/// Length holds the pad length, not the data size; Buffer holds the data bytes, which
		/// GetStreamId returns.
		/// </summary>
		private CertificateChoice.Segment frameData;

		public void SetLength(int _padLength)
		{
			this.frameData.Length = _padLength;
		}

		public void SetData(byte[] _data)
		{
			this.frameData.Buffer = _data;
		}

		/// <summary>
		/// Copies into a new array, so later changes to the caller's array do not reach the frame.
		/// </summary>
		public void CopyData(byte[] _data, int _offset, int _length)
		{
			this.frameData.Buffer = new byte[_length];
			Array.Copy(_data, (long)_offset, this.frameData.Buffer, 0L, (long)_length);
		}

		public int GetDataLength()
		{
			return this.frameData.Length;
		}

		public new byte[] GetStreamId()
		{
			return this.frameData.Buffer;
		}

		public bool IsEndStream()
		{
			return (this.GetFlags() & 1) == 1;
		}

		public void SetEndStream()
		{
			this.SetFlags(this.GetFlags() | 1);
		}

		/// <summary>
		/// With a pad length of 3 and 5 data bytes the payload is 1 + 5 + 3 = 9 bytes and the
		/// padded flag (8) is set. The pad length is written as one byte, so only its low eight
		/// bits survive.
		/// </summary>
		public override byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			bool flag = this.frameData.Length > 0;
			if (flag)
			{
				buffer.AppendByte((byte)this.frameData.Length);
				this.SetFlags(this.GetFlags() | 8);
			}
			buffer.WriteBytes(this.frameData.Buffer);
			flag = this.frameData.Length > 0;
			if (flag)
			{
				buffer.WriteBytes(new byte[this.frameData.Length]);
			}
			this.SetType(0);
			this.SetPayload(buffer.ToArray());
			return base.Serialize();
		}

		public override void Deserialize(byte[] _data)
		{
			base.Deserialize(_data);
			PacketBuffer buffer = new PacketBuffer(this.GetPayload());
			int num = this.GetLength();
			bool flag = (this.GetFlags() & 8) == 8;
			if (flag)
			{
				this.frameData.Length = buffer.ReadByte();
				// The data length is the frame length minus the pad-length byte and the padding,
				// e.g. 20 - (1 + 4) = 15.
				num -= 1 + this.frameData.Length;
				flag = this.GetDataLength() >= this.GetLength();
				if (flag)
				{
					throw new CodecException(1, "PROTOCOL_ERROR: Receive Data Frame with PadLength " + this.GetDataLength() + " more than dataLen " + num + ".");
				}
			}
			this.frameData.Buffer = buffer.ReadBytesOf(num);
		}

		public DataFrame()
		{
			this.frameData.Length = 0;
			this.frameData.Buffer = null;
		}

		/// <summary>
		/// Returns the full name only when key XOR seed is 100; any other pair yields null.
		/// </summary>
		internal static string GetTypeName<T0>(T0 type, int seed, int key) where T0 : Type
		{
			if ((key ^ seed) - 100 != 0)
			{
				return null;
			}
			return type.FullName;
		}

		/// <summary>
		/// Clears the collection only when key XOR seed is 94; otherwise it does nothing.
		/// </summary>
		internal static void ClearDbParameters<T0>(T0 parameters, short seed, char key) where T0 : DbParameterCollection
		{
			if ((key ^ seed) - 94 == 0)
			{
				parameters.Clear();
			}
		}
	}
}
