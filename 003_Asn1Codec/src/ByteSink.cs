using System.Security;
using System.Security.Cryptography;


namespace Asn1Codec
{
	internal abstract class ByteSink {
		/// <summary>
		/// Writes count bytes from buffer at offset to the sink at position.
		/// </summary>
		public abstract void Write(long position, byte[] buffer, int offset, int count);

		public abstract long Measure(byte[] buffer, int offset, int count);

		protected ByteSink() {
		}
	}
}
