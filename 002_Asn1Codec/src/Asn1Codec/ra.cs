/*
 * Reads and writes ZIP archive data through layered streams. On the read side, ZipCryptoReadStream
 * decrypts traditional ZipCrypto data after checking its 12-byte header. CrcVerifyStream checks a
 * CRC-32 when it is closed, and RangeReadStream limits reads to a byte window of a DataSource. On
 * the write side, ZipFileWriter opens an existing archive, loads its entries and builds a
 * ZipWriterFacade over a ZipEntryWriteStream; the first new entry overwrites the old central
 * directory. ZipOutputStream3 writes local headers with zeroed slots and records named restore
 * points, then seeks back on CloseEntry to fill in the CRC and sizes. WriteCentralDirectory lists
 * every recorded entry, writes the end records, then refuses further entries; for AES entries an
 * AesEncryptStream is swapped in as Output until the entry closes.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// The constructor reads and checks the 12-byte encryption header, so the wrapped stream must
	/// sit at the start of that header. After that, each byte is XORed with the keystream and the
	/// keys are updated with the resulting plain byte.
	/// </summary>
	internal sealed class ZipCryptoReadStream : OutputStream
	{
		internal OutputStream inner;

		internal ZipCryptoKeys keyState;

		/// <summary>
		/// Bits 24 to 31 of this value are one accepted value for the last header byte.
		/// </summary>
		internal long checkHigh;

		/// <summary>
		/// Bits 8 to 15 of this value are the other accepted value; the header passes if its last
		/// byte matches either one.
		/// </summary>
		internal long checkLow;

		public ZipCryptoReadStream(OutputStream d, byte[] p, long t, long w)
		{
			this.inner = d;
			this.keyState = new ZipCryptoKeys(p);
			this.checkHigh = t;
			this.checkLow = w;
			this.CheckHeader();
		}

		/// <summary>
		/// Every header byte is decrypted and fed into UpdateKeys, so after the loop the key state
		/// lines up with the first byte of entry data. Only byte 11 is compared.
		/// </summary>
		private void CheckHeader()
		{
			byte num = 0;
			while ((int)num <= 11)
			{
				int num1 = this.inner.ReadByte();
				if (num == 11)
				{
					byte num2 = (byte)(num1 ^ this.keyState.DecryptByte());
					// Example: checkHigh 0x1A2B3C4D gives 0x1A and checkLow 0x1234 gives 0x12, so
					// a decrypted last byte of 0x1A or 0x12 is accepted.
					byte num3 = (byte)(this.checkHigh >> 24);
					byte num4 = (byte)(this.checkLow >> 8);
					if ((int)num2 != (int)num3 && (int)num2 != (int)num4)
					{
						throw new MimeCodecException(105, "The password supplied is incorrect.");
					}
				}
				this.keyState.UpdateKeys((byte)(num1 ^ this.keyState.DecryptByte()));
				num = (byte)(num + 1);
			}
		}

		public override int ReadByte()
		{
			// The end-of-stream value -1 is returned without touching the keys. Otherwise the
			// decrypted byte comes back in 0..255.
			int num;
			int num1 = this.inner.ReadByte();
			if (num1 == -1)
			{
				num = -1;
			}
			else
			{
				// In C#, & binds tighter than ^, so the input byte is masked first and then XORed
				// with the keystream byte.
				int num2 = num1 & 255 ^ this.keyState.DecryptByte();
				this.keyState.UpdateKeys((byte)num2);
				num = num2 & 255;
			}
			return num;
		}

		/// <summary>
		/// Decrypts in place only the count the inner stream actually returned. A zero or negative
		/// count skips the loop and is passed back unchanged.
		/// </summary>
		public override int Read(byte[] d, int p, int t)
		{
			int num;
			int num1 = this.inner.Read(d, p, t);
			for (int i = 0; i < num1; i++)
			{
				d[p + i] = (byte)(d[p + i] ^ this.keyState.DecryptByte());
				// The keys must be updated with the plain byte right after it is produced, because
				// the next keystream byte depends on it.
				this.keyState.UpdateKeys(d[p + i]);
			}
			num = num1;
			return num;
		}
	}

	/// <summary>
	/// Passes bulk reads through and, when checking is enabled, adds every byte read to a running
	/// CRC-32. Single-byte reads and Available throw, so all data has to come through Read to be
	/// counted.
	/// </summary>
	internal sealed class CrcVerifyStream : OutputStream
	{
		internal OutputStream inner;

		internal Crc32Algorithm crcState;

		internal int expectedCrc;

		/// <summary>
		/// When p is false, crcState stays null, and Read and Close skip all CRC work.
		/// </summary>
		public CrcVerifyStream(OutputStream c, int d, bool p)
		{
			this.inner = c;
			if (p)
			{
				this.crcState = new Crc32Algorithm();
				this.expectedCrc = d;
			}
		}

		public override int Available()
		{
			throw new IOException("Method not supported");
		}

		public override int ReadByte()
		{
			throw new IOException("Method not supported");
		}

		public override long Seek(long c)
		{
			long num = this.inner.Seek(c);
			return num;
		}

		public override int Read(byte[] c, int d, int p)
		{
			int num = this.inner.Read(c, d, p);
			if (this.crcState != null)
			{
				this.crcState.AppendBytes(c, d, num);
			}
			return num;
		}

		public override void Close()
		{
			this.inner.Close();
			// The inner stream is closed before the comparison, so it stays closed even when the
			// check throws. The int goes through uint before widening, so -1 compares as
			// 4294967295, matching an unsigned hash value.
			if (this.crcState != null && (long)(uint)this.expectedCrc != this.crcState.GetCurrentHash())
			{
				throw new MimeCodecException(127, "The CRC checksum is incorrect.");
			}
		}
	}

	/// <summary>
	/// Presents the window from start to start+length of a DataSource as a stream. position is
	/// absolute, and each read seeks the source to it first, so reads stay correct even if the
	/// source is moved between calls.
	/// </summary>
	internal sealed class RangeReadStream : OutputStream
	{
		internal DataSource source;

		internal long position;

		internal long end;

		public RangeReadStream(DataSource c, long d, long p)
		{
			this.source = c;
			this.position = d;
			// Example: start 100 and length 50 give end 150; reads stop once position reaches 150.
			this.end = d + p;
		}

		public RangeReadStream(HttpContextHelper c, long d, long p)
		{
			this.source = new DataSource(c);
			this.position = d;
			this.end = d + p;
		}

		public override int Available()
		{
			int cmp = (int)(this.end - this.position);
			return cmp;
		}

		public override int ReadByte()
		{
			int num;
			if (this.position != this.end)
			{
				// Post-increment: the source seeks to the old position, and the field already
				// points at the next byte.
				DataSource mJ = this.source;
				long cmp = this.position;
				this.position = cmp + 1L;
				mJ.SetPosition(cmp);
				num = this.source.ReadRawByte() & 255;
			}
			else
			{
				num = -1;
			}
			return num;
		}

		public override int Read(byte[] c, int d, int p)
		{
			int num;
			// Requests are clamped to the bytes left. Example: position 140, end 150 and a request
			// for 32 read only 10; at the end the result is -1 without touching the source.
			if ((long)p > this.end - this.position)
			{
				p = (int)(this.end - this.position);
				if (p == 0)
				{
					num = -1;
					return num;
				}
			}
			this.source.SetPosition(this.position);
			int num1 = this.source.Read(c, d, p);
			if (num1 > 0)
			{
				// The position advances by the count actually read.
				this.position += (long)num1;
			}
			num = num1;
			return num;
		}

		/// <summary>
		/// Moves forward by up to the bytes left and returns how far it moved. A negative request
		/// moves nothing and returns 0. Example: position 140, end 150, Seek(25) moves 10 and
		/// returns 10.
		/// </summary>
		public override long Seek(long c)
		{
			long num;
			if (c < (long)0)
			{
				num = 0L;
			}
			else
			{
				if (c > this.end - this.position)
				{
					c = this.end - this.position;
				}
				this.position += c;
				num = c;
			}
			return num;
		}
	}

	/// <summary>
	/// Appends entries to an existing archive file. The constructor opens the file read-write,
	/// reads its central directory into Entries and CentralDirectoryOffset, then passes the Zip64
	/// setting and the existing entries to the writer, so the final directory lists both old and
	/// new entries.
	/// </summary>
	internal sealed class ZipFileWriter : ZipArchive3, ZipOutputStream2
	{
		void ZipOutputStream2.SetLevel(int f) { this.SetCompressionLevel(f); }
		void ZipOutputStream2.SetUseZip64(bool f) { this.SetZip64(f); }
		void ZipOutputStream2.PutNextEntry(ZipEntry2 f) { this.PutEntry(f); }
		/// <summary>
		/// The interface's SetBufferSize sets the archive offset where the next local header goes.
		/// </summary>
		void ZipOutputStream2.SetBufferSize(long f) { this.SetOffset(f); }
		internal ZipWriterFacade writer;

		internal HttpContextHelper zipStream = null;

		public ZipFileWriter(string f, CodecBase j, string n, ArchiveOptions ac) : base(ac)
		{
			this.FilePath = f;
			this.EncodingName = n;
			if (!(new FileItem(f)).IsAccessible())
			{
				throw new IOException(string.Concat("File ", f, " does not exist or has been deleted."));
			}
			else
			{
				this.ArchiveStream = new DataSource(f, "rw");
				try
				{
					this.zipStream = this.ArchiveStream.GetRandomAccessFile();
					this.writer = new ZipWriterFacade(this.zipStream, j, n);
					this.ReadCentralDirectory();
					this.writer.SetZip64(this.ForceZip64);
					this.writer.AddEntries(this.Entries);
				}
				catch (Exception qu)
				{
					Exception qu1 = qu;
					try
					{
						this.ArchiveStream.Flush();
					}
					catch (Exception)
					{
					}
					throw qu1;
				}
				return;
			}
		}

		public void SetZip64(bool f)
		{
			this.writer.SetZip64(f);
			return;
		}

		public void SetLeaveOpen2(bool f)
		{
			this.writer.SetLeaveOpen2(f);
			return;
		}

		/// <summary>
		/// The writer writes the central directory and flushes its sink before the base class
		/// closes.
		/// </summary>
		public override void Close()
		{
			this.writer.Close();
			base.Close();
			return;
		}

		/// <summary>
		/// On the first entry after opening, the old central directory is cut off. Its offset
		/// becomes the write position, the file length and the writer's next header offset, and a
		/// "restore" mark is placed there. The offset is then zeroed so this runs only once, and
		/// Restore can later return to this point.
		/// </summary>
		public void PutEntry(ZipEntry2 f)
		{
			if (this.CentralDirectoryOffset != (long)0)
			{
				this.ArchiveStream.SetPosition(this.CentralDirectoryOffset);
				this.zipStream.SetLength(this.CentralDirectoryOffset);
				this.writer.SetOffset(this.CentralDirectoryOffset);
				this.writer.MarkRestorePoint();
				this.CentralDirectoryOffset = (long)0;
			}
			this.writer.PutEntry(f);
			return;
		}

		public void Restore()
		{
			this.writer.Restore();
			return;
		}

		public void Write(byte[] f, int j, int n)
		{
			this.writer.Write(f, j, n);
			return;
		}

		public void WriteByte(int f)
		{
			this.writer.WriteByte(f);
			return;
		}

		public void SetCompressionLevel(int f)
		{
			this.writer.SetCompressionLevel(f);
			return;
		}

		public void CloseEntry()
		{
			this.writer.CloseEntry();
			return;
		}

		public void Finish()
		{
			this.writer.Finish();
			return;
		}

		public void SetComment(string f)
		{
			this.writer.SetComment(f);
			return;
		}

		public void SetOffset(long f)
		{
			this.writer.SetOffset(f);
			return;
		}
	}

	/// <summary>
	/// Fixed sizes, field offsets and signatures of ZIP records, plus two limits that the writer
	/// compares against 64-bit sizes and offsets.
	/// </summary>
	internal sealed class ZipFormat
	{
		public const int LocalHeaderSize = 30;

		public const int LocalFileSignature = 67324752;

		public const int VersionNeededToExtract = 4;

		public const int GeneralPurposeBitOffset = 6;

		public const int CrcOffset = 14;

		public const int FileNameLengthOffset = 26;

		public const int ZipLocalExtraOffset = 30;

		public const int EncryptedFlag = 1;

		public const int AesExtraFieldId = 39169;

		public const int CompressedSizeOffset = 23;

		public const int DataDescriptorSignature = 134695760;

		public const int UncompressedSizeOffset = 16;

		public const int Zip64EndSignature = 101075792;

		public const int Zip64LocatorSignature = 117853008;

		public const int Zip64ExtraSize = 20;

		public const int CentralFileSignature = 33639248;

		public const int CentralHeaderFixedSize = 46;

		public const int ZipFlagSize = 6;

		public const int LongSize = 8;

		public const int AuthCodeLength = 10;

		public const int LocalExtraLengthOffset = 28;

		public const int CentralHeaderSize = 30;

		public const int EndOfCentralOffset = 32;

		public const int LocalHeaderOffsetField = 42;

		public const int EndOfCentralSignature = 101010256;

		public const int EndOfCentralSize = 22;

		public const int WindowsTimeSize = 10;

		public const int NtfsTagSize = 16;

		public const int ZipMinimumVersion = 20;

		public const int MaxCommentLength = 65557;

		public const int Zip32MaxCountLimit = 65534;

		/// <summary>
		/// The end-of-central-directory record writes -1 instead of the central directory offset
		/// once the offset exceeds this value.
		/// </summary>
		public static long Zip64Threshold;

		/// <summary>
		/// Sizes and offsets larger than this value are written as -1 in a central directory record
		/// and moved into its Zip64 extra field.
		/// </summary>
		public static long Zip32Maximum;

		static ZipFormat()
		{
			ZipFormat.Zip64Threshold = (long)4200000000;
			ZipFormat.Zip32Maximum = (long)4294967294;
		}

		public ZipFormat()
		{
		}
	}

	/// <summary>
	/// Placed as Output for an AES entry. It writes the salt and password verifier at once, then
	/// encrypts data in 16-byte blocks, holding a partial block until more data arrives or the
	/// stream finishes. Each ciphertext block is also fed to the HMAC, and the first 10 bytes of
	/// the HMAC are written at the end.
	/// </summary>
	internal sealed class AesEncryptStream : BufferSinkBase
	{
		void BufferSinkBase.SetFinal(bool c) { this.SetLeaveOpen(c); }
		void BufferSinkBase.SetLevel(int c) { this.WriteByte(c); }
		void BufferSinkBase.Begin() { this.FinishStream(); }
		void BufferSinkBase.End() { this.Flush(); }
		void BufferSinkBase.Flush() { this.Truncate(); }
		void BufferSinkBase.SetName(string c) { this.MarkRestorePoint(c); }
		bool BufferSinkBase.HasEntry(string c) { return this.TryRestore(c); }
		bool BufferSinkBase.IsFinished() { return this.UsesDataDescriptor(); }
		public const int BlockSize = 16;

		internal BufferSinkBase inner;

		internal byte[] encryptionKey;

		internal byte[] macKey;

		internal byte[] salt;

		internal byte[] passwordVerifier;

		internal AesCtrKeystream cipher;

		internal HmacSha12 hmac;

		/// <summary>
		/// Counts only the salt, the verifier and the 10-byte authentication code, never the data
		/// bytes. CloseEntry adds this count to the entry's data byte count.
		/// </summary>
		internal int bytesWritten;

		internal bool finished;

		/// <summary>
		/// Holds a partial plaintext block; its first pendingCount bytes are valid, and between
		/// calls pendingCount stays in 0..15.
		/// </summary>
		internal byte[] counterBlock;

		internal int pendingCount;

		/// <summary>
		/// Key setup failures come back as IOException. The salt and verifier are written to the
		/// inner sink before any ciphertext, so they come first in the entry data.
		/// </summary>
		public AesEncryptStream(BufferSinkBase c, int d, byte[] e, EncryptionKeys f)
		{
			this.encryptionKey = null;
			this.macKey = null;
			this.salt = null;
			this.passwordVerifier = null;
			this.cipher = null;
			this.hmac = null;
			this.bytesWritten = 0;
			this.finished = false;
			this.counterBlock = new byte[16];
			this.pendingCount = 0;
			this.inner = c;
			try
			{
				this.Initialize(d, e, f);
			}
			catch (Exception exception)
			{
				throw new IOException(MimeCodecException.GetExceptionText(exception));
			}
			c.Write(this.salt, 0, this.salt.Length);
			c.Write(this.passwordVerifier, 0, this.passwordVerifier.Length);
			this.bytesWritten = this.bytesWritten + (this.salt.Length + this.passwordVerifier.Length);
		}

		public int GetBytesWritten()
		{
			int num = this.bytesWritten;
			return num;
		}

		/// <summary>
		/// EncryptionKeys derives everything from the password bytes and the strength c; salt, keys
		/// and verifier are read back only after GenerateKeys.
		/// </summary>
		private void Initialize(int c, byte[] d, EncryptionKeys e)
		{
			AesKeyStrength2 cv = new AesKeyStrength2(c);
			e.GenerateKeys(d, cv);
			this.salt = e.GetSalt();
			this.encryptionKey = e.GetEncryptionKey();
			this.macKey = e.GetHmacKey();
			this.passwordVerifier = e.GetPasswordVerifier();
			try
			{
				this.cipher = new AesCtrKeystream(this.encryptionKey);
				this.hmac = new HmacSha12(this.macKey);
				HashDigestField.InitializeHash<HashAlgorithm>(this.hmac, 925, 'π');
			}
			catch (Exception exception)
			{
				Exception exception1 = exception;
				throw new IOException(MimeCodecException.GetExceptionText(exception1));
			}
		}

		public void SetLeaveOpen(bool c)
		{
		}

		public void Write(byte[] c, int d, int e)
		{
			if (!this.finished)
			{
				try
				{
					// Example: with 10 bytes pending and a write of 20, 6 bytes complete the
					// block, which is encrypted and written. The other 14 are kept as the new
					// pending block, because 14 minus 14 % 16 leaves no whole block.
					if (this.pendingCount > 0)
					{
						int num2 = 0;
						num2 = 16 - this.pendingCount;
						if (e < num2)
						{
							num2 = e;
						}
						Clock.Copy(c, d, this.counterBlock, this.pendingCount, num2);
						this.pendingCount = this.pendingCount + num2;
						if (this.pendingCount == 16)
						{
							// The block is encrypted in place and then fed to the HMAC, so the MAC
							// covers ciphertext. The transform's output copy in numArray is not
							// used further.
							this.cipher.TransformAll(this.counterBlock);
							byte[] numArray = new byte[this.counterBlock.Length];
							CacheEntry4.TransformBlocks<HashAlgorithm>(this.hmac, this.counterBlock, 0, this.counterBlock.Length, numArray, 0, 'T', 39);
							this.inner.Write(this.counterBlock, 0, 16);
							this.pendingCount = 0;
						}
						d = d + num2;
						e = e - num2;
					}
					if (e > 0)
					{
						// Whole blocks only. Example: 40 bytes with nothing pending encrypt and
						// write 32 bytes and keep 8.
						int num3 = e - e % 16;
						if (num3 > 0)
						{
							byte[] array = PemEncodingHelper.CopyRange(c, d, num3);
							this.cipher.TransformAll(array);
							CacheEntry4.TransformBlocks<HashAlgorithm>(this.hmac, array, 0, array.Length, array, 0, 'ƶ', 453);
							this.inner.Write(array, 0, array.Length);
						}
						Clock.Copy(c, d + num3, this.counterBlock, 0, e % 16);
						this.pendingCount = e % 16;
					}
				}
				catch (Exception exception1)
				{
					Exception exception = exception1;
					throw new IOException(MimeCodecException.GetExceptionText(exception));
				}
			}
			else
			{
				throw new IOException("Zip AES output was already finished.");
			}
		}

		public void WriteByte(int c)
		{
			byte[] array = new byte[1];
			array[0] = (byte)c;
			this.Write(array, 0, 1);
		}

		/// <summary>
		/// Writes the trailing block and the authentication code first if needed, so the entry's
		/// AES data is complete before the plain sink is handed back.
		/// </summary>
		public BufferSinkBase GetInner()
		{
			BufferSinkBase m;
			if (!this.finished)
			{
				this.Finish();
			}
			m = this.inner;
			return m;
		}

		/// <summary>
		/// A tail shorter than 16 bytes is encrypted as a full block, but only pendingCount bytes
		/// are MACed and written. The HMAC is then finalized over empty input, and 10 bytes of it
		/// are written. Setting finished makes any later Write or FinishStream throw.
		/// </summary>
		private void Finish()
		{
			try
			{
				if (this.pendingCount > 0)
				{
					this.cipher.TransformAll(this.counterBlock);
					CacheEntry4.TransformBlocks<HashAlgorithm>(this.hmac, this.counterBlock, 0, this.pendingCount, this.counterBlock, 0, 'ʼ', 719);
					this.inner.Write(this.counterBlock, 0, this.pendingCount);
				}
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(this.hmac, new byte[0], 0, 0, 607, 557);
				byte[] numArray = CryptoHelper3.GetHashValue(this.hmac);
				this.inner.Write(numArray, 0, 10);
				this.bytesWritten = this.bytesWritten + 10;
				this.finished = true;
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				throw new IOException(MimeCodecException.GetExceptionText(exception));
			}
		}

		public void FinishStream()
		{
			if (!this.finished)
			{
				this.Finish();
				return;
			}
			else
			{
				throw new IOException("Zip AES output was already finished.");
			}
		}

		public void Flush()
		{
			this.inner.Flush();
			return;
		}

		/// <summary>
		/// CloseEntry swaps Output back to the inner sink before WriteDataDescriptor, so the
		/// restore-point calls made there reach that sink and not these methods.
		/// </summary>
		public void MarkRestorePoint(string c)
		{
			throw new IOException("Not supported.");
		}

		public bool TryRestore(string c)
		{
			throw new IOException("Not supported.");
		}

		public void Truncate()
		{
			throw new IOException("Not supported.");
		}

		/// <summary>
		/// Returning false keeps ComputeFlags from setting flag bit 8 while this stream is the
		/// output.
		/// </summary>
		public bool UsesDataDescriptor()
		{
			bool flag = false;
			return flag;
		}
	}

	/// <summary>
	/// Core writer. archiveOffset is where the next local header begins and entryOffset counts the
	/// input bytes of the open entry. CurrentEntry is the open entry, and Entries becomes null once
	/// the directory is written. CryptoKeys drives traditional encryption, state.Owner is the
	/// running CRC-32, and state.Source keeps AES key material across entries.
	/// </summary>
	internal sealed class ZipOutputStream3 : ICompressorHost, IArchiveCallback
	{
		public const int FlagEncrypted = 1;

		public const int FlagCompressionBit1 = 2;

		public const int FlagCompressionBit2 = 4;

		public const int FlagDataDescriptor = 8;

		public const int FlagUtf8 = 2048;

		/// <summary>
		/// Selects 8-byte sizes in data descriptors and adds the Zip64 end records to the central
		/// directory.
		/// </summary>
		private bool zip64;

		internal byte[] encryptionHeader;

		internal long entryOffset;

		internal long archiveOffset;

		internal string encodingName;

		/// <summary>
		/// Owner is the CRC-32 reset per entry. Source is created on the first AES entry and then
		/// reused.
		/// </summary>
		private LimitedStream.StreamState state;

		public void SetComment(string h)
		{
			this.Comment = h;
			return;
		}

		public void SetZip64(bool h)
		{
			this.zip64 = h;
			return;
		}

		/// <summary>
		/// Builds the 12-byte traditional encryption header from random bytes, with the check
		/// byte(s) at the end. Without n, bytes 10 and 11 take bits 16–23 and 24–31 of j; example:
		/// j 0x11223344 gives 0x22 and 0x11. With n, byte 11 takes bits 8–15 of k, matching what
		/// ZipCryptoReadStream accepts.
		/// </summary>
		private void InitEncryptionHeader(byte[] h, long j, int k, bool n)
		{
			this.CryptoKeys = new ZipCryptoKeys(h);
			this.encryptionHeader = new byte[12];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(this.encryptionHeader);
			}
			if (!n)
			{
				this.encryptionHeader[10] = (byte)(j >> 16 & (long)255);
				this.encryptionHeader[11] = (byte)(j >> 24 & (long)255);
			}
			else
			{
				this.encryptionHeader[11] = (byte)(k >> 8 & 255);
			}
			byte num = 0;
			while ((int)num <= 11)
			{
				// Each byte is encrypted with the current keystream and the keys are then updated
				// with the plain byte, the same order the reader undoes.
				byte num1 = (byte)(this.encryptionHeader[num] ^ this.CryptoKeys.DecryptByte());
				this.CryptoKeys.UpdateKeys(this.encryptionHeader[num]);
				this.encryptionHeader[num] = num1;
				num = (byte)(num + 1);
			}
		}

		public ZipOutputStream3(BufferSinkBase h, string j) : base(h)
		{
			this.state = new LimitedStream.StreamState();
			this.zip64 = false;
			this.Comment = "";
			this.state.Source = null;
			this.CurrentEntry = null;
			this.Entries = new ObjectStack2();
			this.state.Owner = new Crc32Algorithm();
			this.entryOffset = (long)0;
			this.archiveOffset = (long)0;
			this.encodingName = "";
			this.encodingName = j;
			return;
		}

		public ZipOutputStream3(BufferSinkBase h, CodecBase j, string k) : base(h, j)
		{
			this.state = new LimitedStream.StreamState();
			this.zip64 = false;
			this.Comment = "";
			this.state.Source = null;
			this.CurrentEntry = null;
			this.Entries = new ObjectStack2();
			this.state.Owner = new Crc32Algorithm();
			this.entryOffset = (long)0;
			this.archiveOffset = (long)0;
			this.encodingName = "";
			this.encodingName = k;
			if (j is SinkCodec)
			{
				((SinkCodec)j).SetSink(this);
			}
			return;
		}

		public void AddEntries(ZipEntry2[] h)
		{
			for (int i = 0; i < h.Length; i++)
			{
				this.Entries.Add(h[i]);
			}
			return;
		}

		public void SetOffset(long h)
		{
			this.archiveOffset = h;
			return;
		}

		/// <summary>
		/// A value other than -1 from GetExternalAttributes is used as the flags unchanged.
		/// Otherwise bits are built up; example: a strong entry, a UTF-8 name and method 8 with
		/// version-needed 2 give 1|2048|4 = 2053.
		/// </summary>
		private int ComputeFlags(ZipEntry2 h)
		{
			int num;
			if (h.GetExternalAttributes() == -1)
			{
				int num1 = 0;
				if (h.GetIsStrong())
				{
					num1 = num1 | 1;
				}
				if (this.Output.UsesDataDescriptor())
				{
					num1 = num1 | 8;
				}
				if (!PemEncodingHelper.IsNullOrZeroLength(this.encodingName) && (string.Equals(this.encodingName, "UTF-8", StringComparison.OrdinalIgnoreCase) || string.Equals(this.encodingName, "UTF8", StringComparison.OrdinalIgnoreCase)))
				{
					num1 = num1 | FlagUtf8;
				}
				// For methods 8 and 9, GetVersionNeeded of 1, 2 or 6 maps to bits 6, 4 or 2; other
				// values add nothing.
				if (h.GetCompressionMethod() == 8 || h.GetCompressionMethod() == 9)
				{
					if (h.GetVersionNeeded() == 1)
					{
						num1 = num1 | 6;
					}
					else
					{
						if (h.GetVersionNeeded() == 2)
						{
							num1 = num1 | 4;
						}
						else
						{
							if (h.GetVersionNeeded() == 6)
							{
								num1 = num1 | 2;
							}
						}
					}
				}
				num = num1;
			}
			else
			{
				num = h.GetExternalAttributes();
			}
			return num;
		}

		/// <summary>
		/// Only a ZipEntryWriteStream output can hold the mark; with any other output this does
		/// nothing.
		/// </summary>
		public void MarkRestorePoint()
		{
			if (this.Output is ZipEntryWriteStream)
			{
				((ZipEntryWriteStream)this.Output).MarkRestorePoint("restore");
			}
			return;
		}

		/// <summary>
		/// Drops the open entry without closing it, seeks to the newest "restore" mark, shortens
		/// the file there and rewrites the central directory from Entries. All data written since
		/// the mark is discarded.
		/// </summary>
		public void Restore()
		{
			this.CurrentEntry = null;
			if (!(this.Output is ZipEntryWriteStream))
			{
				throw new MimeCodecException(199, "No restore point marked.");
			}
			else
			{
				if (((ZipEntryWriteStream)this.Output).TryRestore("restore"))
				{
					((ZipEntryWriteStream)this.Output).ResetPosition();
					this.WriteCentralDirectory();
					return;
				}
				else
				{
					throw new MimeCodecException(199, "Unable to restore file.");
				}
			}
		}

		public void PutEntry(ZipEntry2 h)
		{
			if (this.Entries == null)
			{
				throw new MimeCodecException(199, "Can't put another zip entry -- stream was finished!");
			}
			else
			{
				int num = h.GetCompressionMethod();
				// For stored entries the uncompressed size is preset as the DataOffset value,
				// which later stands in the compressed-size position of the records.
				if (num == 0)
				{
					h.SetDataOffset(h.GetUncompressedSize());
				}
				// An entry still open is closed first, so its sizes and descriptor are written
				// before this header starts.
				if (this.CurrentEntry != null)
				{
					this.CloseEntry();
				}
				h.SetLocalOffset(this.archiveOffset);
				h.SetCompressionMethod(num);
				this.WriteInt(67324752);
				this.WriteShort(h.GetEffectiveLevel());
				this.WriteShort(this.ComputeFlags(h));
				this.WriteShort(h.GetEffectiveCompression());
				this.WriteInt(h.GetDosDateTime());
				// The mark sits on the three zeroed ints for CRC and sizes, which
				// WriteDataDescriptor later seeks back to fill in.
				this.Output.MarkRestorePoint("descriptor");
				this.WriteInt(0);
				this.WriteInt(0);
				this.WriteInt(0);
				byte[] numArray = this.EncodeName(h.GetEntryName());
				if (h.IsAesEncrypted())
				{
					h.AppendAesExtraData();
				}
				int num1 = h.GetExtraData().Length;
				// Entries flagged by GetIsEncrypted reserve 20 bytes (4 + 8 + 8) for a Zip64 extra
				// field, filled in later at the "zip64header" mark.
				int num2 = (h.GetIsEncrypted() ? 20 : 0);
				this.WriteShort(numArray.Length);
				this.WriteShort(num1 + num2);
				this.Output.Write(numArray, 0, numArray.Length);
				if (h.GetIsEncrypted())
				{
					this.Output.MarkRestorePoint("zip64header");
					this.WriteInt(0);
					this.WriteLong((long)0);
					this.WriteLong((long)0);
				}
				this.Output.Write(h.GetExtraData(), 0, num1);
				this.entryOffset = (long)0;
				this.CurrentEntry = h;
				this.state.Owner.Reset();
				// Methods 8, 98 and 12 go through the codec, which is reset so that each entry
				// starts a fresh compressed stream.
				if (num == 8 || num == 98 || num == 12)
				{
					this.Codec.Reset();
				}
				if (!h.GetIsStrong())
				{
					// Clearing CryptoKeys keeps Write from encrypting this entry.
					this.CryptoKeys = null;
					return;
				}
				else
				{
					if (!h.IsAesEncrypted())
					{
						// The 12 header bytes follow the local header directly, and CloseEntry
						// adds them to the entry's data byte count.
						this.InitEncryptionHeader(h.GetEncodedName(), h.GetCompressedSize(), h.GetDosDateTime(), h.GetIsDirty());
						this.Output.Write(this.encryptionHeader, 0, this.encryptionHeader.Length);
						return;
					}
					else
					{
						if (this.state.Source == null)
						{
							EncryptionKeys obj = new EncryptionKeys();
							this.state.Source = obj;
						}
						// One key source is kept per writer. Each entry draws a fresh random salt,
						// unless the entry supplies its own salt.
						this.state.Source.SetReuseSalt(false);
						if (h.GetLocalExtra() != null && h.GetLocalExtra().Length > 0)
						{
							this.state.Source.salt = h.GetLocalExtra();
							this.state.Source.SetReuseSalt(true);
						}
						// The AES stream wraps the previous Output; CloseEntry unwraps it through
						// GetInner.
						this.Output = new AesEncryptStream(this.Output, h.GetEncryptionStrength(), h.GetEncodedName(), this.state.Source);
						this.CryptoKeys = null;
						return;
					}
				}
			}
		}

		/// <summary>
		/// The stored byte count comes from the codec for methods 8, 98 and 12 and from entryOffset
		/// otherwise, plus any encryption overhead. The value given to SetCompressedSize is the
		/// CRC-32 from state.Owner, or 0 for AES. archiveOffset then moves past the data and the
		/// local header; example: name "a.txt", no extra and 100 data bytes add 135.
		/// </summary>
		public void CloseEntry()
		{
			if (this.CurrentEntry != null)
			{
				if (this.CurrentEntry.GetCompressionMethod() == 8 || this.CurrentEntry.GetCompressionMethod() == 98 || this.CurrentEntry.GetCompressionMethod() == 12)
				{
					// This calls the base class's WriteCentralDirectory, not this class's
					// override.
					base.WriteCentralDirectory();
				}
				long num = (this.CurrentEntry.GetCompressionMethod() == 8 || this.CurrentEntry.GetCompressionMethod() == 98 || this.CurrentEntry.GetCompressionMethod() == 12 ? this.Codec.GetTotalIn() : this.entryOffset);
				if (this.CurrentEntry.GetEncodedName().Length > 0 && this.CurrentEntry.GetIsStrong())
				{
					if (this.CurrentEntry.IsAesEncrypted())
					{
						AesEncryptStream ro = (AesEncryptStream)this.Output;
						this.Output = ro.GetInner();
						num = num + (long)ro.GetBytesWritten();
						this.CurrentEntry.SetCompressedSize((long)0);
					}
					else
					{
						if (this.CurrentEntry.GetIsDirty())
						{
							this.CurrentEntry.SetCompressedSize(this.state.Owner.GetCurrentHash());
						}
						num = num + (long)this.encryptionHeader.Length;
					}
				}
				else
				{
					this.CurrentEntry.SetCompressedSize(this.state.Owner.GetCurrentHash());
				}
				this.CurrentEntry.SetUncompressedSize(this.entryOffset);
				this.CurrentEntry.SetDataOffset(num);
				this.archiveOffset = this.archiveOffset + num;
				this.archiveOffset = this.archiveOffset + (long)(30 + this.EncodeName(this.CurrentEntry.GetEntryName()).Length + this.CurrentEntry.GetExtraData().Length + (this.CurrentEntry.GetIsEncrypted() ? 20 : 0));
				this.WriteDataDescriptor();
				this.Entries.Add(this.CurrentEntry);
				this.CurrentEntry = null;
				return;
			}
			else
			{
				throw new MimeCodecException(199, "current entry is null");
			}
		}

		/// <summary>
		/// TryRestore seeks back to the zeroed CRC and size slots. When that fails or the entry is
		/// dirty, a separate descriptor is appended instead: 16 bytes, or 24 with zip64. Otherwise
		/// the slots are filled in place and Truncate returns to the end.
		/// </summary>
		public void WriteDataDescriptor()
		{
			bool z = this.Output.TryRestore("descriptor");
			long uV = this.CurrentEntry.GetDataOffset();
			this.entryOffset = this.CurrentEntry.GetUncompressedSize();
			if (this.CurrentEntry.GetIsDirty() || !z)
			{
				if (z)
				{
					this.Output.Truncate();
				}
				this.WriteInt(134695760);
				this.WriteInt((int)this.CurrentEntry.GetCompressedSize());
				if (!this.zip64)
				{
					this.WriteInt((int)uV);
					this.WriteInt((int)this.entryOffset);
				}
				else
				{
					this.WriteLong(uV);
					this.WriteLong(this.entryOffset);
				}
				this.archiveOffset = this.archiveOffset + (long)16;
				if (this.zip64)
				{
					this.archiveOffset = this.archiveOffset + (long)8;
				}
				this.Output.FinishStream();
				// The descriptor length, 24 with zip64 and 16 without, is recorded on the entry.
				this.CurrentEntry.SetPasswordKeyLength((this.zip64 ? 24 : 16));
			}
			else
			{
				this.WriteInt((int)this.CurrentEntry.GetCompressedSize());
				if (!this.CurrentEntry.GetIsEncrypted())
				{
					this.WriteInt((int)uV);
					this.WriteInt((int)this.entryOffset);
				}
				else
				{
					this.WriteInt(-1);
					this.WriteInt(-1);
					// Truncate returns to the end; TryRestore then saves that end position again
					// before seeking to the reserved extra field, so the final Truncate also lands
					// at the end.
					this.Output.Truncate();
					this.Output.TryRestore("zip64header");
					// Extra field id 1 with 16 data bytes: the uncompressed count, then the stored
					// byte count; the local slots above hold -1.
					this.WriteShort(1);
					this.WriteShort(16);
					this.WriteLong(this.entryOffset);
					this.WriteLong(uV);
				}
				this.Output.Truncate();
			}
		}

		public override void Write(byte[] h, int j, int k)
		{
			if (this.CurrentEntry != null)
			{
				// The CRC is taken over plain input when there is no password or the entry is
				// dirty.
				if (this.CurrentEntry.GetEncodedName().Length == 0 || this.CurrentEntry.GetIsDirty())
				{
					this.state.Owner.AppendBytes(h, j, k);
				}
				if (this.CurrentEntry.GetCompressionMethod() != 0)
				{
					if (this.CurrentEntry.GetCompressionMethod() != 12)
					{
						base.Write(h, j, k);
					}
					else
					{
						this.WriteChunked(h, j, k);
					}
				}
				else
				{
					if (this.CurrentEntry.IsStoredUnencrypted())
					{
						for (int i = j; i < j + k; i++)
						{
							// Encryption happens in place, so the caller's array is overwritten
							// with ciphertext.
							byte num = (byte)(h[i] ^ this.CryptoKeys.DecryptByte());
							this.CryptoKeys.UpdateKeys(h[i]);
							h[i] = num;
						}
					}
					this.Output.Write(h, j, k);
				}
				// Counts input bytes before compression, whatever the method.
				this.entryOffset = (long)(this.entryOffset + k);
				return;
			}
			else
			{
				throw new MimeCodecException(199, "current entry is null");
			}
		}

		/// <summary>
		/// Feeds the codec at most 1000 bytes per call; example: 2500 bytes go in as 1000, 1000 and
		/// 500.
		/// </summary>
		private void WriteChunked(byte[] h, int j, int k)
		{
			while (k > 0)
			{
				int num = (k < 1000 ? k : 1000);
				this.Codec.SetInputRange(h, j, num);
				this.Codec.Process(null, 0, 0);
				j = j + num;
				k = k - num;
			}
			return;
		}

		public void TryWrite(byte[] h, int j, int k)
		{
			try
			{
				this.WriteOutput(h, k);
			}
			catch (Exception)
			{
				throw;
			}
			return;
		}

		/// <summary>
		/// An empty encodingName uses the default encoding; an unknown charset surfaces as
		/// IOException naming the encoding.
		/// </summary>
		private byte[] EncodeName(string h)
		{
			byte[] numArray;
			try
			{
				if (!MelmeTro.unauth_rst.StringsEqual<string, string>(this.encodingName, "", 802, 863))
				{
					numArray = PemEncodingHelper.EncodeWithCharset(h, this.encodingName);
				}
				else
				{
					numArray = PemEncodingHelper.EncodeDefault(h);
				}
			}
			catch (MimeCodecException)
			{
				throw new IOException(string.Concat("Invalid encoding ", this.encodingName, "."));
			}
			return numArray;
		}

		/// <summary>
		/// Large values are allowed only when the entry carries the GetIsEncrypted flag and the
		/// writer is in zip64 mode; otherwise this throws.
		/// </summary>
		private void EnsureZip64(ZipEntry2 h)
		{
			if (!h.GetIsEncrypted())
			{
				throw new IOException("Expected to be writing Zip64 format archive.");
			}
			else
			{
				if (!this.zip64)
				{
					throw new IOException("Expected to be writing Zip64 format archive.");
				}
				else
				{
					return;
				}
			}
		}

		/// <summary>
		/// Writes the Zip64 end record, then its locator. h is the entry count and j the central
		/// directory size. archiveOffset is still the central directory start here, so
		/// archiveOffset + j is where this record begins.
		/// </summary>
		public void WriteZip64EndRecord(int h, int j)
		{
			this.WriteInt(101075792);
			this.WriteLong((long)44);
			this.WriteShort(45);
			this.WriteShort(45);
			this.WriteLong((long)0);
			this.WriteLong((long)h);
			this.WriteLong((long)h);
			this.WriteLong((long)j);
			this.WriteLong(this.archiveOffset);
			this.WriteInt(117853008);
			this.WriteInt(0);
			this.WriteLong(this.archiveOffset + (long)j);
			this.WriteInt(1);
		}

		/// <summary>
		/// Returns at once after a first run. Otherwise it closes any open entry, writes one record
		/// per entry while summing their sizes in num, then writes the end record(s).
		/// </summary>
		public override void WriteCentralDirectory()
		{
			if (this.Entries != null)
			{
				if (this.CurrentEntry != null)
				{
					this.CloseEntry();
				}
				byte[] numArray = this.EncodeName(this.Comment);
				int num = 0;
				for (int i = 0; i < this.Entries.GetCount(); i++)
				{
					ZipEntry2 mb = (ZipEntry2)this.Entries.ReadAt(i);
					int num2 = 0;
					int num3 = mb.GetEffectiveCompression();
					this.WriteInt(33639248);
					this.WriteShort(mb.GetEffectiveLevel());
					this.WriteShort(mb.GetEffectiveLevel());
					this.WriteShort(this.ComputeFlags(mb));
					this.WriteShort((int)((short)num3));
					this.WriteInt(mb.GetDosDateTime());
					// The CompressedSize value fills the CRC position, and the DataOffset and
					// UncompressedSize values follow as the two sizes.
					this.WriteInt((int)mb.GetCompressedSize());
					long num4 = mb.GetDataOffset();
					// Each value over Zip32Maximum is written as -1 and adds 8 bytes to the Zip64
					// extra field. Example: an uncompressed size of 5,000,000,000 alone gives 8,
					// plus 4 header bytes makes 12.
					if (num4 > ZipFormat.Zip32Maximum)
					{
						this.EnsureZip64(mb);
						this.WriteInt(-1);
						num2 = num2 + 8;
					}
					else
					{
						this.WriteInt((int)num4);
					}
					long num5 = mb.GetUncompressedSize();
					if (num5 > ZipFormat.Zip32Maximum)
					{
						this.EnsureZip64(mb);
						this.WriteInt(-1);
						num2 = num2 + 8;
					}
					else
					{
						this.WriteInt((int)num5);
					}
					long num6 = mb.GetLocalOffset();
					// The local offset slot comes later, so only the extra field size grows here.
					if (num6 > ZipFormat.Zip32Maximum)
					{
						this.EnsureZip64(mb);
						num2 = num2 + 8;
					}
					if (num2 > 0)
					{
						num2 = num2 + 4;
					}
					byte[] numArray1 = this.EncodeName(mb.GetEntryName());
					this.WriteShort(numArray1.Length);
					byte[] numArray2 = mb.GetExtraData();
					this.WriteShort(numArray2.Length + num2);
					byte[] numArray3 = this.EncodeName(mb.GetComment());
					this.WriteShort(numArray3.Length);
					this.WriteShort(0);
					this.WriteShort((mb.GetIsZip64() ? 1 : 0));
					// A name ending in "/" must have bit 16 set in GetGeneralFlags, which is
					// written as the external attributes.
					if (AuthenticatedAesStream.CheckSuffix<string, string>(mb.GetEntryName(), "/", 799, 800) && (mb.GetGeneralFlags() & 16) == 0)
					{
						throw new IOException("Mismatch in directory attribute.");
					}
					this.WriteInt(mb.GetGeneralFlags());
					if (num6 <= ZipFormat.Zip32Maximum)
					{
						this.WriteInt((int)num6);
					}
					else
					{
						this.WriteInt(-1);
					}
					this.Output.Write(numArray1, 0, numArray1.Length);
					if (num2 > 0)
					{
						this.WriteShort(1);
						this.WriteShort(num2 - 4);
						// Only the values over the limit go in, in the order uncompressed, stored
						// count, local offset.
						if (num5 > ZipFormat.Zip32Maximum)
						{
							this.WriteLong(num5);
						}
						if (num4 > ZipFormat.Zip32Maximum)
						{
							this.WriteLong(num4);
						}
						if (num6 > ZipFormat.Zip32Maximum)
						{
							this.WriteLong(num6);
						}
					}
					this.Output.Write(numArray2, 0, numArray2.Length);
					this.Output.Write(numArray3, 0, numArray3.Length);
					num = num + (46 + numArray1.Length + num2 + numArray2.Length + numArray3.Length);
				}
				if (this.zip64)
				{
					this.WriteZip64EndRecord(this.Entries.GetCount(), num);
				}
				this.WriteInt(101010256);
				this.WriteShort(0);
				this.WriteShort(0);
				// Counts of 65534 or more are written as -1, which becomes 0xFFFF in a short.
				int num7 = (this.Entries.GetCount() < 65534 ? this.Entries.GetCount() : -1);
				this.WriteShort((int)((short)num7));
				this.WriteShort((int)((short)num7));
				this.WriteInt(num);
				// The central directory offset is compared with Zip64Threshold, not Zip32Maximum.
				int num8 = (this.archiveOffset > ZipFormat.Zip64Threshold ? -1 : (int)this.archiveOffset);
				this.WriteInt(num8);
				this.WriteShort(numArray.Length);
				this.Output.Write(numArray, 0, numArray.Length);
				this.Output.FinishStream();
				// A null Entries marks the writer as finished: PutEntry then throws and later
				// calls return early.
				this.Entries = null;
				return;
			}
			else
			{
				return;
			}
		}

		public override void Close()
		{
			try
			{
				// Output.Flush runs even if the directory write throws; for ZipEntryWriteStream it
				// cuts the file at the current position.
				this.WriteCentralDirectory();
			}
			finally
			{
				this.Output.Flush();
			}
			return;
		}
	}

	/// <summary>
	/// Owns a ZipOutputStream3 and forwards calls to it. A random-access file gets a
	/// ZipEntryWriteStream, so restore points work; a plain OutputStream gets a BufferedOutput.
	/// </summary>
	internal sealed class ZipWriterFacade : ZipOutputStream2
	{
		void ZipOutputStream2.SetLevel(int c) { this.SetCompressionLevel(c); }
		void ZipOutputStream2.SetUseZip64(bool c) { this.SetZip64(c); }
		void ZipOutputStream2.PutNextEntry(ZipEntry2 c) { this.PutEntry(c); }
		void ZipOutputStream2.SetLeaveOpen(bool c) { this.SetLeaveOpen2(c); }
		void ZipOutputStream2.SetBufferSize(long c) { this.SetOffset(c); }
		private SymmetricEngine.WriterHolder holder;

		public ZipWriterFacade(HttpContextHelper c, CodecBase d, string e)
		{
			this.holder = new SymmetricEngine.WriterHolder();
			this.holder.Writer = new ZipOutputStream3(new ZipEntryWriteStream(c), d, e);
			return;
		}

		public ZipWriterFacade(OutputStream c, CodecBase d, string e)
		{
			this.holder = new SymmetricEngine.WriterHolder();
			this.holder.Writer = new ZipOutputStream3(new BufferedOutput(c, null), d, e);
			return;
		}

		public void AddEntries(ZipEntry2[] c)
		{
			this.holder.Writer.AddEntries(c);
			return;
		}

		public void PutEntry(ZipEntry2 c)
		{
			this.holder.Writer.PutEntry(c);
			return;
		}

		public void SetZip64(bool c)
		{
			this.holder.Writer.SetZip64(c);
			return;
		}

		public void WriteDataDescriptor()
		{
			this.holder.Writer.WriteDataDescriptor();
			return;
		}

		public void CloseEntry()
		{
			this.holder.Writer.CloseEntry();
			return;
		}

		public void Write(byte[] c, int d, int e)
		{
			this.holder.Writer.Write(c, d, e);
			return;
		}

		public void WriteByte(int c)
		{
			byte[] array = new byte[1];
			array[0] = (byte)c;
			this.Write(array, 0, 1);
			return;
		}

		public void Finish()
		{
			this.holder.Writer.WriteCentralDirectory();
			return;
		}

		public void Close()
		{
			this.holder.Writer.Close();
			return;
		}

		public void SetOffset(long c)
		{
			this.holder.Writer.SetOffset(c);
			return;
		}

		public void SetCompressionLevel(int c)
		{
			this.holder.Writer.SetLevel(c);
			return;
		}

		/// <summary>
		/// For a ZipEntryWriteStream, true makes its Flush close the file.
		/// </summary>
		public void SetLeaveOpen2(bool c)
		{
			((ICompressorHost)this.holder.Writer).Output.SetLeaveOpen(c);
			return;
		}

		public void SetComment(string c)
		{
			this.holder.Writer.SetComment(c);
			return;
		}

		public void MarkRestorePoint()
		{
			this.holder.Writer.MarkRestorePoint();
			return;
		}

		public void Restore()
		{
			this.holder.Writer.Restore();
			return;
		}
	}

	/// <summary>
	/// Writes to a random-access file and keeps named positions in two parallel lists. TryRestore
	/// saves the current position and seeks to the newest mark with that name. Truncate only seeks
	/// back to the saved position; ResetPosition and Flush change the file length.
	/// </summary>
	internal sealed class ZipEntryWriteStream : BufferSinkBase
	{
		void BufferSinkBase.SetFinal(bool c) { this.SetLeaveOpen(c); }
		void BufferSinkBase.SetLevel(int c) { this.WriteByte(c); }
		void BufferSinkBase.Begin() { this.FinishStream(); }
		void BufferSinkBase.End() { this.Flush(); }
		void BufferSinkBase.SetName(string c) { this.MarkRestorePoint(c); }
		bool BufferSinkBase.HasEntry(string c) { return this.TryRestore(c); }
		void BufferSinkBase.Flush() { this.Truncate(); }
		bool BufferSinkBase.IsFinished() { return this.UsesDataDescriptor(); }
		private bool shouldClose;

		internal long restorePosition;

		private HttpContextHelper file;

		/// <summary>
		/// Marks are never removed, and index i in this list matches index i in restoreOffsets.
		/// </summary>
		internal ObjectStack2 restoreNames;

		internal ObjectStack2 restoreOffsets;

		public ZipEntryWriteStream(HttpContextHelper c)
		{
			this.shouldClose = false;
			this.restorePosition = (long)0;
			this.restoreNames = new ObjectStack2();
			this.restoreOffsets = new ObjectStack2();
			this.file = c;
			return;
		}

		public void SetLeaveOpen(bool c)
		{
			this.shouldClose = c;
		}

		public void Write(byte[] c, int d, int e)
		{
			this.file.Write(c, d, e);
			return;
		}

		public void WriteByte(int c)
		{
			this.file.WriteByte(c);
			return;
		}

		public void FinishStream()
		{
			return;
		}

		/// <summary>
		/// Setting the length at the current position drops bytes of the old archive that lie past
		/// the new end. The file is closed when requested even if SetLength throws.
		/// </summary>
		public void Flush()
		{
			try
			{
				this.file.SetLength(this.file.GetPosition());
			}
			finally
			{
				if (this.shouldClose)
				{
					this.file.Close();
				}
			}
			return;
		}

		public void MarkRestorePoint(string c)
		{
			this.restoreNames.Add(c);
			this.restoreOffsets.Add(this.file.GetPosition());
			return;
		}

		public bool TryRestore(string c)
		{
			this.restorePosition = this.file.GetPosition();
			// Scans from the newest mark, so the latest mark with a name wins; with no match the
			// position is unchanged but restorePosition is still updated.
			for (int i = this.restoreNames.GetCount() - 1; i >= 0; i--)
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)this.restoreNames.ReadAt(i), c, 367, 274))
				{
					this.file.Seek((long)this.restoreOffsets.ReadAt(i));
					return true;
				}
			}
			return false;
		}

		public void ResetPosition()
		{
			this.file.SetLength(this.file.GetPosition());
			return;
		}

		public void Truncate()
		{
			this.file.Seek(this.restorePosition);
			return;
		}

		public bool UsesDataDescriptor()
		{
			bool flag = false;
			return flag;
		}
	}

	/// <summary>
	/// Both implementers map SetBufferSize to SetOffset, which sets the offset where the next local
	/// header goes.
	/// </summary>
	internal interface ZipOutputStream2 {
		void SetLevel(int level);
		void SetUseZip64(bool value);
		void PutNextEntry(ZipEntry2 entry);
		void CloseEntry();
		void SetLeaveOpen(bool value);
		void Write(byte[] buffer, int offset, int count);
		void WriteByte(int value);
		void Finish();
		void Close();
		void SetComment(string comment);
		void SetBufferSize(long size);
	}
}
