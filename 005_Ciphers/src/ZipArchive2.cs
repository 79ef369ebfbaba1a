/*
 * Reads a ZIP archive's central directory from a file, a byte array or a stream into an array of
 * ZipEntryMetadata, including Zip64 records, and hands out decrypting and decompressing streams
 * for single entries. RemoveEntries and UpdateEntries rebuild a file-backed archive in a temporary
 * file. They copy or replace each entry's local data, write a fresh central directory and end
 * records, replace the original file and then reread the directory. The entry array, the central
 * directory offset and the shared stream are all set by ReadCentralDirectory, so every other
 * member needs it to have run first. Seal, Rewind, Reopen and IsDirty use the file's last-write
 * ticks to tell whether the directory must be read again.
 */
using MelmeTro;

namespace Ciphers
{
	internal class ZipArchive2
	{
		/// <summary>
		/// Set when the file is larger than Zip64Threshold, when the end record holds a Zip64
		/// marker, or when any central header holds a 0xFFFFFFFF size or offset. Once set it stays
		/// set, and from then on every later entry has its extra data searched for a Zip64 field.
		/// </summary>
		protected internal bool isZip64;
		/// <summary>
		/// Created at the first AES entry found while reading the directory, and passed to every
		/// AesDecryptStream that OpenEntryStream builds.
		/// </summary>
		internal AesKeyDeriver encryptionKeys;
		internal ByteStream stream;
		/// <summary>
		/// Indexed by the entry's position in the central directory. Flush sets this to null, and
		/// OpenEntryStream then refuses to open any entry.
		/// </summary>
		internal ZipEntryMetadata[] entries;
		/// <summary>
		/// Start of the central directory. The rewrite methods also use it as the end of the last
		/// entry's local data.
		/// </summary>
		internal long centralDirOffset;
		/// <summary>
		/// An empty name selects the default decoding in ReadString and UTF-8 in EncodeString. Any
		/// other value is passed on as a charset name.
		/// </summary>
		internal string encodingName;
		internal string comment;
		internal string filePath;
		protected internal byte[] password;
		/// <summary>
		/// Comes from the end record, or from the Zip64 end record when the plain one holds the
		/// 65535 marker.
		/// </summary>
		public int entryCount;
		/// <summary>
		/// Scratch buffer for FindExtraField. With remove set, that method leaves the input here
		/// minus the matched record.
		/// </summary>
		internal byte[] extraData;
		/// <summary>
		/// A 2000-byte buffer, allocated at the first CopyBytes call and reused after that.
		/// </summary>
		private byte[] copyBuffer;
		/// <summary>
		/// While true, Flush leaves the stream open. Seal sets this and Rewind or Reopen clears it.
		/// </summary>
		private bool isSealed;
		private ItemList.ZipOptions options;

		/// <summary>
		/// 2^32 - 1, the largest size a plain 32-bit ZIP field can hold.
		/// </summary>
		internal static long Zip64Threshold = 4294967295L;

		public virtual void SetPassword(byte[] value)
		{
			this.password = value;
		}

		/// <summary>
		/// Shared initialiser that every reading constructor chains to. The password starts as an
		/// empty array, which OpenEntryStream treats as no password, and the last-write ticks in
		/// options.I start at 0.
		/// </summary>
		public ZipArchive2(IRecordWriter handler)
		{
			this.isZip64 = false;
			this.options.h = false;
			this.encryptionKeys = null;
			this.centralDirOffset = 0L;
			this.encodingName = "";
			this.comment = "";
			this.filePath = "";
			this.options.Y = false;
			this.password = new byte[0];
			// -1 means no directory has been read yet.
			this.entryCount = -1;
			this.extraData = null;
			this.options.I = 0L;
			this.isSealed = false;
			this.options.f = handler;
		}

		/// <summary>
		/// Opens the file read-only and parses its directory at once. relaxed skips the Zip64
		/// disk-count and version checks in SeekEndOfCentralDirectory.
		/// </summary>
		public ZipArchive2(string path, string encoding, IRecordWriter handler, bool relaxed) : this(handler)
		{
			this.options.h = relaxed;
			this.encodingName = encoding;
			this.filePath = path;
			Asn1Codec.FileItem file = new Asn1Codec.FileItem(path);
			// A file over 4294967295 bytes needs Zip64 offsets, so the flag is set before any
			// record is read.
			if (file.Size > ZipArchive2.Zip64Threshold)
			{
				this.isZip64 = true;
			}
			this.stream = new ByteStream(file, "r");
			try
			{
				this.ReadCentralDirectory();
			}
			catch (System.Exception)
			{
				// Releases the file stream before the parse error is rethrown, so a failed
				// constructor does not leave the file open.
				this.stream.Flush();
				throw;
			}
		}

		/// <summary>
		/// Same as the file constructor, but with an in-memory source. The stream has no file
		/// behind it, so RemoveEntries, UpdateEntries and the tick checks do not apply.
		/// </summary>
		public ZipArchive2(byte[] data, string encoding, IRecordWriter handler, bool relaxed) : this(handler)
		{
			this.options.h = relaxed;
			this.encodingName = encoding;
			this.filePath = "";
			this.stream = new ByteStream(data);
			this.ReadCentralDirectory();
		}

		public ZipArchive2(StreamWrapper source, string encoding, IRecordWriter handler, bool relaxed) : this(handler)
		{
			this.options.h = relaxed;
			this.encodingName = encoding;
			this.filePath = "";
			this.stream = new ByteStream(source);
			this.ReadCentralDirectory();
		}

		public void SetExtractFlag(bool value)
		{
			this.options.Y = value;
		}

		/// <summary>
		/// Builds the value from the highest byte down to the lowest, so byte offset+0 ends up as
		/// the least significant. For example, 0x34 0x12 read with length 2 gives 0x1234.
		/// </summary>
		private static long ReadLittleEndian(byte[] data, int offset, int length)
		{
			if (offset > data.Length - (length - 1))
			{
				throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
			}
			long value = 0L;
			for (int index = length - 1; index >= 0; index--)
			{
				value = value << 8 | (long)(data[offset + index] & 255);
			}
			return value;
		}

		public static int ReadUInt16(byte[] data, int offset)
		{
			return (int)ZipArchive2.ReadLittleEndian(data, offset, 2);
		}

		/// <summary>
		/// The cast keeps the low 32 bits, so stored values of 2^31 or more come out negative.
		/// </summary>
		public static int ReadInt32(byte[] data, int offset)
		{
			return (int)ZipArchive2.ReadLittleEndian(data, offset, 4);
		}

		public static long ReadInt64(byte[] data, int offset)
		{
			return ZipArchive2.ReadLittleEndian(data, offset, 8);
		}

		internal int ReadByte()
		{
			return (int)this.stream.ReadUnsignedByte() & 255;
		}

		/// <summary>
		/// Assembles a little-endian value from successive stream bytes. ReadUInt32 and ReadUInt64
		/// stack two reads each in the same way.
		/// </summary>
		internal int ReadUShort()
		{
			return this.ReadByte() | this.ReadByte() << 8;
		}

