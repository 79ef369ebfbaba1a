using System;

namespace Asn1Codec
{
	internal partial class Frame
	{
		public const int NoError = 0;
		public const int ProtocolError = 1;
		public const int InternalError = 2;
		public const int FlowControlError = 3;
		public const int SettingsTimeout = 4;
		public const int StreamClosed = 5;
		public const int FrameSizeError = 6;
		public const int RefusedStream = 7;
		public const int CancelError = 8;
		public const int CompressionError = 9;
		public const int CompressionErrorCode = 9;
		public const int CancelErrorCode = 8;
		public const int SettingsTimeoutCode = 4;
		public const int NoErrorAlt = 0;
		public const int ProtocolErrorAlt = 1;
		public const int InternalErrorAlt = 2;
		public const int FlowControlErrorAlt = 3;
		public const int SettingsTimeoutAlt = 4;
		public const int StreamClosedAlt = 5;
		public const int FrameSizeErrorAlt = 6;
		public const int RefusedStreamAlt = 7;
		public const int CancelErrorAlt = 8;
		public const int CompressionErrorAlt = 9;
		public const int ConnectErrorAlt = 10;
		public const int EnhanceYourCalm = 11;
		public const int InadequateSecurity = 12;
		public const int Http11Required = 13;
		public const string ConnectionPreface = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";
		private TableNameRewriter.ScratchState header = new TableNameRewriter.ScratchState();
		internal bool EndStream;
		internal ObjectStack2 HeaderList;
		internal int PendingSize;
		internal int PromisedStreamId;
		internal byte[] Payload;

		public int GetPayloadLength()
		{
			return header.FirstValue;
		}

		public int GetFrameType()
		{
			return header.SecondValue;
		}

		public int GetFlags()
		{
			return header.ThirdValue;
		}

		public int GetStreamId()
		{
			return header.FourthValue;
		}

		public byte[] GetPayload()
		{
			return header.ByteBuffer;
		}

		public void SetFrameType(int value)
		{
			Frame frame = this;
			int type = value;
			frame.header.SecondValue = type;
		}

		public void SetFlags(int value)
		{
			Frame frame = this;
			int flags = value;
			frame.header.ThirdValue = flags;
		}

		public void SetStreamId(int value)
		{
			Frame frame = this;
			int streamId = value;
			frame.header.FourthValue = streamId;
		}

		public void SetPayload(byte[] value)
		{
			Frame frame = this;
			Array payload = value;
			frame.header.ByteBuffer = payload as byte[];
		}

		public virtual byte[] Serialize()
		{
			PacketBuffer buffer = new PacketBuffer();
			buffer.WriteInt24(0);
			buffer.WriteByte((byte) header.SecondValue);
			buffer.WriteByte((byte) header.ThirdValue);
			buffer.WriteInt32(header.FourthValue);
			if (header.ByteBuffer != null)
			{
				buffer.WriteBytes(header.ByteBuffer);
			}

			buffer.SetInt24At(0, header.ByteBuffer == null ? 0 : header.ByteBuffer.Length);
			return buffer.ToArray();
		}

		public virtual void Deserialize(byte[] data)
		{
			PacketBuffer buffer = new PacketBuffer(data);
			header.FirstValue = buffer.ReadInt24();
			header.SecondValue = buffer.ReadByte();
			header.ThirdValue = buffer.ReadByte();
			header.FourthValue = buffer.ReadInt32();
			header.ByteBuffer = buffer.ReadBytes(header.FirstValue);
		}

		internal sealed class FrameContext
		{
			internal WebContext Holder;
			internal FrameContext() { }
		}
	}
}
