using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// DATA帧
	/// </summary>
	internal sealed class DataFrame : Http2Frame
	{
		/// <summary>
		/// END_STREAM标志
		/// </summary>
		public const int EndStreamFlag = 1;
		
		/// <summary>
		/// PADDED标志
		/// </summary>
		public const int PaddedFlag = 8;
		
		
		/// <summary>
		/// 填充字节长度
		/// </summary>
		public void SetPadLength(int value) {
			// Only the low 8 bits are sent on the wire, so values above 255 are truncated in the
			// pad-length byte.
			padLength = value;
		}
		
		/// <summary>
		/// 负载数据
		/// </summary>
		public void SetPayload(byte[] value) {
			payloadBytes = value;
		}
		
		/// <summary>
		/// 复制负载数据
		/// </summary>
		public void CopyPayload(byte[] source, int offset, int count) {
			payloadBytes = new byte[count];
			ArrayCopier2.CopyArray(source, offset, payloadBytes, 0, count);
		}
		
		/// <summary>
		/// 填充字节长度
		/// </summary>
		public int GetPadLength() {
			return padLength;
		}
		
		/// <summary>
		/// 负载数据
		/// </summary>
		public new byte[] GetFrameType() {
			return payloadBytes;
		}
		
		/// <summary>
		/// 是否设置END_STREAM标志
		/// </summary>
		public bool HasEndStream() {
			// Tests the END_STREAM bit (1).
			return (GetFlags() & 1) == 1;
		}
		
		/// <summary>
		/// 设置END_STREAM标志
		/// </summary>
		public void SetEndStream() {
			SetFlags(GetFlags() | 1);
		}
		
		/// <summary>
		/// 返回Http2的DATA帧，如果填充长度为0则不填充
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer buffer = new ByteBuffer();
			
			// 如果填充长度为0则不填充
			if (padLength > 0) {
				buffer.WriteByte((byte)padLength);
				// Sets PADDED (8) only when padding is present; the flag is never cleared, so
				// serializing again with padLength 0 keeps it set.
				SetFlags(GetFlags() | 8);
			}
			
			buffer.WriteBytes(payloadBytes);
			
			if (padLength > 0) {
				// The padding is zero bytes; a frame with 10 payload bytes and padLength 5 carries
				// 1 + 10 + 5 = 16 bytes.
				buffer.WriteBytes(new byte[padLength]);
			}
			
			SetFrameType(0);
			
			SetData(buffer.ToArray());
			
			return base.Serialize();
		}
		
		/// <summary>
		/// 返回Http2的数据帧解析
		/// </summary>
		public override void Deserialize(byte[] data) {
			base.Deserialize(data);
			ByteBuffer buffer = new ByteBuffer(GetData());
			int dataLength = GetLength();
			
			// 是否有填充字节
			if ((GetFlags() & 8) == 8) {
				padLength = buffer.ReadByte();
				// Example: length 20 with pad 4 gives 20 - 1 - 4 = 15 data bytes.
				dataLength = dataLength - 1 - padLength;
				
				// Rejects padding that is as large as or larger than the whole payload, with
				// error code 1 (PROTOCOL_ERROR).
				if (GetPadLength() >= GetLength()) {
					object[] parts = new object[5];
					parts[0] = "PROTOCOL_ERROR: Receive Data Frame with PadLength ";
					parts[1] = GetPadLength();
					parts[2] = " more than dataLen ";
					parts[3] = dataLength;
					parts[4] = ".";
					throw new OpmlException(1, ColumnLookup.a(parts, '\u0312', 795));
				}
			}
			
			// 正式负载数据存储字节
			payloadBytes = buffer.ReadBytes(dataLength);
		}

		/// <summary>
		/// 填充字节长度
		/// </summary>
		private int padLength = 0;

		/// <summary>
		/// 负载数据
		/// </summary>
		private byte[] payloadBytes = null;
	}
}