		internal int ReadUInt32()
		{
			return this.ReadUShort() | this.ReadUShort() << 16;
		}

		internal long ReadUInt64()
		{
			// Each half is masked before the shift, so a negative int half cannot spread sign bits
			// into the 64-bit result.
			return (long)this.ReadUInt32() & 4294967295L | ((long)this.ReadUInt32() & 4294967295L) << 32;
		}

		internal string ReadString(int length)
		{
			byte[] bytes = new byte[length];
			this.stream.Read(bytes, 0, bytes.Length);
			// Always reads exactly length bytes, so the stream ends up just past the field whether
			// or not decoding succeeds.
			return ObjectStack.AreStringsEqual<string, string>(this.encodingName, "", 384, 510) ? Asn1Codec.PemEncodingHelper.DecodeDefault(bytes) : Asn1Codec.PemEncodingHelper.DecodeWithCharsetStrict(bytes, this.encodingName);
		}

		/// <summary>
		/// Follows the Zip64 locator to the Zip64 end record, then takes the real entry count and
		/// central directory offset from that record. The scan starts 20 bytes before the plain end
		/// record, the locator's size, and moves back one byte at a time until the locator
		/// signature matches.
		/// </summary>
		internal void SeekEndOfCentralDirectory(long endRecordPosition)
		{
			long position = endRecordPosition - 20L + 1L;
			do
			{
				position -= 1L;
				// 65557 is 65535, the largest comment a 16-bit length allows, plus the 22-byte end
				// record. A signature can't lie further back than that.
				if (position < 0L || this.stream.Length - position > 65557L)
				{
					throw new CodecException(101, "The central directory was not found.");
				}
				this.stream.Seek(position);
			}
			while (this.ReadUInt32() != 117853008);
			// Disk number holding the Zip64 end record. Only 0, a single-disk archive, is
			// accepted.
			if (this.ReadUInt32() != 0)
			{
				throw new CodecException(101, "Archives spanning multiple disks are not supported.");
			}
			long recordOffset = this.ReadUInt64();
			// Total disk count. In relaxed mode this read is skipped entirely, so the stream lands
			// on the next field one way or the other.
			if (!this.options.h && this.ReadUInt32() != 1)
			{
				throw new CodecException(101, "Archives spanning multiple disks are not supported.");
			}
			// recordOffset is absolute, so the Zip64 end record is read from wherever the locator
			// points.
			this.stream.Seek(recordOffset);
			if (this.ReadUInt32() != 101075792)
			{
				throw new CodecException(101, "The Zip64 central directory was not found.");
			}
			// Skips the record size and the version-made-by field, leaving versionNeeded next.
			this.ReadUInt64();
			this.ReadUShort();
			int versionNeeded = this.ReadUShort();
			if (!this.options.h && versionNeeded > 45)
			{
				throw new CodecException(101, "The archive was created using an unsupported version of Zip.");
			}
			// Reads the two 4-byte disk numbers as one 8-byte value. Both must be zero.
			long diskNumbers = this.ReadUInt64();
			if (diskNumbers != 0L)
			{
				throw new CodecException(101, "Archives spanning multiple disks are not supported.");
			}
			this.ReadUInt64();
			long totalEntries = this.ReadUInt64();
			// A central header is at least 46 bytes, so a 1000-byte stream can hold at most 21
			// entries. Larger counts are rejected before the array is allocated.
			if (totalEntries < 0L || totalEntries > this.stream.Length / 46L)
			{
				throw new CodecException(101, "Invalid number of entries in the Zip64 central directory.");
			}
			this.entryCount = (int)totalEntries;
			this.ReadUInt64();
			this.centralDirOffset = this.ReadUInt64();
		}

		/// <summary>
		/// Pulls header id 1, the Zip64 field, out of extraData, and leaves the remaining records
		/// in extraData.
		/// </summary>
		private byte[] TakeZip64ExtraField()
		{
			return this.FindExtraField(this.extraData, 1, true);
		}

		/// <summary>
		/// Walks the records of the extra block, each a 2-byte id and a 2-byte size followed by
		/// size bytes, and returns a copy of the first body with headerId. An empty block, or
		/// reaching its exact end, gives an empty array. A block shorter than one record header, or
		/// a record running past the end, throws.
		/// </summary>
		private byte[] FindExtraField(byte[] data, int headerId, bool remove)
		{
			if (data.Length == 0)
			{
				return new byte[0];
			}
			if (data.Length < 4)
			{
				throw new CodecException(101, "Invalid format for extra data.");
			}
			int offset = 0;
			while (true)
			{
				if (offset == data.Length)
				{
					return new byte[0];
				}
				if (data.Length < offset + 4)
				{
					throw new CodecException(101, "Invalid format for extra data.");
				}
				int id = ZipArchive2.ReadUInt16(data, offset);
				int size = ZipArchive2.ReadUInt16(data, offset + 2);
				if (id != headerId)
				{
					// Skips a non-matching record. An overrun size makes offset pass the end, and
					// the length check then throws.
					offset += 4 + size;
					continue;
				}
				byte[] field = new byte[size];
				if (offset + 4 + size > data.Length)
				{
					throw new CodecException(101, "Unexpected end to extra data.");
				}
				ArrayUtil.m(data, offset + 4, field, 0, field.Length);
				if (!remove)
				{
					return field;
				}
				// Rebuilds the block without the match. For example, records of 20 and 36 bytes,
				// with the first removed, leave a 36-byte extraData that is the second record
				// alone.
				this.extraData = new byte[data.Length - (field.Length + 4)];
				ArrayUtil.m(data, 0, this.extraData, 0, offset);
				ArrayUtil.m(data, offset + 4 + field.Length, this.extraData, offset, this.extraData.Length - offset);
				return field;
			}
		}

		/// <summary>
		/// Swaps each 0xFFFFFFFF placeholder for the next 8-byte value of the Zip64 field. The
		/// values are used in the field's order: uncompressed size, compressed size, local header
		/// offset. The entry keeps its extra data without the Zip64 record, and is marked changed
		/// when one was found.
		/// </summary>
		private void ApplyZip64Extra(ZipEntryMetadata entry)
		{
			this.extraData = entry.GetExtraData();
			byte[] field = this.TakeZip64ExtraField();
			entry.SetExtraData(this.extraData);
			if (field.Length > 0)
			{
				entry.SetChanged(true);
			}
			int offset = 0;
			// The reader keeps the uncompressed size under CompressedSize, the compressed size
			// under Crc32 and the header offset under FileLength, so these checks follow the field
			// order.
			if (entry.GetCompressedSize() == 4294967295L)
			{
				entry.SetCompressedSize(ZipArchive2.ReadInt64(field, offset));
				offset += 8;
			}
			if (entry.GetCrc32() == 4294967295L)
			{
				entry.SetCrc32(ZipArchive2.ReadInt64(field, offset));
				offset += 8;
			}
			if (entry.GetFileLength() == 4294967295L)
			{
				entry.SetFileLength(ZipArchive2.ReadInt64(field, offset));
				offset += 8;
			}
		}

