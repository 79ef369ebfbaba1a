/*
 * Provides zip reading wrappers and a zip writer. ZipDecryptStream consumes the 12-byte
 * traditional-encryption header and decrypts bytes as they are read. CrcCheckStream accumulates a
 * CRC-32 over block reads and checks it on Close. SegmentStream confines reads to a byte window of
 * an ArchiveStream. ZipOutputStream writes local headers, entry data, data descriptors and the
 * central directory, and wraps its output in WinZipAesStream for AES entries; ZipOutputFacade and
 * ZipArchiveFile forward to it. Each entry needs PutNextEntry, Write calls and CloseEntry, then
 * Finish or Close, after which no entry can be added.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Decrypts traditionally encrypted entry data read from another StreamAdapter, one key-state
	/// update per plaintext byte.
	/// </summary>
	internal sealed class ZipDecryptStream : StreamAdapter
	{
		internal StreamAdapter innerStream;
		internal ZipCryptoEngine keyState;
		internal long crc32Check;
		internal long lastModTime;
		/// <summary>
		/// The header is consumed here, so the first ReadByte or ReadBlock already returns entry
		/// data.
		/// </summary>
		public ZipDecryptStream(StreamAdapter source, byte[] password, long crc, long modTime)
		{
			innerStream = source;
			keyState = new ZipCryptoEngine(password);
			this.crc32Check = crc;
			lastModTime = modTime;
			ReadHeader();
		}
		private void ReadHeader()
		{
			int index = 0;
			// The encryption header is exactly 12 bytes, and all of them must pass through the key
			// state before any data byte decrypts correctly.
			while (index < 12)
			{
				int value = innerStream.ReadByte();
				// The last header byte is the password check: it must equal either the top byte of
				// the CRC or bits 8-15 of the time. For crc 0xAABBCCDD and modTime 0x1234 the
				// accepted values are 0xAA or 0x12.
				if (index == 11)
				{
					byte check = (byte)(value ^ keyState.GetDecryptionByte());
					byte crcByte = (byte)(crc32Check >> 24);
					byte timeByte = (byte)(lastModTime >> 8);
					if (check != crcByte && check != timeByte)
					{
						throw new OpmlException(105, "The password supplied is incorrect.");
					}
				}
				// Keys advance with the decrypted (plaintext) byte, the same rule ReadByte and
				// ReadBlock follow.
				keyState.UpdateKeys((byte)(value ^ keyState.GetDecryptionByte()));
				index++;
			}
		}
		public override int ReadByte()
		{
			int value = innerStream.ReadByte();
			int result;
			// End of input is passed through without touching the key state.
			if (value == -1)
			{
				result = -1;
				return result;
			}
			// Only the low 8 bits of the input are used, and the key state is updated with the
			// plaintext before it is returned.
			int decrypted = (value & 255) ^ keyState.GetDecryptionByte();
			keyState.UpdateKeys((byte)decrypted);
			result = (decrypted & 255);
			return result;
		}
		public override int ReadBlock(byte[] buffer, int offset, int count)
		{
			int read = innerStream.ReadBlock(buffer, offset, count);
			int index = 0;
			// Decryption is in place and covers only the bytes actually read; a read of 0 or -1
			// leaves the buffer and keys unchanged.
			while (index < read)
			{
				buffer[offset + index] = (byte)((buffer[offset + index] & 255) ^ keyState.GetDecryptionByte());
				keyState.UpdateKeys(buffer[offset + index]);
				index++;
			}
			return read;
		}
	}
	/// <summary>
	/// Counts a CRC-32 over everything read through ReadBlock and compares it with the expected
	/// value when the stream is closed.
	/// </summary>
	internal sealed class CrcCheckStream : StreamAdapter
	{
		internal StreamAdapter inner;
		internal Crc32Algorithm crc;
		internal int expectedCrc;
		/// <summary>
		/// With checkCrc false, crc stays null, so ReadBlock skips the update and Close skips the
		/// comparison.
		/// </summary>
		public CrcCheckStream(StreamAdapter source, int expected, bool checkCrc)
		{
			inner = source;
			if (checkCrc)
			{
				crc = new Crc32Algorithm();
				expectedCrc = expected;
			}
		}
		/// <summary>
		/// Only ReadBlock and Seek are usable; the length and single-byte reads throw.
		/// </summary>
		public override int ReadLength()
		{
			throw new IOException("Method not supported");
		}
		public override int ReadByte()
		{
			throw new IOException("Method not supported");
		}
		/// <summary>
		/// Seek goes straight to the inner stream, so skipped bytes are not part of the checksum.
		/// </summary>
		public override long Seek(long count)
		{
			return inner.Seek(count);
		}
		public override int ReadBlock(byte[] buffer, int offset, int count)
		{
			int read = inner.ReadBlock(buffer, offset, count);
			if (crc != null)
			{
				crc.Update(buffer, offset, read);
			}
			return read;
		}
		public override void Close()
		{
			// The inner stream is closed before the comparison, so it is closed even when the CRC
			// does not match. Both values are compared as signed 32-bit ints.
			inner.Close();
			if (crc != null && expectedCrc != (int)crc.GetValue())
			{
				throw new OpmlException(127, "The CRC checksum is incorrect.");
			}
		}
	}
	/// <summary>
	/// Exposes the bytes from start up to, but not including, start + length of an ArchiveStream as
	/// a stream of its own.
	/// </summary>
	internal sealed class SegmentStream : StreamAdapter
	{
		internal ArchiveStream source;
		internal long position;
		internal long end;
		public SegmentStream(ArchiveStream archive, long start, long length)
		{
			source = archive;
			position = start;
			// end is exclusive: start 100 and length 50 give bytes 100 to 149 and end 150.
			end = start + length;
		}
		public SegmentStream(StreamFile file, long start, long length)
		{
			source = new ArchiveStream(file);
			position = start;
			end = start + length;
		}
		public override int ReadLength()
		{
			// Remaining bytes in the window, truncated to int.
			int result = (int)(end - position);
			return result;
		}
		public override int ReadByte()
		{
			int result;
			if (position == end)
			{
				result = -1;
				return result;
			}
			// The source is re-seeked before every byte because the ArchiveStream can be shared
			// with other readers through the first constructor.
			source.Seek(position++);
			result = (source.ReadRawByte() & 255);
			return result;
		}
		public override int ReadBlock(byte[] buffer, int offset, int count)
		{
			// Requests past the window are clamped: at position 140 with end 150, a count of 32
			// becomes 10. -1 is returned only when the clamp leaves nothing.
			if ((long)count > end - position)
			{
				count = (int)(end - position);
				if (count == 0)
				{
					return -1;
				}
			}
			source.Seek(position);
			int read = source.Read(buffer, offset, count);
			// Only a positive read advances the window position.
			if (read > 0)
			{
				position += read;
			}
			return read;
		}
		/// <summary>
		/// Relative skip: it returns the bytes actually skipped, clamped to the window, and a
		/// negative count returns 0 without moving.
		/// </summary>
		public override long Seek(long count)
		{
			if (count < 0L)
			{
				return 0L;
			}
			if (count > end - position)
			{
				count = end - position;
			}
			position += count;
			return count;
		}
	}
	/// <summary>
	/// Opens an existing zip file for update: it reads its central directory, then writes new
	/// entries over the old directory through a ZipOutputFacade.
	/// </summary>
	internal sealed class ZipArchiveFile : ZipArchiveFile2, ArchiveOutput
	{
		internal ZipOutputFacade zipOutput;
		internal StreamFile stream2 = null;
		public ZipArchiveFile(string path, CodecBase2 codec, string entryEncoding, ZipFileOptions options) : base(options)
		{
			this.filePath = path;
			this.encoding = entryEncoding;
			// A missing or inaccessible file fails before anything is opened.
			if (!new FileNode(path).IsAccessible())
			{
				throw new IOException("File " + path + " does not exist or has been deleted.");
			}
			stream = new ArchiveStream(path, "rw");
			try
			{
				stream2 = stream.GetFileHandle();
				zipOutput = new ZipOutputFacade(stream2, codec, entryEncoding);
				// The directory must be read first: the facade receives the entries and Zip64
				// setting found here, so the rewritten directory lists the old entries along with
				// new ones.
				ReadCentralDirectory();
				zipOutput.SetZip64(UseZip64);
				zipOutput.AddEntries(entries);
			}
			catch (Exception)
			{
				// On failure the stream is flushed, any error from that is ignored, and the
				// original exception is rethrown.
				try
				{
					stream.Flush();
				}
				catch (Exception)
				{
				}
				throw;
			}
		}
		public void SetZip64(bool value)
		{
			zipOutput.SetZip64(value);
		}
		public void SetEncodingFlag(bool value)
		{
			zipOutput.SetEncodingFlag(value);
		}
		public override void Close()
		{
			// The facade writes the central directory before the base class closes the file.
			zipOutput.Close();
			base.Close();
		}
		public void PutNextEntry(ZipEntry entry)
		{
			// Only on the first new entry: writing moves to where the old central directory began,
			// the writer's offset is set to match, and a restore point is tagged there. Zeroing
			// centralDirOffset keeps this from repeating.
			if (centralDirOffset != 0L)
			{
				stream.Seek(centralDirOffset);
				stream2.SetPosition(centralDirOffset);
				zipOutput.SetOffset(centralDirOffset);
				zipOutput.MarkRestorePoint();
				centralDirOffset = 0L;
			}
			zipOutput.PutNextEntry(entry);
		}
		public void RollbackEntry()
		{
			// Goes back to the point tagged by the first PutNextEntry and rewrites the directory,
			// which also finishes the writer.
			zipOutput.RestoreToMark();
		}
		public void Write(byte[] buffer, int offset, int count)
		{
			zipOutput.Write(buffer, offset, count);
		}
		public void WriteByte(int value)
		{
			zipOutput.WriteByte(value);
		}
		public void SetLevel(int level)
		{
			zipOutput.SetLevel(level);
		}
		public void CloseEntry()
		{
			zipOutput.CloseEntry();
		}
		public void Finish()
		{
			zipOutput.Finish();
		}
		public void SetComment(string comment)
		{
			zipOutput.SetComment(comment);
		}
		public void SetOffset(long offset)
		{
			zipOutput.SetOffset(offset);
		}
	}
	/// <summary>
	/// Holds zip record signatures, sizes and offsets; the signature values match the literals
	/// ZipOutputStream writes.
	/// </summary>
	internal sealed class ZipConstants
	{
		public ZipConstants()
		{
		}
		public static long Zip64OffsetThreshold = 4200000000L;
		/// <summary>
		/// Sizes strictly greater than this are written as -1 in the central directory, with the
		/// real value moved into a zip64 extra field.
		/// </summary>
		public static long Zip64SizeThreshold = 4294967294L;
		public const int LocalHeaderFixedSize = 30;
		public const int LocalFileHeaderSignature = 67324752;
		public const int VersionNeeded = 4;
		public const int GeneralPurposeFlagsOffset = 6;
		public const int CrcOffset = 14;
		public const int FileNameLengthOffset = 26;
		public const int FileNameStart = 30;
		public const int Version1 = 1;
		public const int AesExtraFieldId = 39169;
		public const int AesVendorIdOffset = 23;
		public const int DataDescriptorSignature = 134695760;
		public const int DescriptorFixedSize = 16;
		public const int Zip64EndRecordSignature = 101075792;
		public const int Zip64LocatorSignature = 117853008;
		public const int Zip64LocatorSize = 20;
		public const int CentralDirectorySignature = 33639248;
		public const int CentralHeaderFixedSize = 46;
		public const int CentralVersionOffset = 6;
		public const int Zip64SizeFieldLength = 8;
		public const int LastModTimeOffset = 10;
		public const int CentralExtraLengthOffset = 28;
		public const int CentralFileNameOffset = 30;
		public const int CentralCommentLengthOffset = 32;
		public const int LocalHeaderOffsetField = 42;
		public const int EndOfCentralSignature = 101010256;
		public const int EndOfCentralSize = 22;
		public const int TimeFieldSize = 10;
		public const int ZipAesKeyLength = 16;
		public const int Zip64ExtraLength = 20;
		public const int EndSearchLimit = 65557;
		public const int MaxEntriesBeforeZip64 = 65534;
	}
	/// <summary>
	/// AES-encrypts entry data in counter mode and runs an HMAC-SHA1 over the ciphertext. Output is
	/// the salt and password verifier, then the data, then a 10-byte authentication code.
	/// </summary>
	internal sealed class WinZipAesStream : Sink
	{
		public const int BlockSize = 16;
		private void InitializeKeys(int strength, byte[] password, PasswordKeyDeriver keyDeriver)
		{
			// The deriver must be initialized before the salt, keys and verifier are read from it;
			// the cipher and HMAC are built from the derived keys.
			keyDeriver.Initialize(password, new AesKeyStrength(strength));
			salt = keyDeriver.GetSalt();
			encryptionKey = keyDeriver.GetEncryptionKey();
			authKey = keyDeriver.GetAuthKey();
			passwordVerifier = keyDeriver.GetPasswordVerifier();
			try
			{
				counterCipher = new AesCounterCipher(encryptionKey);
				hmac = new HmacSha1(authKey);
				hmac.Initialize();
			}
			catch (Exception ex)
			{
				throw new IOException(OpmlException.GetErrorText(ex));
			}
		}
		internal Sink innerStream = null;
		internal byte[] encryptionKey = null;
		internal byte[] authKey = null;
		internal byte[] salt = null;
		internal byte[] passwordVerifier = null;
		internal AesCounterCipher counterCipher = null;
		internal HmacSha1 hmac = null;
		internal int bytesWritten = 0;
		internal bool finished = false;
		/// <summary>
		/// Holds a partial 16-byte block between Write calls; blockBufferCount is how many bytes it
		/// holds.
		/// </summary>
		internal byte[] blockBuffer = new byte[16];
		internal int blockBufferCount = 0;
		public WinZipAesStream(Sink sink, int strength, byte[] password, PasswordKeyDeriver keyDeriver)
		{
			innerStream = sink;
			try
			{
				InitializeKeys(strength, password, keyDeriver);
			}
			catch (Exception ex)
			{
				throw new IOException(OpmlException.GetErrorText(ex));
			}
			// Salt and verifier go to the sink at construction, before any entry data.
			sink.Write(salt, 0, salt.Length);
			sink.Write(passwordVerifier, 0, passwordVerifier.Length);
			bytesWritten += salt.Length + passwordVerifier.Length;
		}
		/// <summary>
		/// Counts only the salt, verifier and 10-byte code, not the payload.
		/// ZipOutputStream.CloseEntry adds this to its own data size.
		/// </summary>
		public int GetBytesWritten()
		{
			return bytesWritten;
		}
		/// <summary>
		/// Does nothing for this stream.
		/// </summary>
		public void SetLeaveOpen(bool value)
		{
		}
		public void Write(byte[] buffer, int offset, int count)
		{
			if (finished)
			{
				throw new IOException("Zip AES output was already finished.");
			}
			try
			{
				byte[] array;
				// A pending partial block is topped up first. With 10 bytes buffered and count 20,
				// six bytes complete the block, which is encrypted and written. That leaves 14
				// bytes, no whole block, and 14 bytes buffered.
				if (blockBufferCount > 0)
				{
					int toCopy = 0;
					toCopy = BlockSize - blockBufferCount;
					if (count < toCopy)
					{
						toCopy = count;
					}
					ArrayCopier2.CopyArray(buffer, offset, blockBuffer, blockBufferCount, toCopy);
					blockBufferCount += toCopy;
					if (blockBufferCount == BlockSize)
					{
						counterCipher.EncryptBuffer(blockBuffer);
						array = new byte[blockBuffer.Length];
						// The HMAC covers the ciphertext; its output array is not used.
						hmac.TransformBlock(blockBuffer, 0, blockBuffer.Length, array, 0);
						innerStream.Write(blockBuffer, 0, BlockSize);
						blockBufferCount = 0;
					}
					offset += toCopy;
					count -= toCopy;
				}
				if (count > 0)
				{
					// Whole blocks go straight through: count 40 gives 32 bytes encrypted now and
					// 8 buffered.
					int wholeBlocks = count - count % BlockSize;
					if (wholeBlocks > 0)
					{
						array = BufferHelper.F(buffer, offset, wholeBlocks);
						counterCipher.EncryptBuffer(array);
						hmac.TransformBlock(array, 0, array.Length, array, 0);
						innerStream.Write(array, 0, array.Length);
					}
					ArrayCopier2.CopyArray(buffer, offset + wholeBlocks, blockBuffer, 0, count % BlockSize);
					blockBufferCount = count % BlockSize;
				}
			}
			catch (Exception ex)
			{
				throw new IOException(OpmlException.GetErrorText(ex));
			}
		}
		public void WriteByte(int value)
		{
			byte[] buffer = new byte[]
			{
				(byte)value
			};
			Write(buffer, 0, 1);
		}
		/// <summary>
		/// Unlike Finish, this does not throw when already finished; it returns the wrapped sink so
		/// the caller can keep writing to it.
		/// </summary>
		public Sink FinishAndReturnInner()
		{
			if (!finished)
			{
				WriteFinalBlock();
			}
			return innerStream;
		}
		private void WriteFinalBlock()
		{
			try
			{
				// The whole 16-byte buffer passes through the cipher, but only blockBufferCount
				// bytes are authenticated and written.
				if (blockBufferCount > 0)
				{
					counterCipher.EncryptBuffer(blockBuffer);
					hmac.TransformBlock(blockBuffer, 0, blockBufferCount, blockBuffer, 0);
					innerStream.Write(blockBuffer, 0, blockBufferCount);
				}
				// Finalizes the HMAC with no more input; the first 10 bytes of the hash are the
				// authentication code.
				hmac.TransformFinalBlock(SessionBase.EmptyBytes, 0, 0);
				byte[] array = CryptoHelper.GetHashValue(hmac);
				innerStream.Write(array, 0, 10);
				bytesWritten += 10;
				finished = true;
			}
			catch (Exception ex)
			{
				throw new IOException(OpmlException.GetErrorText(ex));
			}
		}
		/// <summary>
		/// A second Finish throws, and so does any Write after finishing.
		/// </summary>
		public void Finish()
		{
			if (!finished)
			{
				WriteFinalBlock();
				return;
			}
			throw new IOException("Zip AES output was already finished.");
		}
		public void Flush()
		{
			innerStream.Flush();
		}
		/// <summary>
		/// This stream supports no tags, restore or truncate, and reports itself as not seekable.
		/// </summary>
		public void SetEntryComment(string comment)
		{
			throw new IOException("Not supported.");
		}
		public bool TryRestoreEntry(string name)
		{
			throw new IOException("Not supported.");
		}
		public void Truncate()
		{
			throw new IOException("Not supported.");
		}
		public bool CanSeek()
		{
			return false;
		}
	}
	/// <summary>
	/// Writes a zip archive entry by entry to a Sink and ends it with a central directory. For
	/// RestorePointStream outputs, header fields are patched in place once sizes are known.
	/// </summary>
	internal sealed class ZipOutputStream : DeflateWriter, IArchive
	{
		public const int LocalFlagEncrypted = 1;
		public const int LocalFlagMaxCompression = 2;
		public const int LocalFlagFastCompression = 4;
		public const int LocalFlagDataDescriptor = 8;
		public const int LocalFlagUtf8 = 2048;
		internal byte[] encryptionHeader;
		/// <summary>
		/// Counts bytes passed to Write for the current entry, before compression or encryption.
		/// </summary>
		internal long bytesWrittenInEntry;
		/// <summary>
		/// Running archive position: each entry's local header offset and, at the end, the central
		/// directory's start offset.
		/// </summary>
		internal long archiveOffset;
		internal string encodingName;
		private bool zip64;
		private WriterState state;
		/// <summary>The archive comment, the entries written so far and the running CRC of the current entry.</summary>
		internal sealed class WriterState
		{
			internal string comment;
			internal EntryList entries;
			internal Crc32Algorithm crc;
		}
		public void SetArchiveComment(string comment)
		{
			state.comment = comment;
		}
		public void SetZip64(bool value)
		{
			zip64 = value;
		}
		/// <summary>
		/// Builds the 12-byte traditional-encryption header: random bytes with a check byte at the
		/// end. For dosTime 0x1234ABCD, byte 11 is 0xAB; for crc 0xAABBCCDD, bytes 10 and 11 are
		/// 0xBB and 0xAA. These match what ZipDecryptStream.ReadHeader accepts.
		/// </summary>
		private void InitializeEncryptionHeader(byte[] password, long crc, int dosTime, bool useTime)
		{
			cipher = new ZipCryptoEngine(password);
			encryptionHeader = new byte[12];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(encryptionHeader);
			}
			if (useTime)
			{
				encryptionHeader[11] = (byte)(dosTime >> 8);
			}
			else
			{
				encryptionHeader[10] = (byte)(crc >> 16);
				encryptionHeader[11] = (byte)(crc >> 24);
			}
			int index = 0;
			// Each byte is encrypted in place while the keys advance with its plaintext, mirroring
			// ZipDecryptStream.
			while (index < 12)
			{
				byte b = (byte)(encryptionHeader[index] ^ cipher.GetDecryptionByte());
				cipher.UpdateKeys(encryptionHeader[index]);
				encryptionHeader[index] = b;
				index++;
			}
		}
		public ZipOutputStream(Sink sink, string entryEncoding) : base(sink)
		{
			state = new WriterState();
			zip64 = false;
			state.comment = "";
			crc = null;
			header = null;
			state.entries = new EntryList();
			state.crc = new Crc32Algorithm();
			bytesWrittenInEntry = 0L;
			archiveOffset = 0L;
			encodingName = "";
			encodingName = entryEncoding;
		}
		public ZipOutputStream(Sink sink, CodecBase2 codec, string szEntryEncoding) : base(sink, codec)
		{
			state = new WriterState();
			zip64 = false;
			state.comment = "";
			crc = null;
			header = null;
			state.entries = new EntryList();
			state.crc = new Crc32Algorithm();
			bytesWrittenInEntry = 0L;
			archiveOffset = 0L;
			encodingName = "";
			encodingName = szEntryEncoding;
			// A codec of this type receives a back-reference to the writer.
			if (codec is ZipOptionsHandler)
			{
				((ZipOptionsHandler)codec).SetSink(this);
			}
		}
		public void AddEntries(ZipEntry[] entries)
		{
			for (int i = 0; i < entries.Length; i++)
			{
				state.entries.Add(entries[i]);
			}
		}
		public void SetArchiveOffset(long offset)
		{
			archiveOffset = offset;
		}
		/// <summary>
		/// A value already set through GetFileIndex wins. Otherwise bits are built up: 1 when
		/// GetUseCrc, 8 when the output can seek, and 2048 for a UTF-8 entry encoding. For methods
		/// 8 and 9, GetVersionNeeded 1, 2 or 6 adds 6, 4 or 2. A seekable UTF-8 entry with version
		/// 2 gets 8 | 2048 | 4 = 2060.
		/// </summary>
		private int ComputeFlags(ZipEntry entry)
		{
			int result;
			if (entry.GetFileIndex() != -1)
			{
				result = entry.GetFileIndex();
				return result;
			}
			int flags = 0;
			if (entry.GetUseCrc())
			{
				flags |= 1;
			}
			if (output.CanSeek())
			{
				flags |= 8;
			}
			if (!BufferHelper.IsNullOrEmpty(encodingName) && (string.Equals(encodingName, "UTF-8", StringComparison.OrdinalIgnoreCase) || string.Equals(encodingName, "UTF8", StringComparison.OrdinalIgnoreCase)))
			{
				flags |= 2048;
			}
			if (entry.GetCompressionMethod() == 8 || entry.GetCompressionMethod() == 9)
			{
				if (entry.GetVersionNeeded() == 1)
				{
					flags |= 6;
				}
				else if (entry.GetVersionNeeded() == 2)
				{
					flags |= 4;
				}
				else if (entry.GetVersionNeeded() == 6)
				{
					flags |= 2;
				}
			}
			result = flags;
			return result;
		}
		/// <summary>
		/// Only a RestorePointStream output takes the "restore" tag; for other outputs this does
		/// nothing.
		/// </summary>
		public void MarkRestorePoint()
		{
			if (output is RestorePointStream)
			{
				((RestorePointStream)output).SetEntryComment("restore");
			}
		}
		/// <summary>
		/// Discards the open entry, returns the output to the "restore" tag and writes the central
		/// directory. That ends the writer, so no entry can follow.
		/// </summary>
		public void RestoreToMark()
		{
			header = null;
			if (output is RestorePointStream)
			{
				if (!((RestorePointStream)output).TryRestoreEntry("restore"))
				{
					throw new OpmlException(199, "Unable to restore file.");
				}
				((RestorePointStream)output).J();
				WriteCentralDirectory();
				return;
			}
			throw new OpmlException(199, "No restore point marked.");
		}
		public void PutNextEntry(ZipEntry entry)
		{
			// state.entries is null only after WriteCentralDirectory, so entries cannot be added
			// once the directory is written.
			if (state.entries == null)
			{
				throw new OpmlException(199, "Can't put another zip entry -- stream was finished!");
			}
			int method = entry.GetCompressionMethod();
			if (method == 0)
			{
				// For stored entries the compressed size doubles as the uncompressed size.
				entry.SetUncompressedSize(entry.GetCompressedSize());
			}
			if (header != null)
			{
				CloseEntry();
			}

			// The current archiveOffset is kept on the entry; the central directory writes it as
			// the last 4-byte field (or zip64 value).
			entry.SetFileSize(archiveOffset);
			entry.SetCompressionMethod(method);
			WriteInt32(67324752); // local file header
			WriteInt16(entry.GetVersionMadeBy());
			WriteInt16(ComputeFlags(entry));
			WriteInt16(entry.GetEffectiveMethod());
			WriteInt32(entry.GetDosTime());
			// The tag marks the CRC and two size slots, written as zeros here, so
			// WriteDataDescriptor can return and fill them.
			output.SetEntryComment("descriptor");
			WriteInt32(0);
			WriteInt32(0);
			WriteInt32(0);
			object nameBytes = EncodeName(entry.GetFileName());
			if (entry.IsAesMode())
			{
				entry.BuildAesExtraData();
			}
			int extraLength = entry.GetExtraData().Length;
			// Entries with GetEncrypted reserve 20 extra bytes (4-byte header plus two 8-byte
			// sizes), tagged "zip64header" below, for the zip64 sizes.
			int zip64Length = entry.GetEncrypted() ? 20 : 0;
			WriteInt16(((byte[])nameBytes).Length);
			WriteInt16(extraLength + zip64Length);
			output.Write((byte[])nameBytes, 0, ((byte[])nameBytes).Length);
			if (entry.GetEncrypted())
			{
				output.SetEntryComment("zip64header");
				WriteInt32(0);
				WriteInt64(0L);
				WriteInt64(0L);
			}
			output.Write(entry.GetExtraData(), 0, extraLength);
			bytesWrittenInEntry = 0L;
			header = entry;
			state.crc.Reset();
			// Methods 8, 98 and 12 go through the deflater, which must start each entry from a
			// reset state.
			if (method == 8 || method == 98 || method == 12)
			{
				deflater.ResetState();
			}
			if (entry.GetUseCrc() && entry.IsAesMode())
			{
				// The key deriver lives in the crc field and is created once, then reused for
				// later AES entries.
				if (crc == null)
				{
					crc = new PasswordKeyDeriver();
				}
				// Each entry draws a fresh random salt, so no two entries share a key and counter stream.
				crc.SetReuseSalt(false);
				// A salt supplied with the entry replaces the random one for this entry.
				if (entry.GetRawData() != null && entry.GetRawData().Length > 0)
				{
					crc.Salt = entry.GetRawData();
					crc.SetReuseSalt(true);
				}
				// The output is replaced by an AES wrapper for this entry's data; CloseEntry
				// unwraps it.
				output = new WinZipAesStream(output, entry.GetAesStrength(), entry.ComputeKeyBytes(), crc);
				cipher = null;
				return;
			}
			if (entry.GetUseCrc())
			{
				// For traditional encryption the 12-byte header follows the name and extra field,
				// ahead of the data.
				InitializeEncryptionHeader(entry.ComputeKeyBytes(), entry.GetLocalHeaderOffset(), entry.GetDosTime(), entry.HasDataDescriptorFlag());
				output.Write(encryptionHeader, 0, encryptionHeader.Length);
				return;
			}
			cipher = null;
		}
		public void CloseEntry()
		{
			if (header == null)
			{
				throw new OpmlException(199, "current entry is null");
			}
			// Compressing methods are flushed first, so the deflater position covers all of the
			// entry's output.
			if (header.GetCompressionMethod() == 8 || header.GetCompressionMethod() == 98 || header.GetCompressionMethod() == 12)
			{
				base.Flush();
			}
			// size is the data size on disk: the deflater position for methods 8, 98 and 12,
			// otherwise the bytes written.
			long size = (header.GetCompressionMethod() == 8 || header.GetCompressionMethod() == 98 || header.GetCompressionMethod() == 12) ? deflater.GetPosition() : bytesWrittenInEntry;
			if (header.ComputeKeyBytes().Length > 0 && header.GetUseCrc())
			{
				// AES adds the salt, verifier and code to the size and stores 0 in the CRC slot;
				// traditional encryption adds the 12-byte header.
				if (header.IsAesMode())
				{
					WinZipAesStream zipEntryOutputStream = (WinZipAesStream)output;
					output = zipEntryOutputStream.FinishAndReturnInner();
					size += (long)zipEntryOutputStream.GetBytesWritten();
					header.SetLocalHeaderOffset(0L);
				}
				else
				{
					if (header.HasDataDescriptorFlag())
					{
						header.SetLocalHeaderOffset(state.crc.GetValue());
					}
					size += (long)encryptionHeader.Length;
				}
			}
			else
			{
				header.SetLocalHeaderOffset(state.crc.GetValue());
			}
			// bytesWrittenInEntry goes through SetCompressedSize and size through
			// SetUncompressedSize; WriteDataDescriptor reads them back in that pairing.
			header.SetCompressedSize(bytesWrittenInEntry);
			header.SetUncompressedSize(size);
			archiveOffset += size;
			// The offset moves past the data and the local header. A 100-byte entry with an 8-byte
			// name, no extra data and no zip64 block adds 100 + 30 + 8 = 138.
			archiveOffset += 30L + (long)EncodeName(header.GetFileName()).Length + (long)header.GetExtraData().Length + (long)(header.GetEncrypted() ? 20 : 0);
			WriteDataDescriptor();
			state.entries.Add(header);
			header = null;
		}
		public void WriteDataDescriptor()
		{
			// tag is true when the output could go back to the "descriptor" slot.
			bool tag = output.TryRestoreEntry("descriptor");
			long uncompressedSize = header.GetUncompressedSize();
			bytesWrittenInEntry = header.GetCompressedSize();
			// A separate descriptor is appended when the entry asks for one or the header cannot
			// be patched. It takes 16 bytes, or 24 with zip64, and that length is stored through
			// SetDiskStart.
			if (header.HasDataDescriptorFlag() || !tag)
			{
				// Back to the end of the data first, so the descriptor follows it.
				if (tag)
				{
					output.Truncate();
				}
				WriteInt32(134695760);
				WriteInt32((int)header.GetLocalHeaderOffset());
				if (zip64)
				{
					WriteInt64(uncompressedSize);
					WriteInt64(bytesWrittenInEntry);
				}
				else
				{
					WriteInt32((int)uncompressedSize);
					WriteInt32((int)bytesWrittenInEntry);
				}
				archiveOffset += 16L;
				if (zip64)
				{
					archiveOffset += 8L;
				}
				output.Finish();
				header.SetDiskStart(zip64 ? 24 : 16);
				return;
			}
			// Otherwise the zeroed slots are patched in place. GetEncrypted entries get -1 sizes,
			// with the real sizes written into the reserved block as id 1, length 16 and two
			// 8-byte values.
			if (tag)
			{
				WriteInt32((int)header.GetLocalHeaderOffset());
				if (!header.GetEncrypted())
				{
					WriteInt32((int)uncompressedSize);
					WriteInt32((int)bytesWrittenInEntry);
				}
				else
				{
					WriteInt32(-1);
					WriteInt32(-1);
					output.Truncate();
					output.TryRestoreEntry("zip64header");
					WriteInt16(1);
					WriteInt16(16);
					WriteInt64(bytesWrittenInEntry);
					WriteInt64(uncompressedSize);
				}
				// Truncate follows the patch before writing continues, as in the descriptor
				// branch.
				output.Truncate();
			}
		}
		public void Write(byte[] buffer, int offset, int count)
		{
			if (header == null)
			{
				throw new OpmlException(199, "current entry is null");
			}
			// The CRC covers plaintext whenever the entry has no key bytes or uses a data
			// descriptor.
			if (header.ComputeKeyBytes().Length == 0 || header.HasDataDescriptorFlag())
			{
				state.crc.Update(buffer, offset, count);
			}
			if (header.GetCompressionMethod() == 0)
			{
				if (header.UsesTraditionalWithDescriptor())
				{
					// Stored, traditionally encrypted data is encrypted in place in the caller's
					// buffer before it is written.
					for (int i = offset; i < offset + count; i++)
					{
						byte b = (byte)(buffer[i] ^ cipher.GetDecryptionByte());
						cipher.UpdateKeys(buffer[i]);
						buffer[i] = b;
					}
				}
				output.Write(buffer, offset, count);
			}
			else if (header.GetCompressionMethod() == 12)
			{
				WriteChunks(buffer, offset, count);
			}
			else
			{
				base.DeflateBlock(buffer, offset, count);
			}
			// The count is of input bytes, whatever the method; CloseEntry uses it when the
			// deflater is not involved.
			bytesWrittenInEntry += (long)count;
		}
		/// <summary>
		/// Feeds method-12 data to the deflater in slices of at most 1000 bytes: 2500 bytes go in
		/// as 1000, 1000 and 500.
		/// </summary>
		private void WriteChunks(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int chunk = (count < 1000) ? count : 1000;
				deflater.SetInputRange(buffer, offset, chunk);
				deflater.ProcessBlock(null, 0, 0);
				offset += chunk;
				count -= chunk;
			}
		}
		/// <summary>
		/// Passes the buffer and count to ProcessOutput and discards any exception.
		/// </summary>
		public void WriteSafely(byte[] buffer, int offset, int count)
		{
			try
			{
				ProcessOutput(buffer, count);
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Used for names and comments: the entry encoding when one is set, otherwise
		/// BufferHelper.Ux. An encoding error becomes an IOException naming the encoding.
		/// </summary>
		private byte[] EncodeName(string name)
		{
			try
			{
				if (encodingName != "")
				{
					return BufferHelper.hs(name, encodingName);
				}
				return BufferHelper.Ux(name);
			}
			catch (OpmlException)
			{
				throw new IOException("Invalid encoding " + encodingName + ".");
			}
		}
		/// <summary>
		/// Sizes over the zip64 limit need both an entry with GetEncrypted and zip64 enabled on the
		/// writer; otherwise writing stops here.
		/// </summary>
		private void EnsureZip64(ZipEntry entry)
		{
			if (!entry.GetEncrypted())
			{
				throw new IOException("Expected to be writing Zip64 format archive.");
			}
			if (!zip64)
			{
				throw new IOException("Expected to be writing Zip64 format archive.");
			}
		}
		/// <summary>
		/// Writes the zip64 end record (44 bytes after the size field, versions 45, disk 0) and
		/// then its locator. The locator points to archiveOffset + directorySize, where this record
		/// begins. It must be called right after the directory entries.
		/// </summary>
		public void WriteZip64EndRecord(int entryCount, int directorySize)
		{
			WriteInt32(101075792);
			WriteInt64(44L);
			WriteInt16(45);
			WriteInt16(45);
			WriteInt64(0L);
			WriteInt64((long)entryCount);
			WriteInt64((long)entryCount);
			WriteInt64((long)directorySize);
			WriteInt64(archiveOffset);
			WriteInt32(117853008);
			WriteInt32(0);
			WriteInt64(archiveOffset + (long)directorySize);
			WriteInt32(1);
		}
		public void WriteCentralDirectory()
		{
			// Calling this again after finishing does nothing.
			if (state.entries == null)
			{
				return;
			}
			if (header != null)
			{
				CloseEntry();
			}
			byte[] comment = EncodeName(state.comment);

			int dirsizebyte = 0;
			for (int i = 0; i < state.entries.GetCount(); i++)
			{
				ZipEntry iZipEntry = (ZipEntry)state.entries.PeekItem(i);
				int zip64Length = 0;
				int method = iZipEntry.GetEffectiveMethod();
				WriteInt32(33639248);
				WriteInt16(iZipEntry.GetVersionMadeBy());
				WriteInt16(iZipEntry.GetVersionMadeBy());
				WriteInt16(ComputeFlags(iZipEntry));
				WriteInt16((short)method);
				WriteInt32(iZipEntry.GetDosTime());
				WriteInt32((int)iZipEntry.GetLocalHeaderOffset());
				long uncompressedSize = iZipEntry.GetUncompressedSize();
				// Each oversize value is written as -1 and adds 8 bytes to the zip64 extra field,
				// plus 4 for its header. Oversize uncompressed size and offset give 8 + 8 + 4 =
				// 20, with 16 as the field's data length.
				if (uncompressedSize > ZipConstants.Zip64SizeThreshold)
				{
					EnsureZip64(iZipEntry);
					WriteInt32(-1);
					zip64Length += 8;
				}
				else
				{
					WriteInt32((int)uncompressedSize);
				}

				long compressedSize = iZipEntry.GetCompressedSize();
				if (compressedSize > ZipConstants.Zip64SizeThreshold)
				{
					EnsureZip64(iZipEntry);
					WriteInt32(-1);
					zip64Length += 8;
				}
				else
				{
					WriteInt32((int)compressedSize);
				}
				long fileSize = iZipEntry.GetFileSize();
				if (fileSize > ZipConstants.Zip64SizeThreshold)
				{
					EnsureZip64(iZipEntry);
					zip64Length += 8;
				}
				if (zip64Length > 0)
				{
					zip64Length += 4;
				}
				byte[] nameBytes = EncodeName(iZipEntry.GetFileName());
				WriteInt16(nameBytes.Length);
				byte[] extraBytes = iZipEntry.GetExtraData();
				WriteInt16(extraBytes.Length + zip64Length);
				byte[] commentBytes = EncodeName(iZipEntry.GetComment());
				WriteInt16(commentBytes.Length);
				// The disk start is 0, and internal attributes are 1 for UTF-8 entries.
				WriteInt16(0);
				WriteInt16(iZipEntry.GetUseUtf8() ? 1 : 0);
				// A name ending in "/" must carry attribute bit 16, or the whole directory write
				// stops.
				if (iZipEntry.GetFileName().EndsWith("/") && (iZipEntry.GetFlags() & 16) == 0)
				{
					throw new IOException("Mismatch in directory attribute.");
				}
				WriteInt32(iZipEntry.GetFlags());
				if (fileSize > ZipConstants.Zip64SizeThreshold)
				{
					WriteInt32(-1);
				}
				else
				{
					WriteInt32((int)fileSize);
				}
				output.Write(nameBytes, 0, nameBytes.Length);
				if (zip64Length > 0)
				{
					WriteInt16(1);
					WriteInt16(zip64Length - 4);
					if (compressedSize > ZipConstants.Zip64SizeThreshold)
					{
						WriteInt64(compressedSize);
					}
					if (uncompressedSize > ZipConstants.Zip64SizeThreshold)
					{
						WriteInt64(uncompressedSize);
					}
					if (fileSize > ZipConstants.Zip64SizeThreshold)
					{
						WriteInt64(fileSize);
					}
				}
				output.Write(extraBytes, 0, extraBytes.Length);
				output.Write(commentBytes, 0, commentBytes.Length);
				// dirsizebyte sums each entry's 46 fixed bytes and its variable parts; it becomes
				// the directory size in the end records.
				dirsizebyte += 46 + nameBytes.Length + zip64Length + extraBytes.Length + commentBytes.Length;
			}
			if (zip64)
			{
				WriteZip64EndRecord(state.entries.GetCount(), dirsizebyte);
			}
			WriteInt32(101010256);
			WriteInt16(0);
			WriteInt16(0);
			// 65534 or more entries are written as -1, leaving the real count to the zip64 record.
			int entryCount = (state.entries.GetCount() >= 65534) ? -1 : state.entries.GetCount();
			WriteInt16((short)entryCount);
			WriteInt16((short)entryCount);
			WriteInt32(dirsizebyte);
			// archiveOffset was not advanced while the directory was written, so it is still the
			// directory's start offset.
			int offsetValue = (archiveOffset > ZipConstants.Zip64OffsetThreshold) ? -1 : ((int)archiveOffset);
			WriteInt32(offsetValue);
			WriteInt16(comment.Length);
			output.Write(comment, 0, comment.Length);
			output.Finish();
			// Nulling the list marks the writer finished; PutNextEntry then throws and this method
			// returns early.
			state.entries = null;
		}
		public void Close()
		{
			try
			{
				// The output is flushed even when writing the directory fails.
				WriteCentralDirectory();
			}
			finally
			{
				output.Flush();
			}
		}
	}
	/// <summary>
	/// Forwards archive calls to one ZipOutputStream.
	/// </summary>
	internal sealed class ZipOutputFacade : ArchiveOutput
	{
		private ZipOutputStream stream;

		internal sealed class EntryPair
		{
			internal ObjectHashtable localEntry;
			internal ObjectHashtable centralEntry;
			internal EntryPair()
			{
			}
		}

		public void AddEntries(ZipEntry[] entries)
		{
			stream.AddEntries(entries);
		}
		public void SetZip64(bool value)
		{
			stream.SetZip64(value);
		}
		public void SetOffset(long offset)
		{
			stream.SetArchiveOffset(offset);
		}
		public void SetLevel(int level)
		{
			stream.SetLevel(level);
		}
		public void SetEncodingFlag(bool value)
		{
			stream.output.SetLeaveOpen(value);
		}
		public ZipOutputFacade(StreamFile file, CodecBase2 codec, string entryEncoding)
		{
			// The file constructor wraps the file in RestorePointStream, the type that
			// MarkRestorePoint, RestoreToMark and in-place header patching look for.
			ZipOutputStream value = new ZipOutputStream(new RestorePointStream(file), codec, entryEncoding);
			stream = value;
		}
		public ZipOutputFacade(StreamAdapter source, CodecBase2 codec, string entryEncoding)
			: this(source, codec, entryEncoding, null)
		{
		}
		/// <summary>The streaming writer: the callback gets every byte written (SinkAdapter).</summary>
		public ZipOutputFacade(StreamAdapter source, CodecBase2 codec, string entryEncoding, IArchive callback)
		{
			stream = new ZipOutputStream(new SinkAdapter(source, callback), codec, entryEncoding);
		}
		public void PutNextEntry(ZipEntry entry)
		{
			stream.PutNextEntry(entry);
		}
		public void WriteDataDescriptor()
		{
			stream.WriteDataDescriptor();
		}
		public void CloseEntry()
		{
			stream.CloseEntry();
		}
		public void Write(byte[] buffer, int offset, int count)
		{
			stream.Write(buffer, offset, count);
		}
		public void WriteByte(int b)
		{
			byte[] array = new byte[1];
			array[0] = (byte)b;
			Write(array, 0, 1);
		}
		/// <summary>
		/// Writes the central directory without flushing; Close also flushes.
		/// </summary>
		public void Finish()
		{
			stream.WriteCentralDirectory();
		}
		public void Close()
		{
			stream.Close();
		}
		public void SetComment(string comment)
		{
			stream.SetArchiveComment(comment);
		}
		public void MarkRestorePoint()
		{
			stream.MarkRestorePoint();
		}
		public void RestoreToMark()
		{
			stream.RestoreToMark();
		}
	}
}
