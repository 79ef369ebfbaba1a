using System;
using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// HTTP/2帧基类
	/// </summary>
	internal class Http2Frame
	{
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int DataType = 0;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int HeadersType = 1;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int PriorityType = 2;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int RstStreamType = 3;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int SettingsType = 4;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int PushPromiseType = 5;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int PingType = 6;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int GoAwayType = 7;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int WindowUpdateType = 8;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int ContinuationType = 9;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int ContinuationAlias = 9;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int WindowUpdateAlias = 8;
		
		/// <summary>
		/// FRAME类型
		/// </summary>
		public const int SettingsAlias = 4;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int NoError = 0;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int ProtocolError = 1;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int InternalError = 2;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int FlowControlError = 3;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int SettingsTimeout = 4;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int StreamClosed = 5;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int FrameSizeError = 6;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int RefusedStream = 7;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int CancelError = 8;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int CompressionError = 9;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int ConnectError = 10;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int EnhanceYourCalm = 11;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int InadequateSecurity = 12;
		
		/// <summary>
		/// FRAME错误码
		/// </summary>
		public const int Http11Required = 13;
		
		/// <summary>
		/// Http/2.0请求头的连接前言
		/// </summary>
		public const string ConnectionPrefaceText = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";
		
		internal int Length;

		internal int FrameType;

		internal byte[] Payload;

		internal EntryList Headers;

		internal int Flags;
		
		
		/// <summary>
		/// 取出帧长度
		/// </summary>
		public int GetLength() {
			return frameLength;
		}
		
		/// <summary>
		/// 取出类型
		/// </summary>
		public int GetFrameType() {
			return frameType;
		}
		
		/// <summary>
		/// 标志
		/// </summary>
		public int GetFlags() {
			return frameFlags;
		}
		
		/// <summary>
		/// 流ID
		/// </summary>
		public int GetStreamId() {
			return streamId;
		}
		
		/// <summary>
		/// 取出负载数据
		/// </summary>
		public byte[] GetData() {
			return payloadData;
		}
		
		/// <summary>
		/// 帧类型
		/// </summary>
		public void SetFrameType(int value) {
			frameType = value;
		}
		
		/// <summary>
		/// 标志
		/// </summary>
		public void SetFlags(int value) {
			frameFlags = value;
		}
		
		/// <summary>
		/// 流ID
		/// </summary>
		public void SetStreamId(int value) {
			streamId = value;
		}
		
		/// <summary>
		/// 负载数据
		/// </summary>
		public void SetData(byte[] value) {
			payloadData = value;
		}
		
		/// <summary>
		/// 虚化方法，重载后返回该帧字节流
		/// </summary>
		public virtual byte[] Serialize() {
			// Header layout: a 3-byte length, 1 type byte, 1 flags byte and a 4-byte stream ID,
			// which makes 9 bytes before the payload.
			ByteBuffer buffer = new ByteBuffer();
			
			// 长度占位，写完负载后回填
			buffer.WriteInt24(0);
			buffer.WriteByte((byte)frameType);
			buffer.WriteByte((byte)frameFlags);
			// The stream ID is written as a full int32, so a negative value would set the top bit.
			buffer.WriteInt32(streamId);
			
			if (payloadData != null) {
				buffer.WriteBytes(payloadData);
			}
			
			// The length counts only the payload, never the 9-byte header; a null payload gives
			// length 0 and an empty body.
			buffer.PutInt24(0, payloadData == null ? 0 : payloadData.Length);
			return buffer.ToArray();
		}
		
		/// <summary>
		/// 虚化方法，重载后解析
		/// </summary>
		public virtual void Deserialize(byte[] data) {
			ByteBuffer buffer = new ByteBuffer(data);
			// The length read here sets how many payload bytes are read; the field getters and
			// setters use the private backing fields, not the internal fields Length, FrameType,
			// Payload and Flags.
			frameLength = buffer.ReadInt24();
			frameType = buffer.ReadByte();
			frameFlags = buffer.ReadByte();
			streamId = buffer.ReadInt32();
			// Whatever follows frameLength bytes in data is ignored.
			payloadData = buffer.ReadBytes(frameLength);
		}

		/// <summary>
		/// 帧长度
		/// </summary>
		private int frameLength = 0;

		/// <summary>
		/// 帧类型
		/// </summary>
		private int frameType = 0;

		/// <summary>
		/// 标志
		/// </summary>
		private int frameFlags = 0;

		/// <summary>
		/// 流ID
		/// </summary>
		private int streamId = 0;

		/// <summary>
		/// 负载数据
		/// </summary>
		private byte[] payloadData = null;
	}
}