		/// <summary>
		/// Reads the Zip64 field of a local header into a temporary entry: the uncompressed size
		/// under CompressedSize, then the compressed size under Crc32.
		/// </summary>
		private ZipEntryMetadata ParseZip64LocalExtra(byte[] data)
		{
			ZipEntryMetadata entry = new ZipEntryMetadata("dummy");
			this.extraData = data;
			byte[] field = this.TakeZip64ExtraField();
			int offset = 0;
			entry.SetCompressedSize(ZipArchive2.ReadInt64(field, offset));
			offset += 8;
			entry.SetCrc32(ZipArchive2.ReadInt64(field, offset));
			offset += 8;
			// The field must be exactly 16 bytes, the two sizes and nothing more. Anything else
			// throws.
			if (offset != field.Length)
			{
				throw new CodecException(101, string.Concat(new object[]
				{
					"Invalid Zip64 Local Extra Data Header. [",
					offset,
					"]"
				}));
			}
			return entry;
		}

		/// <summary>
		/// Scans from position toward the file start for the central header signature. Returns -1
		/// if none is found before offset 0.
		/// </summary>
		internal long FindCentralHeaderBackward(long position)
		{
			while (position >= 0L)
			{
				this.stream.Seek(position);
				if (this.ReadUInt32() == 33639248)
				{
					return position;
				}
				position -= 1L;
			}
			return -1L;
		}

		/// <summary>
		/// Counts local header signatures from offset 0 up to the current stream position, and
		/// returns the offset of the index-th one, counting from zero. For example, index 2 returns
		/// the third header found. The current position is only the scan limit, so the caller has
		/// to restore it.
		/// </summary>
		internal long FindLocalHeaderOffset(int index)
		{
			long end = this.stream.GetPosition();
			int found = -1;
			for (long position = 0L; position < end - 4L; position += 1L)
			{
				this.stream.Seek(position);
				if (this.ReadUInt32() == 67324752)
				{
					found++;
					if (found == index)
					{
						return position;
					}
					// Together with the loop's own step, this moves 5 bytes past a match, so the
					// scan does not restart inside the signature it just counted.
					position += 4L;
				}
			}
			return -1L;
		}

		/// <summary>
		/// Locates the end record, switches to Zip64 if needed, reads the archive comment, then
		/// parses one central header per entry. Each header sets the entry's sizes, CRC, flags,
		/// attributes, local header offset, name, extra data and comment. The stream is left just
		/// after the last header.
		/// </summary>
		internal void ReadCentralDirectory()
		{
			// 22 is the size of an end record with no comment, so the backward scan starts at the
			// latest place one can begin.
			long position = this.stream.Length - 22L;
			do
			{
				if (position < 0L || this.stream.Length - position > 65557L)
				{
					throw new CodecException(101, "The central directory was not found.");
				}
				// Post-decrement, so after the loop position is one byte before the record's
				// start. The recovery scan below starts from there.
				this.stream.Seek(position--);
			}
			while (this.ReadUInt32() != 101010256);
			// endRecord is the record's start, and the fields below are read at fixed offsets from
			// it.
			long endRecord = this.stream.GetPosition() - 4L;
			if (this.ReadUShort() != 0)
			{
				throw new CodecException(101, "Archives spanning multiple disks are not supported.");
			}
			// Offset 10 is the total entry count and offset 16 the directory offset, both read
			// past the disk fields.
			this.stream.Seek(endRecord + 10L);
			this.entryCount = this.ReadUShort();
			this.stream.Seek(endRecord + 16L);
			this.centralDirOffset = (long)this.ReadUInt32() & 4294967295L;
			// Either 0xFFFFFFFF or 65535 means the true value lives in the Zip64 end record, which
			// then overwrites both fields.
			if (this.centralDirOffset == 4294967295L || this.entryCount == 65535)
			{
				this.isZip64 = true;
				this.SeekEndOfCentralDirectory(endRecord);
			}
			// The comment length sits at offset 20, and the comment follows it.
			this.stream.Seek(endRecord + 20L);
			int commentLength = this.ReadUShort();
			if (commentLength > 0)
			{
				this.comment = this.ReadString(commentLength);
			}
			this.stream.Seek(this.centralDirOffset);
			this.entries = new ZipEntryMetadata[this.entryCount];
			bool retried = false;
			for (int index = 0; index < this.entryCount; index++)
			{
				long headerPosition = this.stream.GetPosition();
				if (this.ReadUInt32() != 33639248)
				{
					// On the first bad signature, searches back from the end record for any
					// central header signature. The directory restarts there and the same index is
					// parsed again. A second failure throws.
					if (!retried)
					{
						retried = true;
						long found = this.FindCentralHeaderBackward(position);
						if (found >= 0L)
						{
							this.centralDirOffset = found;
							this.stream.Seek(this.centralDirOffset);
							index--;
							continue;
						}
					}
					throw new CodecException(101, "Wrong central directory signature.");
				}
				// Offset 6 is the version needed, and offset 8 begins the flags, method, time,
				// CRC, sizes and the three length fields read in sequence.
				this.stream.Seek(headerPosition + 6L);
				int versionNeeded = this.ReadUShort();
				this.stream.Seek(headerPosition + 8L);
				int flags = this.ReadUShort();
				// Bit 0 of the general-purpose flags marks an encrypted entry.
				bool encrypted = (flags & 1) == 1;
				int method = this.ReadUShort();
				int dosTime = this.ReadUInt32();
				int crc = this.ReadUInt32();
				// Masked to keep sizes from 2^31 to 2^32 - 1 positive, so the 0xFFFFFFFF marker
				// compares as 4294967295L.
				long compressedSize = (long)this.ReadUInt32() & 4294967295L;
				long uncompressedSize = (long)this.ReadUInt32() & 4294967295L;
				int nameLength = this.ReadUShort();
				int extraLength = this.ReadUShort();
				int entryCommentLength = this.ReadUShort();
				this.ReadUShort();
				this.ReadUShort();
				int externalAttributes = this.ReadUInt32();
				this.stream.Seek(headerPosition + 42L);
				long localHeaderOffset = (long)this.ReadUInt32() & 4294967295L;
				// Any one marker switches the whole archive to Zip64 parsing of extra data.
				if (localHeaderOffset == 4294967295L || compressedSize == 4294967295L || uncompressedSize == 4294967295L)
				{
					this.isZip64 = true;
				}
				// A zero offset is trusted only for the first entry of a directory found at its
				// stated place. Otherwise the local header is looked up by counting signatures,
				// and the stream is restored so the name read follows.
				if (localHeaderOffset == 0L && (retried || index > 0))
				{
					long current = this.stream.GetPosition();
					long found = this.FindLocalHeaderOffset(index);
					if (found >= 0L)
					{
						localHeaderOffset = found;
					}
					this.stream.Seek(current);
				}
				string name = this.ReadString(nameLength);
				ZipEntryMetadata entry = new ZipEntryMetadata(name);
				// Method 99 is not stored as the method. It only marks the entry as AES.
				if (method != 99)
				{
					entry.SetCompressionMethod(method);
				}
				else
				{
					entry.SetAesFlag(true);
				}
				// Storage mapping that every other method in this class relies on: CRC in
				// StreamOffset, uncompressed size in CompressedSize, compressed size in Crc32,
				// external attributes in InternalFlags, the directory index in ExternalAttributes,
				// the local header offset in FileLength, and the encryption bit in Stored.
				entry.SetStreamOffset(crc & 4294967295L);
				entry.SetCompressedSize(uncompressedSize);
				entry.SetCrc32(compressedSize);
				entry.SetDosTimestamp(dosTime);
				entry.SetStored(encrypted);
				entry.SetRawFlags(flags);
				entry.SetVersionNeeded(versionNeeded);
				entry.SetInternalFlags(externalAttributes);
				entry.SetExternalAttributes(index);
				entry.SetFileLength(localHeaderOffset);
				if (extraLength > 0)
				{
					byte[] extra = new byte[extraLength];
					this.stream.Read(extra, 0, extraLength);
					entry.SetExtraData(extra);
					// Must run before the AES check below, since it overwrites extraData and the
					// sizes, and can mark the entry changed.
					if (this.isZip64)
					{
						this.ApplyZip64Extra(entry);
					}
					// Flag bit 6 is set. Header id 23 is then looked up without removing it, and
					// parsed when present.
					if ((flags & 64) != 0)
					{
						byte[] strongEncryption = this.FindExtraField(extra, 23, false);
						if (strongEncryption != null && strongEncryption.Length > 0)
						{
							entry.ParseEncryptionFlags(strongEncryption);
						}
					}
					// AES parameters come from extra record 39169. The key deriver is shared by
					// all AES entries and created once.
					if (entry.IsAesEncrypted())
					{
						byte[] aesExtra = this.FindExtraField(extra, 39169, false);
						entry.ParseAesExtra(aesExtra);
						if (this.encryptionKeys == null)
						{
							this.encryptionKeys = new AesKeyDeriver();
						}
					}
				}
				if (entryCommentLength > 0)
				{
					entry.SetComment(this.ReadString(entryCommentLength));
				}
				this.entries[index] = entry;
			}
		}

