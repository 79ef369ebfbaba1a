using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// RST_STREAM帧
	/// </summary>
	internal sealed class RstStreamFrame : Http2Frame
	{
		/// <summary>
		/// 错误码
		/// </summary>
		public void SetErrorCode(int value) {
			errorCode = value;
		}
		
		/// <summary>
		/// 错误码
		/// </summary>
		public int GetErrorCode() {
			return errorCode;
		}
		
		/// <summary>
		/// 返回Http2的RST_STREAM帧
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer buffer = new ByteBuffer();
			
			buffer.WriteInt32(errorCode);
			
			// The payload is exactly the 4-byte error code; use the error constants in Http2Frame,
			// for example 8 for CANCEL.
			SetFrameType(3);
			SetData(buffer.ToArray());
			return base.Serialize();
		}
		
		/// <summary>
		/// 返回Http2的RST_STREAM帧解析
		/// </summary>
		public override void Deserialize(byte[] data) {
			base.Deserialize(data);
			ByteBuffer buffer = new ByteBuffer(GetData());
			// Reads 4 bytes whatever the declared length, so a shorter payload fails inside
			// ByteBuffer.
			errorCode = buffer.ReadInt32();
		}

		/// <summary>
		/// 错误码
		/// </summary>
		private int errorCode = 0;
	}
}
