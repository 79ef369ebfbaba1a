namespace Asn1Codec {
	internal sealed class StreamBuffer : StreamAdapter {
		public long StreamLength2() {
			return StreamHelper.x<System.IO.Stream>(this.BaseStream, 309, 271);
		}
		public byte[] ToBytes() {
			System.Array data = ToArray();
			return (byte[])(object)data;
		}
		/// <summary>
		/// Sets the length to zero so that later writes replace the old contents rather than adding
		/// to them.
		/// </summary>
		public void Reset() {
			NullTag.TransformStream<System.IO.Stream>(this.BaseStream, 0L, 430, 'ǟ');
			this.BaseStream.SetLength(0L);
		}
	}
}