		/// <summary>
		/// Relies on ReadCentralDirectory having filled entries. An index outside the array throws.
		/// </summary>
		public ZipEntryMetadata GetEntry(int index)
		{
			return this.entries[index];
		}

		/// <summary>
		/// Reports error to the handler with a one-element flag preset to recoverable. The handler
		/// may flip it, and the error is thrown only if the flag is false afterwards. A handler can
		/// therefore suppress even errors passed in as not recoverable.
		/// </summary>
		protected internal void HandleError(bool recoverable, CodecException error, int index)
		{
			bool[] handled = new bool[1];
			handled[0] = recoverable;
			this.options.f.SendCommand(error.GetDescription(), 0, index, this.filePath, handled);
			if (!handled[0])
			{
				throw error;
			}
		}

		/// <summary>
		/// Checks the local header against the central entry and returns where the entry's data
		/// begins. Mismatches go through HandleError, so a handler can let them pass.
		/// </summary>
		private long GetEntryDataOffset(ZipEntryMetadata entry, int index)
		{
			long headerOffset = entry.GetFileLength();
			this.stream.Seek(headerOffset);
			if (this.ReadUInt32() != 67324752)
			{
				this.HandleError(false, new CodecException(101, "Wrong local header signature"), index);
			}
			// The flags are read at offset 6, then the method at 8 and the DOS time at 10 in
			// sequence.
			this.stream.Seek(headerOffset + 6L);
			int flags = this.ReadUShort();
			if (entry.IsStored() != ((flags & 1) == 1))
			{
				this.HandleError(false, new CodecException(101, "Encryption bit mismatch"), index);
			}
			if (entry.GetEffectiveCompressionMethod() != this.ReadUShort())
			{
				this.HandleError(false, new CodecException(101, "Compression method mismatch"), index);
			}
			long dosTime = this.ReadUInt32();
			// A zero local time is accepted, and any mismatch is reported as recoverable.
			if (!(dosTime == 0L || entry.GetDosTimestamp() == dosTime))
			{
				this.HandleError(true, new CodecException(101, "Dos time mismatch"), index);
			}
			this.stream.Seek(headerOffset + 26L);
			int nameLength = this.ReadUShort();
			int extraLength = this.ReadUShort();
			// Data starts after the 30-byte fixed header, the name and the extra field. For
			// example, a header at 1000 with a 10-byte name and 20-byte extra gives 1060.
			long dataOffset = headerOffset + 30L + (long)nameLength + (long)extraLength;
			long uncompressedSize = 0L;
			long compressedSize = 0L;
			// Flag bit 3 means the CRC and sizes come after the data, so the local header carries
			// nothing to compare.
			if ((flags & 8) == 8)
			{
				return dataOffset;
			}
			this.stream.Seek(headerOffset + 14L);
			if (entry.GetStreamOffset() != ((long)this.ReadUInt32() & 4294967295L))
			{
				this.HandleError(false, new CodecException(101, "CRC mismatch"), index);
			}
			long localCompressed = (long)this.ReadUInt32() & 4294967295L;
			long localUncompressed = (long)this.ReadUInt32() & 4294967295L;
			if (localCompressed != 4294967295L)
			{
				compressedSize = localCompressed;
			}
			if (localUncompressed != 4294967295L)
			{
				uncompressedSize = localUncompressed;
			}
			// Either 0xFFFFFFFF marker means both sizes are taken from the local Zip64 field,
			// which must hold exactly two values.
			if (localCompressed == 4294967295L || localUncompressed == 4294967295L)
			{
				this.stream.Seek(headerOffset + 30L + (long)nameLength);
				byte[] extra = new byte[extraLength];
				for (int position = 0; position < extraLength; position++)
				{
					extra[position] = this.stream.ReadUnsignedByte();
				}
				ZipEntryMetadata localEntry = this.ParseZip64LocalExtra(extra);
				// The values come back out of the temporary entry in the same swapped slots
				// ParseZip64LocalExtra used.
				compressedSize = localEntry.GetCrc32();
				uncompressedSize = localEntry.GetCompressedSize();
			}
			if (uncompressedSize != entry.GetCompressedSize())
			{
				this.HandleError(false, new CodecException(101, "Decompressed size mismatch in local header"), index);
			}
			if (compressedSize != entry.GetCrc32())
			{
				this.HandleError(false, new CodecException(101, "Ccompressed size mismatch in local header"), index);
			}
			return dataOffset;
		}

		/// <summary>
		/// Writes the low length bytes of value, least significant first. -1 therefore writes all
		/// 0xFF bytes, the Zip64 marker.
		/// </summary>
		private void WriteBytes(FileStreamWrapper output, long value, int length)
		{
			for (int index = 0; index < length; index++)
			{
				output.Write((int)(byte)(value >> 8 * index));
			}
		}

