/*
 * Stream wrapper that updates a checksum over every written block and gives its base class a
 * two-byte header and a checksum footer to write.
 */
namespace Asn1Codec {
	using System;
	
	internal sealed class ZlibWriter : EncryptionStreamBase {
		
		private Adler32Checksum checksum = new Adler32Checksum();
		
		private static byte[] Header;
		
		static ZlibWriter() {
			var tmp = new byte[2];
			((byte[])tmp)[0] = 120;
			((byte[])tmp)[1] = 156;
			Header = (byte[])tmp;
		}
		
		public ZlibWriter(StreamAdapter n) : base(n) {
		}
		
		public ZlibWriter(StreamAdapter n, bool p) : base(n) {
			SetLastBlock(p);
		}

		/// <summary>
		/// Bytes reach the base writer first, then the checksum is updated over the same range, so
		/// the footer covers the data written.
		/// </summary>
		public override void WriteRange(byte[] n, int p, int t) {
			base.WriteRange(n, p, t);
			checksum.Update(n, p, t);
		}

		protected internal override void WriteHeader() {
			Chain.Write(Header, 0, 2);
		}
		
		protected internal override void WriteFooter() {
			byte[] buf = checksum.GetChecksumBytes();
			Chain.Write(buf, 0, ((System.Array)buf).Length);
		}
	}
}
