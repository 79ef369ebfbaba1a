/*
 * Compresses byte arrays in pieces. The first output starts with a two-byte header, each input
 * range is deflated through a DeflateEngine, and the final call appends the remaining compressed
 * data and a checksum over all input. The expected order is Compress or CompressRange any number
 * of times, then CompressFinal once. Each call returns only the bytes produced during that call,
 * so callers concatenate the results.
 */
namespace Asn1Codec {
	using System;
	using System.IO;
	
	
	internal sealed class ZlibCompressor {
		/// <summary>
		/// Two fixed header bytes, set in the static constructor and written once before any
		/// compressed data.
		/// </summary>
		private static byte[] Header;
		private CoderBase inputStream;
		private Adler32Checksum checksum;
		/// <summary>
		/// 4096-byte scratch area into which each DeflateChunk call drains encoder output.
		/// </summary>
		private byte[] buffer;
		private bool headerWritten;
		
		public ZlibCompressor() {
			object tmp = null;
			this.buffer = tmp as byte[];
			inputStream = null;
			headerWritten = false;
			checksum = new Adler32Checksum();
			tmp = new byte[4096];
			this.buffer = tmp as byte[];
			inputStream = new DeflateEngine();
		}
		
		public void SetLevel(int s) {
			if ((object)inputStream is DeflateEngine) ((DeflateEngine)inputStream).SetLevel(s);
		}
		
		/// <summary>
		/// Returns how many bytes the encoder produced; zero or less means nothing was appended.
		/// </summary>
		private int DeflateChunk(ByteBuffer3 o) {
			int n = inputStream.EncodeBlock(buffer, 0, buffer.Length);
			if (n > 0) {
				o.Append(buffer, 0, n);
			}
			return n;
		}
		
		public byte[] Compress(byte[] i) {
			object result = CompressRange(i, 0, i.Length);
			return result as byte[];
		}

		public byte[] CompressRange(byte[] input, int offset, int length) {
			object o = new ByteBuffer3();
			if (!headerWritten) {
				WriteHeader((ByteBuffer3)o);
				headerWritten = true;
			}
			checksum.Update(input, offset, length);
			while(length > 0){
				// Input reaches the encoder in segments of at most 1000 bytes; for example, 2500
				// bytes become 1000, 1000 and 500.
				int segLen = (length < 1000 ? length : 1000);
				inputStream.SetInputBuffer(input, offset, segLen);
				while (!inputStream.IsInputConsumed()) {
					// If the encoder yields no output while input remains, it cannot progress, so
					// an IOException ends the loop instead of letting it spin.
					if (DeflateChunk((ByteBuffer3)o) <= 0) {
						if (!inputStream.IsInputConsumed()) {
							throw new System.IO.IOException("Failed to deflate input.");
						}
					}
				}
				offset += segLen;
				length -= segLen;
			}
			return ((ByteBuffer3)o).ToArray() as byte[];
		}
		
		public byte[] CompressFinal() {
			ByteBuffer3 o = new ByteBuffer3();
			// Writes the header only when no earlier call did, without setting headerWritten.
			if (!headerWritten) {
				WriteHeader((ByteBuffer3)o);
			}
			((ByteBuffer3)o).Append(FinishCompression());
			inputStream.StartRunning();
			
			// Drains the encoder until it reports finished, so all compressed data precedes the
			// checksum.
			while (!inputStream.IsFinished()) {
				DeflateChunk((ByteBuffer3)o);
			}
			this.WriteChecksum(o);
			return ((ByteBuffer3)o).ToArray() as byte[];
		}
		
		public byte[] FinishCompression() {
			ByteBuffer3 o = new ByteBuffer3();
			// Flushes the encoder and drains it until idle, throwing if it stalls with data left,
			// then appends whatever FinishBlock writes.
			inputStream.StartFlushing();
			while (!inputStream.IsIdle()) {
				if (DeflateChunk((ByteBuffer3)o) <= 0){
					if (!inputStream.IsIdle())
						throw new OpmlException(199, "Unable to deflate all input.");
				}
			}
			
			int n = inputStream.FinishBlock(buffer, 0, buffer.Length);
			o.Append(buffer, 0, n);
			return o.ToArray() as byte[];
		}
		
		private void WriteHeader(ByteBuffer3 o) {
			o.Append(Header, 0, 2);
		}
		
		private void WriteChecksum(ByteBuffer3 o) {
			object buf = checksum.GetChecksumBytes();
			o.Append(buf as byte[], 0, ((System.Array)buf).Length);
		}
		static ZlibCompressor() {
			var tmp = new byte[2];
			((byte[])tmp)[0] = 120;
			((byte[])tmp)[1] = 156;
			Header = (byte[])tmp;			
		}
		
	}
	
}