		/// <summary>
		/// Copies length bytes in chunks of at most 2000. A negative length copies until a read
		/// returns fewer bytes than asked for, that is, to the end. When progress reports true from
		/// CloseEntries, the copy stops early and the caller must check the same flag.
		/// </summary>
		private void CopyBytes(ByteStream source, FileStreamWrapper output, long length, ZipArchive progress)
		{
			if (this.copyBuffer == null)
			{
				this.copyBuffer = new byte[2000];
			}
			long remaining = length;
			while (remaining != 0L)
			{
				if (progress != null)
				{
					if (progress.CloseEntries())
					{
						return;
					}
					progress.d(0);
				}
				// The copy also ends after any short read, because remaining is then set to 0.
				int chunk = (remaining > 2000L || remaining <= -1L) ? 2000 : ((int)remaining);
				int read = source.Read(this.copyBuffer, 0, chunk);
				output.WriteRange(this.copyBuffer, 0, read);
				remaining = ((read == chunk) ? (remaining - (long)chunk) : 0L);
			}
		}

		/// <summary>
		/// Writes a copy of the archive without the entries flagged in removed, which must have one
		/// slot per entry. It then replaces the original file and rereads its directory. Entry
		/// lengths are taken as the distance between consecutive local header offsets, so local
		/// data must be stored in directory order from offset 0 without gaps.
		/// </summary>
		public void RemoveEntries(bool[] removed, ZipArchive progress)
		{
			if (!this.stream.HasFile())
			{
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			// The new archive is built in a temporary file, so the original stays intact until the
			// final replace.
			Asn1Codec.FileItem tempFile = Asn1Codec.FileItem.CreateDefault("ipwz", "tmp");
			FileStreamWrapper output = new FileStreamWrapper(tempFile);
			this.stream.Seek(0L);
			long[] newOffsets = new long[this.entries.Length];
			long dataSize = 0L;
			int keptCount = 0;
			for (int index = 0; index < this.entries.Length; index++)
			{
				// The last entry's data ends where the central directory starts.
				long entryLength;
				if (index == this.entries.Length - 1)
				{
					entryLength = this.centralDirOffset - this.entries[index].GetFileLength();
				}
				else
				{
					entryLength = this.entries[index + 1].GetFileLength() - this.entries[index].GetFileLength();
				}
				if (!removed[index])
				{
					keptCount++;
					this.CopyBytes(this.stream, output, entryLength, progress);
					if (progress.CloseEntries())
					{
						output.Flush();
						tempFile.TryRemove();
						return;
					}
					newOffsets[index] = dataSize;
					dataSize += entryLength;
				}
				else
				{
					// Skip takes an int, so removed ranges are skipped in steps of at most 10^9
					// bytes.
					long remaining = entryLength;
					int step = 1000000000;
					while (remaining > (long)step)
					{
						this.stream.Skip(step);
						remaining -= (long)step;
					}
					this.stream.Skip((int)remaining);
				}
			}
			// After the first loop the stream sits at the old central directory, and each old
			// header is now either skipped or rewritten.
			int directorySize = 0;
			for (int index = 0; index < this.entries.Length; index++)
			{
				// Reads the old header's three lengths at offsets 28, 30 and 32 first, then
				// returns to its start for the copy.
				long headerPosition = this.stream.GetPosition();
				this.stream.Seek(headerPosition + 28L);
				int nameLength = this.ReadUShort();
				this.stream.Seek(headerPosition + 32L);
				int commentLength = this.ReadUShort();
				this.stream.Seek(headerPosition + 30L);
				int extraLength = this.ReadUShort();
				this.stream.Seek(headerPosition);
				if (removed[index])
				{
					this.stream.Skip(46);
					this.stream.Skip(nameLength + commentLength + extraLength);
				}
				else
				{
					// The Zip64 field is 4 header bytes plus 8 per value that does not fit in 32
					// bits. For example, a 5 GB compressed size alone gives 12.
					int zip64Length = 0;
					if (this.entries[index].GetCrc32() > ZipConstants.Max32BitValue)
					{
						zip64Length += 8;
					}
					if (this.entries[index].GetCompressedSize() > ZipConstants.Max32BitValue)
					{
						zip64Length += 8;
					}
					if (newOffsets[index] > ZipConstants.Max32BitValue)
					{
						zip64Length += 8;
					}
					if (zip64Length > 0)
					{
						zip64Length += 4;
					}
					// Copies the signature through the CRC, then writes the two sizes again, with
					// 0xFFFFFFFF when a size is in the Zip64 field.
					this.CopyBytes(this.stream, output, 20L, null);
					this.WriteBytes(output, this.entries[index].GetCrc32() > ZipConstants.Max32BitValue ? -1L : this.entries[index].GetCrc32(), 4);
					this.WriteBytes(output, this.entries[index].GetCompressedSize() > ZipConstants.Max32BitValue ? -1L : this.entries[index].GetCompressedSize(), 4);
					this.stream.Skip(8);
					this.CopyBytes(this.stream, output, 2L, null);
					// The new extra length counts the Zip64 field plus the entry's remaining extra
					// data, which had any old Zip64 record stripped while reading.
					this.WriteBytes(output, (long)(zip64Length + this.entries[index].GetExtraData().Length), 2);
					this.stream.Skip(2);
					this.CopyBytes(this.stream, output, 10L, null);
					// The 10 bytes just copied cover the comment length, the disk number and both
					// attribute fields. The relocated local header offset follows.
					if (newOffsets[index] > ZipConstants.Max32BitValue)
					{
						this.WriteBytes(output, -1L, 4);
					}
					else
					{
						this.WriteBytes(output, newOffsets[index], 4);
					}
					this.stream.Skip(4);
					this.CopyBytes(this.stream, output, (long)nameLength, null);
					// The Zip64 field is written with id 1 and its values in format order:
					// uncompressed size, compressed size, offset.
					if (zip64Length > 0)
					{
						this.WriteBytes(output, 1L, 2);
						this.WriteBytes(output, (long)(zip64Length - 4), 2);
						if (this.entries[index].GetCompressedSize() > ZipConstants.Max32BitValue)
						{
							this.WriteBytes(output, this.entries[index].GetCompressedSize(), 8);
						}
						if (this.entries[index].GetCrc32() > ZipConstants.Max32BitValue)
						{
							this.WriteBytes(output, this.entries[index].GetCrc32(), 8);
						}
						if (newOffsets[index] > ZipConstants.Max32BitValue)
						{
							this.WriteBytes(output, newOffsets[index], 8);
						}
					}
					output.Write(this.entries[index].GetExtraData());
					this.stream.Skip(extraLength);
					this.CopyBytes(this.stream, output, (long)commentLength, null);
					directorySize += 46 + nameLength + commentLength + this.entries[index].GetExtraData().Length + zip64Length;
				}
			}
			// Zip64 end record: copies 24 bytes from the signature through the disk numbers,
			// writes new counts, the new size and offset, then updates the locator's pointer to
			// the new Zip64 end record.
			if (this.isZip64)
			{
				this.CopyBytes(this.stream, output, 24L, null);
				this.WriteBytes(output, (long)keptCount, 8);
				this.WriteBytes(output, (long)keptCount, 8);
				this.WriteBytes(output, (long)directorySize, 8);
				this.WriteBytes(output, dataSize, 8);
				this.stream.Skip(32);
				this.CopyBytes(this.stream, output, 8L, null);
				this.WriteBytes(output, dataSize + (long)directorySize, 8);
				this.stream.Skip(8);
				this.CopyBytes(this.stream, output, 4L, null);
			}
			// Copies the end record's signature and disk fields. The counts follow, written twice
			// for this-disk and total.
			this.CopyBytes(this.stream, output, 8L, null);
			int recordCount = keptCount;
			// Counts above 65534 are written as the 65535 marker. For example, 70000 kept entries
			// are stored as 65535, and readers take the real count from the Zip64 end record.
			if (recordCount > 65534)
			{
				recordCount = 65535;
			}
			for (int index = 0; index < 2; index++)
			{
				this.WriteBytes(output, (long)recordCount, 2);
			}
			this.WriteBytes(output, (long)directorySize, 4);
			if (this.isZip64)
			{
				this.WriteBytes(output, -1L, 4);
			}
			else
			{
				this.WriteBytes(output, dataSize, 4);
			}
			// Skips the old counts, size and offset, 12 bytes in all, and then copies the comment
			// length and comment to the end of the stream.
			this.stream.Skip(12);
			this.CopyBytes(this.stream, output, -1L, null);
			output.Flush();
			this.stream.Flush();
			// Without inheritPermissions, the original is removed before the copy. With it,
			// ReplaceFile writes over the target.
			bool inheritPermissions = progress.GetInheritPermissions();
			Asn1Codec.FileItem target = new Asn1Codec.FileItem(this.filePath);
			if (inheritPermissions || target.TryRemove())
			{
				this.ReplaceFile(tempFile, target, inheritPermissions);
				this.stream = new ByteStream(target, "r");
				this.ReadCentralDirectory();
			}
			else
			{
				throw new System.IO.IOException("Unable to overwrite file " + this.filePath + ".");
			}
		}

		/// <summary>
		/// Rebuilds the file with entries flagged in updated replaced from the matching items. Each
		/// updated entry is either copied with new metadata, when the name is unchanged, or written
		/// afresh by archive.t. The central directory is then generated from the metadata instead
		/// of copied, and the end records follow the same scheme as RemoveEntries.
		/// </summary>
		public void UpdateEntries(bool[] updated, ObjectList items, ZipArchive archive)
		{
			if (!this.stream.HasFile())
			{
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			Asn1Codec.FileItem tempFile = Asn1Codec.FileItem.CreateDefault("ipwz", "tmp");
			FileStreamWrapper output = new FileStreamWrapper(tempFile);
			this.stream.Seek(0L);
			long[] newOffsets = new long[this.entries.Length];
			long dataSize = 0L;
			int entryTotal = 0;
			for (int index = 0; index < this.entries.Length; index++)
			{
				long entryLength;
				if (index == this.entries.Length - 1)
				{
					entryLength = this.centralDirOffset - this.entries[index].GetFileLength();
				}
				else
				{
					entryLength = this.entries[index + 1].GetFileLength() - this.entries[index].GetFileLength();
				}
				if (!updated[index])
				{
					entryTotal++;
					this.CopyBytes(this.stream, output, entryLength, archive);
					if (archive.CloseEntries())
					{
						output.Flush();
						tempFile.TryRemove();
						return;
					}
					newOffsets[index] = dataSize;
					dataSize += entryLength;
					continue;
				}
				// The old local data of an updated entry is skipped in steps of at most 10^9
				// bytes, then new data is written in its place.
				entryTotal++;
				long remaining = entryLength;
				int step = 1000000000;
				while (remaining > (long)step)
				{
					this.stream.Skip(step);
					remaining -= (long)step;
				}
				this.stream.Skip((int)remaining);
				ZipStreamAdapter session = new ZipStreamAdapter(output, archive.CreateCompressionStrategy(), this.encodingName);
				session.SetActive(false);
				// Both size and entry-count thresholds call SetEnabled(true) on the session before
				// anything is written.
				if (((ComponentBase2)archive).c > ZipConstants.LargeSizeThreshold)
				{
					session.SetEnabled(true);
				}
				if (archive.Entries.GetCount() >= 65534)
				{
					session.SetEnabled(true);
				}
				TarEntry item = (TarEntry)items.Get(index);
				bool renamed = false;
				// The item's GetLinkTarget value is compared with the stored name, and any
				// difference counts as a rename.
				if (!ObjectStack.AreStringsEqual<string, string>(item.GetLinkTarget(), this.entries[index].GetFileName(), 662, 744))
				{
					renamed = true;
				}
				ZipEntryMetadata replacement = null;
				if (!renamed)
				{
					EntrySource source = (EntrySource)items.Get(index);
					replacement = this.entries[index].CloneEntry();
					this.CopyEntryInfo(source, replacement);
					long headerOffset = this.entries[index].GetFileLength();
					long dataLength = this.entries[index].GetCrc32();
					// Data is taken as the tail of the entry's range. For example, header 1000,
					// range 500 and compressed size 400 give data starting at 1100.
					long dataStart = headerOffset + entryLength - dataLength;
					session.SetHandler(replacement);
					this.stream.Seek(dataStart);
					this.CopyBytes(this.stream, output, dataLength, archive);
					session.WriteDescriptor();
				}
				else
				{
					replacement = archive.t(item.GetGroupName(), item.GetLinkTarget(), item.GetMode(), item.GetUserName(), item.GetOrCreateStream(), EpochMilliseconds.E(item.GetGroupLength()), session, item.GetFlags(), item.GetNote(), item.IsBusy(), item.GetExitCode(), item.GetLocalName(), item.GetExtraData());
					((TarEntry)archive.Entries.Get(index)).SetModifiedTime(replacement.GetStreamOffset());
				}
				// When archive.bht is set, the slot keeps its old metadata, and neither newOffsets
				// nor dataSize advance for it.
				if (!archive.bht)
				{
					this.entries[index] = replacement;
					newOffsets[index] = dataSize;
					dataSize += replacement.GetCrc32();
					// The local header is counted as 30 bytes plus the encoded name and extra
					// data. Changed entries add 20, a 4-byte header and two 8-byte sizes of a
					// local Zip64 field.
					dataSize += (long)(30 + this.EncodeString(this.entries[index].GetFileName()).Length + this.entries[index].GetExtraData().Length + (this.entries[index].IsChanged() ? 20 : 0));
					dataSize += replacement.GetFileLength();
					dataSize += (long)replacement.GetWritePhase();
				}
			}
			int directorySize = 0;
			// Each central header is built from the entry metadata. The old header is read only
			// for its lengths, so the stream can be moved past it.
			for (int index = 0; index < this.entries.Length; index++)
			{
				ZipEntryMetadata entry = this.entries[index];
				int zip64Length = 0;
				int method = entry.GetEffectiveCompressionMethod();
				// The version field is written twice, for version made by and version needed.
				this.WriteUInt32(33639248, output);
				this.WriteUInt16(entry.GetVersionNeeded(), output);
				this.WriteUInt16(entry.GetVersionNeeded(), output);
				this.WriteUInt16(this.GetFlags(entry), output);
				this.WriteUInt16(method, output);
				this.WriteUInt32(entry.GetDosTimestamp(), output);
				this.WriteUInt32((int)entry.GetStreamOffset(), output);
				long compressedSize = entry.GetCrc32();
				if (compressedSize > ZipConstants.Max32BitValue)
				{
					this.WriteUInt32(-1, output);
					zip64Length += 8;
				}
				else
				{
					this.WriteUInt32((int)compressedSize, output);
				}
				long uncompressedSize = entry.GetCompressedSize();
				if (uncompressedSize > ZipConstants.Max32BitValue)
				{
					this.WriteUInt32(-1, output);
					zip64Length += 8;
				}
				else
				{
					this.WriteUInt32((int)uncompressedSize, output);
				}
				if (newOffsets[index] > ZipConstants.Max32BitValue)
				{
					zip64Length += 8;
				}
				if (zip64Length > 0)
				{
					zip64Length += 4;
				}
				byte[] nameBytes = this.EncodeString(entry.GetFileName());
				this.WriteUInt16(nameBytes.Length, output);
				byte[] extra = entry.GetExtraData();
				this.WriteUInt16(extra.Length + zip64Length, output);
				byte[] commentBytes = this.EncodeString(entry.GetComment());
				this.WriteUInt16(commentBytes.Length, output);
				this.WriteUInt16(0, output);
				this.WriteUInt16(entry.IsFolderFlagSet() ? 1 : 0, output);
				// A name ending in "/" must carry bit 16 in the attributes written below,
				// otherwise the rewrite aborts.
				if (entry.GetFileName().EndsWith("/") && (entry.GetInternalFlags() & 16) == 0)
				{
					throw new System.IO.IOException("Mismatch in directory attribute.");
				}
				this.WriteUInt32(entry.GetInternalFlags(), output);
				if (newOffsets[index] > ZipConstants.Max32BitValue)
				{
					this.WriteUInt32(-1, output);
				}
				else
				{
					this.WriteUInt32((int)newOffsets[index], output);
				}
				output.WriteRange(nameBytes, 0, nameBytes.Length);
				// The stream is still at this entry's old header. Skipping its 46-byte fixed part,
				// name, extra and comment keeps it in step for the end records copied later.
				long headerPosition = this.stream.GetPosition();
				this.stream.Seek(headerPosition + 28L);
				int nameLength = this.ReadUShort();
				this.stream.Seek(headerPosition + 32L);
				int commentLength = this.ReadUShort();
				this.stream.Seek(headerPosition + 30L);
				int extraLength = this.ReadUShort();
				this.stream.Seek(headerPosition + 42L);
				this.stream.Skip(4);
				this.stream.Skip(nameLength);
				if (zip64Length > 0)
				{
					this.WriteBytes(output, 1L, 2);
					this.WriteBytes(output, (long)(zip64Length - 4), 2);
					if (this.entries[index].GetCompressedSize() > ZipConstants.Max32BitValue)
					{
						this.WriteBytes(output, this.entries[index].GetCompressedSize(), 8);
					}
					if (this.entries[index].GetCrc32() > ZipConstants.Max32BitValue)
					{
						this.WriteBytes(output, this.entries[index].GetCrc32(), 8);
					}
					if (newOffsets[index] > ZipConstants.Max32BitValue)
					{
						this.WriteBytes(output, newOffsets[index], 8);
					}
				}
				output.Write(this.entries[index].GetExtraData());
				this.stream.Skip(extraLength);
				this.stream.Skip(commentLength);
				output.Write(commentBytes);
				directorySize += 46 + nameBytes.Length + commentBytes.Length + this.entries[index].GetExtraData().Length + zip64Length;
			}
			// From here on the end records are copied and patched exactly as in RemoveEntries,
			// using entryTotal, which counts every entry.
			if (this.isZip64)
			{
				this.CopyBytes(this.stream, output, 24L, null);
				this.WriteBytes(output, (long)entryTotal, 8);
				this.WriteBytes(output, (long)entryTotal, 8);
				this.WriteBytes(output, (long)directorySize, 8);
				this.WriteBytes(output, dataSize, 8);
				this.stream.Skip(32);
				this.CopyBytes(this.stream, output, 8L, null);
				this.WriteBytes(output, dataSize + (long)directorySize, 8);
				this.stream.Skip(8);
				this.CopyBytes(this.stream, output, 4L, null);
			}
			this.CopyBytes(this.stream, output, 8L, null);
			int recordCount = entryTotal;
			if (recordCount > 65534)
			{
				recordCount = 65535;
			}
			for (int index = 0; index < 2; index++)
			{
				this.WriteBytes(output, (long)recordCount, 2);
			}
			this.WriteBytes(output, (long)directorySize, 4);
			if (this.isZip64)
			{
				this.WriteBytes(output, -1L, 4);
			}
			else
			{
				this.WriteBytes(output, dataSize, 4);
			}
			this.stream.Skip(12);
			this.CopyBytes(this.stream, output, -1L, null);
			output.Flush();
			this.stream.Flush();
			Asn1Codec.FileItem target = new Asn1Codec.FileItem(this.filePath);
			bool inheritPermissions = archive.GetInheritPermissions();
			if (inheritPermissions || target.TryRemove())
			{
				this.ReplaceFile(tempFile, target, inheritPermissions);
				this.stream = new ByteStream(target, "r");
				this.ReadCentralDirectory();
			}
			else
			{
				throw new System.IO.IOException("Unable to overwrite file " + this.filePath + ".");
			}
		}

		/// <summary>
		/// Copies metadata from source into entry, using the same slots as the reader: CRC,
		/// uncompressed size, compressed size, time, name, attributes, comment and the two AES
		/// parameters.
		/// </summary>
		private void CopyEntryInfo(EntrySource source, ZipEntryMetadata entry)
		{
			entry.SetStreamOffset(source.U());
			entry.SetCompressedSize(source.sM());
			entry.SetCrc32(source.w());
			entry.SetLastModifiedTicks(EpochMilliseconds.E(source.H()));
			entry.SetFileName(source.Y());
			entry.SetInternalFlags(source.R());
			entry.SetComment(source.F());
			entry.SetHashSize(source.x());
			entry.SetKeyStrength(source.ss());
		}

		/// <summary>
		/// With inheritPermissions, both paths go to ByteArrayReadStream.W and the temporary path
		/// is then deleted. Otherwise the temporary file is copied onto the target, which the
		/// caller has already removed.
		/// </summary>
		private void ReplaceFile(Asn1Codec.FileItem source, Asn1Codec.FileItem target, bool inheritPermissions)
		{
			if (inheritPermissions)
			{
				ByteArrayReadStream.W<string, string>(source.GetPathOrDefault(), target.GetPathOrDefault(), true, 'Ξ', 897);
				EncryptedContentCodec.DeleteFile<string>(source.GetPathOrDefault(), 172, 175);
			}
			else
			{
				source.TryCopyTo(target);
			}
		}

		/// <summary>
		/// Keeps the flags read from the directory. A value of -1 means none were stored, and then
		/// only bit 0 is set, for an encrypted entry.
		/// </summary>
		private int GetFlags(ZipEntryMetadata entry)
		{
			if (entry.GetRawFlags() != -1)
			{
				return entry.GetRawFlags();
			}
			int flags = 0;
			if (entry.IsStored())
			{
				flags |= 1;
			}
			return flags;
		}

		/// <summary>
		/// Little-endian writers. WriteUInt32 and WriteUInt64 write the low half first, so
		/// 0x12345678 comes out as 78 56 34 12.
		/// </summary>
		protected internal void WriteUInt16(int value, FileStreamWrapper output)
		{
			output.Write((int)(byte)value);
			output.Write((int)(byte)(value >> 8));
		}

		protected internal void WriteUInt32(int value, FileStreamWrapper output)
		{
			this.WriteUInt16(value, output);
			this.WriteUInt16(value >> 16, output);
		}

		protected internal void WriteUInt64(long value, FileStreamWrapper output)
		{
			this.WriteUInt32((int)value, output);
			this.WriteUInt32((int)(value >> 32), output);
		}

		/// <summary>
		/// An empty encodingName selects UTF-8. A charset failure is reported as an IOException
		/// naming the encoding.
		/// </summary>
		private byte[] EncodeString(string value)
		{
			try
			{
				return ObjectStack.AreStringsEqual<string, string>(this.encodingName, "", 798, 864) ? EncodingUtilities.EncodeUtf8(value) : Asn1Codec.PemEncodingHelper.EncodeWithCharset(value, this.encodingName);
			}
			catch (CodecException)
			{
				throw new System.IO.IOException("Invalid encoding " + this.encodingName + ".");
			}
		}

		/// <summary>
		/// Validates the local header, limits reading to the compressed bytes, adds a decryption
		/// layer for encrypted entries, then picks a decompressor by method. All of them check the
		/// CRC.
		/// </summary>
		public StreamWrapper OpenEntryStream(int index)
		{
			if (this.entries == null)
			{
				throw new CodecException(199, "Zip file has closed");
			}
			ZipEntryMetadata entry = this.GetEntry(index);
			long dataOffset = this.GetEntryDataOffset(entry, index);
			int method = entry.GetCompressionMethod();
			// GetCrc32 holds the compressed size here, so the segment covers exactly the stored
			// data.
			StreamWrapper input = new SegmentStream(this.stream, dataOffset, entry.GetCrc32());
			// IsStored holds the encryption bit. AES is tried first, then strong encryption, then
			// the CRC- and time-based decryptor.
			if (entry.IsStored())
			{
				if (this.password.Length == 0)
				{
					throw new CodecException(105, "A password is required, but was not supplied.");
				}
				if (entry.IsAesEncrypted())
				{
					input = new AesDecryptStream(input, this.password, entry.GetKeyStrength(), entry.GetCrc32(), this.encryptionKeys);
				}
				else if (entry.IsStrongEncrypted())
				{
					input = new DecryptingStream(input, this.password, entry.GetCrc32());
				}
				else
				{
					input = new ZipCryptoReadStream(input, this.password, entry.GetStreamOffset(), entry.GetDosTimestamp());
				}
			}
			// CRC checking is off for entries that IsAesVersionTwo reports.
			bool verify = !entry.IsAesVersionTwo();
			int crc = (int)(entry.GetStreamOffset() & 4294967295L);
			// The method comes from GetCompressionMethod. Method 0 passes data through with only
			// the CRC check, and unknown methods throw.
			switch (method)
			{
			case 0:
				return new CrcVerifyStream(input, crc, verify);
			case 8:
				return new CompressionInputStream(input, new Inflater(), 4096, crc, verify);
			case 9:
				return new CompressionInputStream(input, new LargeWindowInflater(), 4096, crc, verify);
			case 12:
				return new AssemblyFileLoader(input, new FeedInflater(), 4096, crc, verify);
			case 98:
				// The PPMd decoder stops at the entry's size; the reader keeps it under SetCompressedSize.
				return new CompressionInputStream(input, new PpmdDecoder(entry.GetCompressedSize()), 4096, crc, verify);
			default:
				throw new CodecException(199, "Unsupported compression method");
			}
		}

		/// <summary>
		/// Closes the stream unless the archive is sealed. Either way it drops the entry array,
		/// after which OpenEntryStream throws.
		/// </summary>
		public virtual void Flush()
		{
			if (!this.isSealed)
			{
				this.stream.Flush();
			}
			this.entries = null;
		}

		/// <summary>
		/// Closes the stream but keeps the entries, and records the file's last-write ticks so
		/// Reopen and IsDirty can detect later changes.
		/// </summary>
		public void Seal()
		{
			this.stream.Flush();
			this.isSealed = true;
			if (this.stream.HasFile())
			{
				this.options.I = new Asn1Codec.FileItem(this.filePath).GetLastWriteTicks();
			}
		}

		/// <summary>
		/// Leaves the sealed state without reopening anything, and clears the recorded ticks so the
		/// next Reopen rereads the directory.
		/// </summary>
		public void Rewind()
		{
			if (this.isSealed)
			{
				this.isSealed = false;
			}
			else
			{
				this.stream.Flush();
			}
			this.options.I = 0L;
		}

		/// <summary>
		/// Only for file-backed archives. Always opens a new read stream, but reparses the
		/// directory only when the file's last-write ticks differ from those recorded by Seal.
		/// </summary>
		public void Reopen()
		{
			if (this.stream.HasFile())
			{
				this.isSealed = false;
				Asn1Codec.FileItem file = new Asn1Codec.FileItem(this.filePath);
				this.stream = new ByteStream(file, "r");
				// After Rewind or construction the recorded value is 0, so a file with any real
				// write time is read again.
				if (this.options.I != new Asn1Codec.FileItem(this.filePath).GetLastWriteTicks())
				{
					this.entries = null;
					try
					{
						this.ReadCentralDirectory();
					}
					catch (System.IO.IOException)
					{
						this.stream.Flush();
						throw;
					}
				}
			}
		}

		/// <summary>
		/// True when a file-backed archive's last-write ticks differ from the value Seal recorded,
		/// or from 0 if none was recorded. In-memory archives are never dirty.
		/// </summary>
		public bool IsDirty()
		{
			if (this.stream.HasFile())
			{
				return this.options.I != new Asn1Codec.FileItem(this.filePath).GetLastWriteTicks();
			}
			return false;
		}
	}
}
