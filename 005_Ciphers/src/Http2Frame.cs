/*
 * Holds the common nine-byte frame header (24-bit payload length, type byte, flags byte, 32-bit
 * stream id) and the raw payload, and writes and reads them in that order. Subclasses build their
 * payload, call SetType and SetPayload, then call base.Serialize. On input they call
 * base.Deserialize first and then parse GetPayload. Shared fields such as Headers and LastStreamId
 * are filled by the subclasses that use them.
 */
using System;
using System.IO;
using System.Text;
using PacketBuffer = Asn1Codec.PacketBuffer;

namespace Ciphers
{
	internal class Http2Frame
	{
		public const int DataFrameType = 0;

		public const int HeadersFrameType = 1;

		public const int PriorityFrameType = 2;

		public const int RstStreamFrameType = 3;

		public const int SettingsFrameType = 4;

		public const int PushPromiseFrameType = 5;

		public const int PingFrameType = 6;

		public const int GoAwayFrameType = 7;

		public const int WindowUpdateFrameType = 8;

		public const int ContinuationFrameType = 9;

		public const int ContinuationCode = 9;

		public const int WindowUpdateCode = 8;

		public const int SettingsCode = 4;

		public const int NoError = 0;

		public const int ProtocolError = 1;

		public const int InternalError = 2;

		public const int FlowControlError = 3;

		public const int SettingsTimeout = 4;

		public const int StreamClosed = 5;

		public const int FrameSizeError = 6;

		public const int RefusedStream = 7;

		public const int Cancel = 8;

		public const int CompressionError = 9;

		public const int ConnectError = 10;

		public const int EnhanceYourCalm = 11;

		public const int InadequateSecurity = 12;

		public const int Http11Required = 13;

		/// <summary>
		/// The fixed client preface that the HTTP/2 standard sends once before any frame.
		/// </summary>
		public const string ConnectionPreface = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";

		private int frameLength;

		private int frameType;

		private int frameFlags;

		private byte[] payload;

		/// <summary>
		/// Only Offset is used, and it holds the stream id.
		/// </summary>
		private BerSegment.Frame streamIdFrame;

		internal ObjectList Headers;

		internal int LastStreamId;

		internal int Dependency;

		internal int WindowSize;

		public int GetLength()
		{
			return this.frameLength;
		}

		public new int GetType()
		{
			return this.frameType;
		}

		public int GetFlags()
		{
			return this.frameFlags;
		}

		public int GetStreamId()
		{
			return this.streamIdFrame.Offset;
		}

		public byte[] GetPayload()
		{
			return this.payload;
		}

		public void SetType(int v)
		{
			this.frameType = v;
		}

		public void SetFlags(int v)
		{
			this.frameFlags = v;
		}

		public void SetStreamId(int v)
		{
			this.streamIdFrame.Offset = v;
		}

		public void SetPayload(byte[] v)
		{
			this.payload = v;
		}

		/// <summary>
		/// The length is written as zero and patched at position 0 once the payload is in, so it
		/// always equals the payload size. A null payload gives length 0 and no payload bytes.
		/// </summary>
		public virtual byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteInt24(0);
			buffer.AppendByte((byte)this.frameType);
			buffer.AppendByte((byte)this.frameFlags);
			buffer.WriteInt32(this.streamIdFrame.Offset);
			bool flag = this.payload != null;
			if (flag)
			{
				buffer.WriteBytes(this.payload);
			}
			buffer.SetInt24(0, (this.payload != null) ? this.payload.Length : 0);
			return buffer.ToArray();
		}

		public virtual void Deserialize(byte[] _data)
		{
			PacketBuffer buffer = new PacketBuffer(_data);
			this.frameLength = buffer.ReadInt24();
			this.frameType = buffer.ReadByte();
			this.frameFlags = buffer.ReadByte();
			this.streamIdFrame.Offset = buffer.ReadInt32();
			// Reads exactly the declared length, so any bytes past this frame in _data are
			// ignored.
			this.payload = buffer.ReadBytesOf(this.frameLength);
		}

		public Http2Frame()
		{
			this.frameLength = 0;
			this.frameType = 0;
			this.frameFlags = 0;
			this.streamIdFrame.Offset = 0;
			this.payload = null;
		}

		/// <summary>
		/// Decodes only when seed XOR key is 31; otherwise it returns null.
		/// </summary>
		internal static char[] DecodeChars<T0>(T0 encoding, byte[] bytes, int index, int count, int seed, short key) where T0 : Encoding
		{
			if ((seed ^ key) - 31 != 0)
			{
				return null;
			}
			return encoding.GetChars(bytes, index, count);
		}

		/// <summary>
		/// Returns IntPtr.Zero unless key XOR seed is 97.
		/// </summary>
		internal static IntPtr GetHandle<T0>(T0 stream, int seed, short key) where T0 : FileStream
		{
			if ((key ^ seed) - 97 != 0)
			{
				return IntPtr.Zero;
			}
			return stream.Handle;
		}

		internal sealed class FrameCounters
		{
			internal long[] Samples;

			internal int Count;

			internal FrameCounters()
			{
			}
		}
	}
}
