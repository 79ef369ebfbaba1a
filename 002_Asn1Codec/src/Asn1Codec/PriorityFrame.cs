using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// PRIORITY帧
	/// </summary>
	internal sealed partial class PriorityFrame : Http2Frame
	{
		/// <summary>
		/// 依赖流ID
		/// </summary>
		public void SetDependency(int value) {
			dependency = value;
		}
		
		/// <summary>
		/// 权重
		/// </summary>
		public void SetWeight(int value) {
			weight = value;
		}
		
		/// <summary>
		/// 依赖流ID
		/// </summary>
		public new int GetFlags() {
			return dependency;
		}
		
		/// <summary>
		/// 取出权重
		/// </summary>
		public int GetWeight() {
			return weight;
		}
		
		/// <summary>
		/// 返回Http2的PRIORITY帧
		/// </summary>
		public override byte[] Serialize() {
			ByteBuffer buffer = new ByteBuffer();
			
			// The dependency is written as a full int32, so any exclusive bit has to be included
			// in the value by the caller.
			buffer.WriteInt32(dependency);
			
			// The weight is a single byte; values above 255 are truncated.
			buffer.WriteByte((byte)weight);
			
			// The payload is always 5 bytes: a 4-byte dependency and a 1-byte weight.
			SetFrameType(2);
			SetData(buffer.ToArray());
			return base.Serialize();
		}
		
		/// <summary>
		/// 返回Http2的PRIORITY帧解析
		/// </summary>
		public override void Deserialize(byte[] data) {
			base.Deserialize(data);
			ByteBuffer buffer = new ByteBuffer(GetData());
			dependency = buffer.ReadInt32();
			weight = buffer.ReadByte();
		}

		/// <summary>
		/// 依赖流ID
		/// </summary>
		private int dependency = 0;

		/// <summary>
		/// 权重
		/// </summary>
		private int weight = 0;
		
	}
}
