/*
 * Compresses data through a CodecBase, optionally XORs each compressed byte with a ZipCryptoKeys
 * keystream, and passes the result to an IChannelReader. Write feeds input to the codec in slices
 * of at most 1000 bytes. It drains each slice into a shared 4096-byte buffer through Deflate,
 * which hands each chunk to WriteEncrypted. Flush and WriteCentralDirectory drain the codec and
 * then close the output. The helper methods emit little-endian integers one byte at a time through
 * SetPriority.
 */
using System;
using System.IO;

namespace Ciphers {
	
	internal partial class Model {	

		#region Instance Fields

		protected internal ZipCryptoKeys KeyStream;
		protected internal CodecBase Deflater;
		protected internal IChannelReader Output;
		private StreamRandom.ByteHolder buffer;
		internal bool UseZip64;
		internal AesKeyDeriver Options;

		#endregion

		#region Constructors

		public Model(IChannelReader baseOutputStream, CodecBase deflater) {
			this.buffer = new StreamRandom.ByteHolder();
			KeyStream = null;
			this.buffer.Data = null;
			Deflater = null;
			Output = null;

			this.Output = baseOutputStream;
			this.buffer.Data = new byte[4096];
			this.Deflater = deflater;
		}

		public Model(IChannelReader baseOutputStream) : this(baseOutputStream, new DeflateStreamCompressor()) {}

		#endregion

		#region Public API

		/// <summary>
		/// Only a DeflateStreamCompressor receives the level; any other codec ignores the call.
		/// </summary>
		public void  SetLevel(int compressionLevel) {	
			if (!(Deflater is DeflateStreamCompressor))
				return;
			((DeflateStreamCompressor) Deflater).SetLevel(compressionLevel);
		}	

		#endregion
		
		#region Private Methods

		int Deflate() {
			int result = Deflater.Transform(this.buffer.Data, 0, this.buffer.Data.Length);
			WriteEncrypted(this.buffer.Data, result);
			return result;
		}
		
		#endregion

		#region Output
			
		public void  WriteEncrypted(byte[] b, int len) {
			if (KeyStream != null) {
				for (int i = 0; i < len; ++i) {
					byte b1;
					// The keys are updated with the byte as it was before the XOR (b1), and the
					// array is overwritten in place.
					b[i] = (byte) ((b1 = b[i]) ^ KeyStream.KeyStreamByte());
					KeyStream.UpdateKeys(b1);
				}
			}
			// Zero-length chunks are never passed to the output.
			if (len > 0)
				Output.ReadChunk(b, 0, len);
		}

		public virtual void  Write(byte[] b, int off, int len) {

			while (len > 0) {
				// Example: a len of 2500 is fed to the codec as slices of 1000, 1000 and 500.
				int noDeflate = (len <= 1000) ? len : 1000;
			    
				Deflater.SetInputRange(b, off, noDeflate);
				
				while (!Deflater.IsInputExhausted()) {
					// A Transform result of zero or less while input remains means the codec made
					// no progress, so this throws instead of looping forever.
					if (Deflate() <= 0  && !Deflater.IsInputExhausted())
						throw new IOException("Failed to deflate input.");
				}
				off += noDeflate;
				len -= noDeflate;
			}
		}

		public virtual void WriteCentralDirectory()	{
			Deflater.MarkReady();
		    
			while (!Deflater.IsFinishing())
				Deflate();
			Output.Close();
		}

		public virtual void  Flush()	{			
			Deflater.MarkDone();
			
			while (!Deflater.IsReadyForInput()) {
				if (Deflate() <= 0  && !Deflater.IsReadyForInput())
					throw new CodecException(199, "Unable to deflate all input.");
			}
			
			// The bytes counted by InitializeCoder are written directly to the output, skipping
			// WriteEncrypted.
			int noWrite = Deflater.InitializeCoder(this.buffer.Data, 0, this.buffer.Data.Length);
			if (noWrite > 0)
				Output.ReadChunk(this.buffer.Data, 0, noWrite);
			
			Output.Close();
		}

		public virtual void Close() {
		    Output.Open();
		}

		#endregion

		#region Helper methods

		// writes a short in little endian form
		protected internal void  WriteInt16(int s)	{
			Output.SetPriority((byte) s);
			Output.SetPriority((byte) (s >> 8));
		}

		// writes a int in little endian form
		protected internal void  WriteInt32(int i)	{
			// Example: 0x12345678 writes the bytes 78, 56, 34, 12 in that order.
			WriteInt16(i);
			WriteInt16(i >> 16);
		}

		// writes a long in little endian form
		protected internal void WriteInt64(long i)	{
			// The low 32 bits go first, then the high 32, which keeps the whole 64-bit value
			// little-endian.
			WriteInt32((int) i);
			WriteInt32((int) (i >> 32));
		}

		internal static System.Security.Cryptography.RSAParameters ExportRsaKey<T>(T rsa, bool includePrivateParameters, int cbAlg, short hostIndex) where T : System.Security.Cryptography.RSA
		{
			return rsa.ExportParameters(includePrivateParameters);
		}

		internal static System.DateTime ParseDate<T0, T1, T2>(T2 s, T1 format, T0 provider, System.Globalization.DateTimeStyles styles, short hostIndex, int cbAlg) where T0 : System.IFormatProvider where T1 : class where T2 : class
		{
			// s and format are cast to string at runtime, so a non-string argument throws
			// InvalidCastException.
			return System.DateTime.ParseExact((string)(object)s, (string)(object)format, provider, styles);
		}

		#endregion
		
		#region Nested Types

		internal sealed class ChunkBuffer
		{
			internal byte[] Data;
			internal ushort Length;

			internal ChunkBuffer()
			{
			}
		}

		#endregion
	}
}
