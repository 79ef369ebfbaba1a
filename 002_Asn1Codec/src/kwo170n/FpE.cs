/*
 * Compresses byte arrays piece by piece and returns each call's output. v emits the two zlibHeader
 * bytes once, feeds the checksum, and pushes input through the deflater, draining it via the
 * shared 4096-byte buffer.T. zs forces pending output out, and zb ends the stream with zs output,
 * the remaining deflated data and the checksum bytes.
 */
using System.IO;

namespace kwo170n
{
	sealed class FpE{
		
		private static byte[] zlibHeader;
		private Fva deflater;
		private bool headerWritten;
		private FdC checksum;
		private FR.W buffer;

		public FpE(){
			buffer = new FR.W();
			buffer.T = null;
			deflater = null;
			headerWritten = false;
			checksum = new FdC();
			buffer.T = new byte[4096];
			deflater = new FLa();
		}

		/// <summary>
		/// The level is applied only when the deflater is an FLa, which the constructor always
		/// creates.
		/// </summary>
		public void f(int level){
			FLa g = deflater as FLa;
			if (g!=null) {
				g.S(level);
			}
		}

		/// <summary>
		/// Copies up to 4096 bytes from the deflater; a result of zero or less tells callers no
		/// progress was made.
		/// </summary>
		private int drainOutput(ByteArrayBuilder target) {
			int produced = deflater.Yk(buffer.T, 0, buffer.T.Length);
			if (produced > 0) {
				target.B(buffer.T, 0, produced);
			}
			return produced;
		}

		public byte[] v(byte[] data) {
			return v(data, 0, data.Length);
		}

		public byte[] v(byte[] data, int offset, int count) {
			ByteArrayBuilder result = new ByteArrayBuilder();
			int chunk;
			if (!headerWritten) {
				writeHeader(result);
				headerWritten = true;
			}
			// The checksum covers the whole range before chunking; for example, count 2500 is fed
			// to the deflater as 1000, 1000 and 500.
			checksum.cG(data, offset, count);
			while (count > 0) {
				chunk = count < 1000 ? count : 1000;
				deflater.v(data, offset, chunk);
				while (!deflater.D()) {
					// If draining yields nothing while D() is still false, the loop could not end,
					// so it throws instead.
					if (drainOutput(result) <= 0) {
						if (!deflater.D()) {
							throw new IOException("Failed to deflate input.");
						}
					}
				}
				offset = offset + chunk;
				count = count - chunk;
			}
			return result.D() as byte[];
		}
		public byte[] zb() {
			ByteArrayBuilder result = new ByteArrayBuilder();

			if (!headerWritten) {
				writeHeader(result);
			}
			result.m(zs());
			deflater.m();
			while (!deflater.B()) {
				drainOutput(result);
			}
			writeChecksum(result);
			return result.D() as byte[];
		}

		public byte[] zs() {
			ByteArrayBuilder result = new ByteArrayBuilder();
			int produced;
			deflater.C();
			while (!deflater.y()) {
				if (drainOutput(result) <= 0) {
					if (!deflater.y())
					{
						throw new CodedException(199, "Unable to deflate all input.");
					}
				}
			}
			produced = deflater.Q(buffer.T, 0, buffer.T.Length);
			result.B(buffer.T, 0, produced);
			return result.D() as byte[];
		}

		private void writeHeader(ByteArrayBuilder target) {
			target.B(zlibHeader, 0, 2);
		}

		private void writeChecksum(ByteArrayBuilder target) {
			byte[] value = checksum.Mn() as byte[];
			target.B(value, 0, value.Length);
		}

		static FpE()
		{
			zlibHeader = new byte[] { 120, 156 };
		}
	}
}
