/*
 * Loads a Zip archive from a file, a byte buffer or a stream, and opens its entries for reading
 * through layered decryption and decompression streams. It can also rewrite a file-backed archive
 * into a temporary file with entries removed or replaced, then swap that file into place. Every
 * constructor wraps its source in a DataSource and calls ReadCentralDirectory. That method finds
 * the end record, follows the Zip64 records when 32-bit fields are saturated, and fills Entries;
 * OpenEntry later checks each local header against its entry. ArchiveStream's position is shared
 * state: readers set it explicitly, and the Read* helpers advance it. BeginUpdate, EndUpdate,
 * Refresh and IsModified toggle providerState.IsReady and compare the file's last-write ticks to
 * detect outside changes.
 */
using System;
using System.IO;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>Reads from and modifies the contents of a standard Zip file.</summary>
	internal class ZipArchive3
	{
		/// <summary>
		/// <para>Whether or not the archive is a Zip64 archive.</para>
		/// </summary>
		protected internal bool ForceZip64 = false;

	    /// <summary>
	    /// When true, ReadCentralDirectory skips the Zip64 disk-count check and the version-needed
	    /// limit.
	    /// </summary>
	    private bool relaxedChecks = false;

	    /// <summary>
	    /// Created the first time an AES-flagged entry is parsed, then passed to every
	    /// AuthenticatedAesStream that OpenEntry builds.
	    /// </summary>
	    internal EncryptionKeys Decryptor;

	    internal DataSource ArchiveStream;

	    /// <summary>
	    /// Set to null by Close and by Refresh before a reread; OpenEntry throws while it is null.
	    /// </summary>
	    internal ZipEntry2[] Entries;

	    /// <summary>
	    /// Taken from the 32-bit end record or the Zip64 record, and may be moved by the one-time
	    /// rescan. The rewrite methods treat it as the end of the last entry's local data.
	    /// </summary>
	    internal long CentralDirectoryOffset;

	    /// <summary>
	    /// An empty value selects the default text encoding in ReadString and EncodeName.
	    /// </summary>
	    internal string EncodingName = "";

	    internal string Comment = "";

	    internal string FilePath = "";

	    private bool leaveOpen;

	    protected internal byte[] Password = new byte[0];

	    /// <summary>
	    /// Stays -1 until ReadCentralDirectory stores the count from the end record or the Zip64
	    /// record.
	    /// </summary>
	    public int EntryCount = -1;

	    /// <summary>
	    /// Scratch buffer: ApplyZip64Extra and ParseLocalZip64Extra load it, and FindExtraField
	    /// replaces it with a trimmed copy when removing a field.
	    /// </summary>
	    internal byte[] ExtraData;

	    /// <summary>
	    /// Allocated on first use by CopyBytes and reused for every chunk, so copies through one
	    /// instance must not overlap.
	    /// </summary>
	    private byte[] copyBuffer;

        /// <summary>
        /// Recorded by BeginUpdate and reset to zero by EndUpdate; Refresh and IsModified compare
        /// it with the file's current ticks.
        /// </summary>
        private long lastWriteTicks;

		/// <summary>
		/// IsReady is true between BeginUpdate and EndUpdate, and Close and EndUpdate skip flushing
		/// while it is set. Handle holds the options that HandleError reports to.
		/// </summary>
		private ODataEntitySetListWriter.ProviderState providerState = new ODataEntitySetListWriter.ProviderState();

		public virtual void SetPassword(byte[] password)
		{
			this.Password = password;
		}

        /// <summary>
        /// Base constructor that every loading constructor chains to; it only records the options
        /// and clears the update flag.
        /// </summary>
        public ZipArchive3(ArchiveOptions options)
        {
            bool ready = false;
            ArchiveOptions handle = options;
            this.providerState.IsReady = ready;
            this.providerState.Handle = (ArchiveOptions)handle;
        }

        /// <summary>Constructs the archive by reading it from disk.</summary>
        /// <param name="path">
        /// The path to the Zip file.
        /// </param>
		public ZipArchive3(string path, string encodingName, ArchiveOptions options, bool relaxed)
			: this(options)
		{
			this.relaxedChecks = relaxed;
			this.EncodingName = encodingName;
			this.FilePath = path;
			FileItem file = new FileItem(path);
			// A file of 4294967296 bytes or more cannot be addressed by 32-bit offsets, so Zip64
			// handling is forced before any record is read.
			if (file.Size > MaxUInt32)
			{
				this.ForceZip64 = true;
			}
			this.ArchiveStream = new DataSource(file, "r");
			try
			{
				this.ReadCentralDirectory();
			}
			catch (Exception ex)
			{
				// Flushes the stream that was just opened before the parse failure propagates.
				this.ArchiveStream.Flush();
				throw ex;
			}
		}

		/// <summary>
		/// <para>Constructs the archive from an in-memory buffer.</para>
		/// </summary>
		/// <param name="data">
		/// The buffer to read.
		/// </param>
		public ZipArchive3(byte[] data, string encodingName, ArchiveOptions options, bool relaxed)
			: this(options)
		{
			this.relaxedChecks = relaxed;
			this.EncodingName = encodingName;
			this.FilePath = "";
			this.ArchiveStream = new DataSource(data);
			this.ReadCentralDirectory();
		}

		/// <summary>
		/// <para>Constructs the archive from a stream.</para>
		/// </summary>
		/// <param name="stream">
		/// The stream to read.
		/// </param>
		public ZipArchive3(OutputStream stream, string encodingName, ArchiveOptions options, bool relaxed)
			: this(options)
		{
			this.relaxedChecks = relaxed;
			this.EncodingName = encodingName;
			this.FilePath = "";
            this.ArchiveStream = new DataSource(stream);
			this.ReadCentralDirectory();
		}

		public void SetLeaveOpen(bool value)
		{
			this.leaveOpen = value;
		}

		/// <summary>
		/// Assembles length bytes from most significant (the last one) down to the first, so bytes
		/// 0x34 0x12 with length 2 give 0x12, then 0x12 &lt;&lt; 8 | 0x34 = 0x1234. Each byte is
		/// masked to 0..255 so sign extension cannot leak in.
		/// </summary>
		private static long ReadLittleEndian(byte[] buffer, int offset, int length)
		{
			if (offset > buffer.Length - (length - 1))
			{
				throw new IOException("Internal out of bounds error in ParseLeShort.");
			}
			long value = 0L;
			int index = length - 1;
			while (index >= 0)
			{
				value = (value << 8 | (long)buffer[offset + index] & 255L);
				index--;
			}
			return value;
		}

		/// <summary>
		/// <para>Extracts a little endian field from the given byte array.</para>
		/// </summary>
		/// <param name="buffer">
		/// The buffer to extract the field from.
		/// </param>
		/// <param name="offset">
		/// The position where the field starts.
		/// </param>
		/// <returns>
		/// <para>Returns the unpacked field.</para>
		/// </returns>
		public static int ReadShortFrom(byte[] buffer, int offset)
		{
			int value = (int)ZipArchive3.ReadLittleEndian(buffer, offset, 2);
			return value;
		}

		/// <summary>
		/// <para>Extracts a little endian field from the given byte array.</para>
		/// </summary>
		/// <param name="buffer">
		/// The buffer to extract the field from.
		/// </param>
		/// <param name="offset">
		/// The position where the field starts.
		/// </param>
		/// <returns>
		/// <para>Returns the unpacked field.</para>
		/// </returns>
		public static int ReadIntFrom(byte[] buffer, int offset)
		{
			// The cast keeps the low 32 bits, so a field of 0xFFFFFFFF comes back as -1.
			int value = (int)ZipArchive3.ReadLittleEndian(buffer, offset, 4);
			return value;
		}

		/// <summary>
		/// <para>Extracts a little endian field from the given byte array.</para>
		/// </summary>
		/// <param name="buffer">
		/// The buffer to extract the field from.
		/// </param>
		/// <param name="offset">
		/// The position where the field starts.
		/// </param>
		/// <returns>
		/// <para>Returns the unpacked field.</para>
		/// </returns>
		public static long ReadLongFrom(byte[] buffer, int offset)
		{
			long value = ZipArchive3.ReadLittleEndian(buffer, offset, 8);
			return value;
		}

		internal int ReadByte()
		{
			// Each call advances ArchiveStream by one byte; the mask keeps the result within
			// 0..255.
			int value = (int)this.ArchiveStream.ReadRawByte() & 255;
			return value;
		}

		internal int ReadShort()
		{
			// C# evaluates operands left to right, so the first byte read becomes the low byte, as
			// little-endian order requires.
			int value = this.ReadByte() | this.ReadByte() << 8;
			return value;
		}

		internal int ReadInt()
		{
			// A high half of 0x8000 or more makes the result negative, which is why callers mask
			// with 4294967295L when they need the unsigned value.
			int value = this.ReadShort() | this.ReadShort() << 16;
			return value;
		}

		internal long ReadLong()
		{
			// Each half is masked before combining so that the sign of the low int cannot fill the
			// upper 32 bits.
			long value = ((long)(this.ReadInt()) & 4294967295L) | (((long)(this.ReadInt()) & 4294967295L) << 32);
			return value;
		}

		/// <summary>
		/// Reads exactly length bytes at the current position and decodes them with the named
		/// charset, or with the default one when EncodingName is empty.
		/// </summary>
		internal string ReadString(int length)
		{
			byte[] buffer = new byte[length];
            this.ArchiveStream.Read(buffer, 0, buffer.Length);
			object text = MelmeTro.unauth_rst.StringsEqual<string, string>(this.EncodingName, "", 902, 1019) ? PemEncodingHelper.DecodeDefault(buffer) : PemEncodingHelper.DecodeWithCharsetStrict(buffer, this.EncodingName);
			return text as string;
		}

		internal void FindEndOfCentralDirectory(long endRecord)
		{
			// The Zip64 locator is 20 bytes long and sits directly before the end record. Starting
			// one byte later and decrementing before each probe makes the first probe endRecord -
			// 20; for endRecord 1000 that is 980.
			long position = endRecord - 20L + 1L;
			do
			{
				position -= 1L;
				// The limit of 65557 is the 22-byte end record plus the largest possible
				// 65535-byte comment, so no valid record can lie farther from the end of the file.
				if (position < 0L || this.ArchiveStream.Length - position > 65557L)
				{
					throw new MimeCodecException(101, "The central directory was not found.");
				}
				this.ArchiveStream.SetPosition(position);
			}
			while (this.ReadInt() != 117853008);
			if (this.ReadInt() != 0)
			{
				throw new MimeCodecException(101, "Archives spanning multiple disks are not supported.");
			}
			// Offset of the Zip64 end record, taken from the locator.
			long directoryRecord = this.ReadLong();
			if (!this.relaxedChecks && this.ReadInt() != 1)
			{
				throw new MimeCodecException(101, "Archives spanning multiple disks are not supported.");
			}
			this.ArchiveStream.SetPosition(directoryRecord);
			if (this.ReadInt() != 101075792)
			{
				throw new MimeCodecException(101, "The Zip64 central directory was not found.");
			}
			// Skips the record size and the version-made-by field; only the version needed is
			// checked.
			this.ReadLong();
			this.ReadShort();
			int version = this.ReadShort();
			if (!this.relaxedChecks && version > 45)
			{
				throw new MimeCodecException(101, "The archive was created using an unsupported version of Zip.");
			}
			// Reads both 4-byte disk numbers as one 8-byte value, so a nonzero value in either of
			// them rejects the archive.
			long diskNumbers = this.ReadLong();
			if (diskNumbers != 0L)
			{
				throw new MimeCodecException(101, "Archives spanning multiple disks are not supported.");
			}
			this.ReadLong();
			long totalEntries = this.ReadLong();
			// Every central header takes at least 46 bytes, so a count above Length / 46 cannot
			// fit in the file and is treated as corrupt.
			if (totalEntries < 0L || totalEntries > this.ArchiveStream.Length / 46L)
			{
				throw new MimeCodecException(101, "Invalid number of entries in the Zip64 central directory.");
			}
            this.EntryCount = (int)totalEntries;
			// Skips the directory size, which is not needed because the entries are walked one by
			// one.
			this.ReadLong();
			this.CentralDirectoryOffset = this.ReadLong();
		}

		private byte[] TakeZip64ExtraField()
		{
			// Header id 1 is the Zip64 extended-information field; passing remove = true strips it
			// from ExtraData as well.
			byte[] field = this.FindExtraField(this.ExtraData, 1, true);
			return field;
		}

		/// <summary>
		/// Walks blocks made of a 2-byte id, a 2-byte size and size bytes of data. For data 01 00
		/// 08 00 followed by 8 bytes and headerId 1, it returns those 8 bytes; with remove set,
		/// ExtraData becomes the input without those 12 bytes. If a block's size runs past the end,
		/// offset never lands exactly on Length, and the next length check raises a format error.
		/// </summary>
		private byte[] FindExtraField(byte[] data, int headerId, bool remove)
		{
			if (data.Length == 0)
			{
				return new byte[0];
			}
			if (data.Length < 4)
			{
				throw new MimeCodecException(101, "Invalid format for extra data.");
			}
			int offset = 0;
			while (offset != data.Length)
			{
				if (data.Length < offset + 4)
				{
					throw new MimeCodecException(101, "Invalid format for extra data.");
				}
				// Ids and sizes are unsigned 16-bit values, so a block's size is at most 65535.
				int id = ZipArchive3.ReadShortFrom(data, offset);
				int size = ZipArchive3.ReadShortFrom(data, offset + 2);
				if (id == headerId)
				{
					byte[] field = new byte[size];
					if (offset + 4 + size > data.Length)
					{
						throw new MimeCodecException(101, "Unexpected end to extra data.");
					}
					Clock.c(data, offset + 4, field, 0, field.Length);
					if (remove)
					{
						this.ExtraData = new byte[data.Length - (field.Length + 4)];
						Clock.c(data, 0, this.ExtraData, 0, offset);
						Clock.c(data, offset + 4 + field.Length, this.ExtraData, offset, this.ExtraData.Length - offset);
					}
					return field;
				}
				offset += 4 + size;
			}
			return new byte[0];
		}

		private void ApplyZip64Extra(ZipEntry2 entry)
		{
			// The entry's extra data is swapped for the copy with the Zip64 field removed, so
			// later code sees only the other fields.
			this.ExtraData = entry.GetExtraData();
			byte[] zip64Field = this.TakeZip64ExtraField();
			entry.SetExtraData(this.ExtraData);
			// Any Zip64 field that is present sets the entry's SetIsEncrypted flag; UpdateEntries
			// later adds 20 bytes to its size estimate for entries with that flag.
			if (zip64Field.Length > 0)
			{
				entry.SetIsEncrypted(true);
			}
			// The Zip64 field holds 8-byte values only for the fields saturated at 0xFFFFFFFF, in
			// this order: uncompressed size, compressed size (held in DataOffset), then local
			// offset. If only the local offset is saturated, it is read from bytes 0..7. A missing
			// or short field makes ReadLittleEndian throw an IOException.
			int offset = 0;
			if (entry.GetUncompressedSize() == 4294967295L)
			{
				entry.SetUncompressedSize(ZipArchive3.ReadLongFrom(zip64Field, offset));
				offset += 8;
			}
			if (entry.GetDataOffset() == 4294967295L)
			{
				entry.SetDataOffset(ZipArchive3.ReadLongFrom(zip64Field, offset));
				offset += 8;
			}
			if (entry.GetLocalOffset() == 4294967295L)
			{
				entry.SetLocalOffset(ZipArchive3.ReadLongFrom(zip64Field, offset));
				offset += 8;
			}
		}

		/// <summary>
		/// The local Zip64 field must hold exactly an uncompressed size followed by a compressed
		/// size. They are returned in a throwaway entry, with the compressed size in DataOffset;
		/// any other field length throws and reports the offset reached.
		/// </summary>
		private ZipEntry2 ParseLocalZip64Extra(byte[] extra)
		{
			ZipEntry2 entry = new ZipEntry2("dummy");
			this.ExtraData = extra;
			byte[] zip64Field = this.TakeZip64ExtraField();
			int offset = 0;
			entry.SetUncompressedSize(ZipArchive3.ReadLongFrom(zip64Field, offset));
			offset += 8;
			entry.SetDataOffset(ZipArchive3.ReadLongFrom(zip64Field, offset));
			offset += 8;
			if (offset != zip64Field.Length)
			{
				throw new MimeCodecException(101, "Invalid Zip64 Local Extra Data Header. [" + offset + "]");
			}
			return entry;
		}

		/// <summary>
		/// Steps backward one byte at a time from position toward 0, looking for a central-header
		/// signature. It returns that offset, or -1, and leaves the stream just past the last
		/// probe.
		/// </summary>
		internal long FindNextCentralHeader(long position)
		{
			long current = this.ArchiveStream.GetPosition();
			while (position >= 0L)
			{
				this.ArchiveStream.SetPosition(position);
				if (this.ReadInt() == 33639248)
				{
					return position;
				}
				position -= 1L;
			}
			return -1L;
		}

		/// <summary>
		/// Counts local-header signatures from the start of the file, up to the current position,
		/// and returns the offset of the index-th one (zero-based) or -1. After a match it advances
		/// five bytes instead of one.
		/// </summary>
		internal long FindLocalHeader(int index)
		{
			long length = this.ArchiveStream.GetPosition();
			int found = -1;
			long position = 0L;
			while (position < length - 4L)
			{
				this.ArchiveStream.SetPosition(position);
				if (this.ReadInt() == 67324752)
				{
					found++;
					if (found == index)
					{
						return position;
					}
					position += 4L;
				}
				position += 1L;
			}
			return -1L;
		}

		internal void ReadCentralDirectory()
		{
			// Probes backward from the last point where a 22-byte end record could start. Because
			// the post-decrement happens after SetPosition, position finishes one byte before the
			// record, and the rescan below reuses that value.
			long position = this.ArchiveStream.Length - 22L;
			do
			{
				if (position < 0L || this.ArchiveStream.Length - position > 65557L)
				{
					throw new MimeCodecException(101, "The central directory was not found.");
				}
				this.ArchiveStream.SetPosition(position--);
			}
			while (this.ReadInt() != 101010256);
			// ReadInt moved four bytes past the signature, so subtracting 4 gives the start of the
			// end record; all field reads below are relative to it.
			long endRecord = this.ArchiveStream.GetPosition() - 4L;
			if (this.ReadShort() != 0)
			{
				throw new MimeCodecException(101, "Archives spanning multiple disks are not supported.");
			}
			this.ArchiveStream.SetPosition(endRecord + 10L);
			// The total entry count is at offset 10 of the end record, and the directory offset is
			// at offset 16.
			this.EntryCount = this.ReadShort();
			this.ArchiveStream.SetPosition(endRecord + 16L);
			this.CentralDirectoryOffset = (this.ReadInt() & 4294967295L);
			// A saturated offset or a count of 65535 means the real values live in the Zip64
			// records, which FindEndOfCentralDirectory reads in their place.
			if (this.CentralDirectoryOffset == 4294967295L || this.EntryCount == 65535)
			{
				this.ForceZip64 = true;
				this.FindEndOfCentralDirectory(endRecord);
			}
			// The comment length is at offset 20, and the comment text starts at offset 22, right
			// after it.
			this.ArchiveStream.SetPosition(endRecord + 20L);
			int archiveCommentLength = this.ReadShort();
			if (archiveCommentLength > 0)
			{
				this.Comment = this.ReadString(archiveCommentLength);
			}
			this.ArchiveStream.SetPosition(this.CentralDirectoryOffset);
			this.Entries = new ZipEntry2[this.EntryCount];
			// Allows one recovery: if the header at the recorded offset lacks its signature, the
			// nearest signature found backward from before the end record becomes the new offset,
			// and index-- rereads the same slot.
			bool rescanned = false;
			for (int index = 0; index < this.EntryCount; index++)
			{
				long headerStart = this.ArchiveStream.GetPosition();
				if (this.ReadInt() != 33639248)
				{
					if (!rescanned)
					{
						rescanned = true;
						long found = this.FindNextCentralHeader(position);
						if (found >= 0L)
						{
							this.CentralDirectoryOffset = found;
							this.ArchiveStream.SetPosition(this.CentralDirectoryOffset);
							index--;
							continue;
						}
					}
					throw new MimeCodecException(101, "Wrong central directory signature.");
				}
				// Offset 6 skips the signature and the version-made-by field.
				this.ArchiveStream.SetPosition(headerStart + 6L);
				int versionNeeded = this.ReadShort();
				this.ArchiveStream.SetPosition(headerStart + 8L);
				int flags = this.ReadShort();
				bool encrypted = (flags & 1) == 1;
				int method = this.ReadShort();
				int dosTime = this.ReadInt();
				int crc = this.ReadInt();
				long compressedSize = this.ReadInt() & 4294967295L;
				long uncompressedSize = this.ReadInt() & 4294967295L;
				int nameLength = this.ReadShort();
				int extraLength = this.ReadShort();
				int commentLength = this.ReadShort();
				// Skips the disk-number-start and internal-attribute fields.
				this.ReadShort();
				this.ReadShort();
				int externalAttributes = this.ReadInt();
				this.ArchiveStream.SetPosition(headerStart + 42L);
				long localOffset = this.ReadInt() & 4294967295L;
				if (localOffset == 4294967295L || compressedSize == 4294967295L || uncompressedSize == 4294967295L)
				{
					this.ForceZip64 = true;
				}
				// A zero local offset on any entry but the first, or after a rescan, is replaced
				// by counting local-header signatures. The position is saved and restored because
				// the name follows the fixed header.
				if (localOffset == 0L && (rescanned || index > 0))
				{
					long current = this.ArchiveStream.GetPosition();
					long localHeader = this.FindLocalHeader(index);
					if (localHeader >= 0L)
					{
						localOffset = localHeader;
					}
					this.ArchiveStream.SetPosition(current);
				}
				// The variable parts follow the 46-byte fixed header in the order name, extra
				// data, comment, so these reads must keep that order.
				string name = this.ReadString(nameLength);
				ZipEntry2 entry = new ZipEntry2(name);
				// Method 99 flags the entry as AES instead of recording a compression method.
				if (method != 99)
				{
					entry.SetCompressionMethod(method);
				}
				else
				{
					entry.SetAesEncrypted(true);
				}
				// The setters are used with a fixed mapping that the rest of this class reads
				// back: the CRC goes to SetCompressedSize, the compressed size to SetDataOffset,
				// the flags to SetExternalAttributes, the version needed to SetCompressionLevel,
				// the external attributes to SetGeneralFlags, and bit 0 to SetIsStrong.
				// ReadLocalHeader, OpenEntry and both rewrite methods depend on this mapping.
				entry.SetCompressedSize(crc & 4294967295L);
				entry.SetUncompressedSize(uncompressedSize);
				entry.SetDataOffset(compressedSize);
				entry.SetDosTime(dosTime);
				entry.SetIsStrong(encrypted);
				entry.SetExternalAttributes(flags);
				entry.SetCompressionLevel(versionNeeded);
				entry.SetGeneralFlags(externalAttributes);
				entry.SetSubFormat(index);
				entry.SetLocalOffset(localOffset);
				if (extraLength > 0)
				{
					byte[] extra = new byte[extraLength];
					this.ArchiveStream.Read(extra, 0, extraLength);
					entry.SetExtraData(extra);
					// Zip64 values are parsed only once ForceZip64 is set, either by the file
					// size, the end record, or this or an earlier entry's saturated fields.
					if (this.ForceZip64)
					{
						this.ApplyZip64Extra(entry);
					}
					// Flag bit 0x40 marks strong encryption; its details come from extra field 23
					// when that field is present.
					bool hasStrongHeader = (flags & 64) != 0;
					if (hasStrongHeader)
					{
						byte[] strongHeader = this.FindExtraField(extra, 23, false);
						if (strongHeader != null && strongHeader.Length > 0)
						{
							entry.ParseExtendedHeader(strongHeader);
						}
					}
					if (entry.IsAesEncrypted())
					{
						// Field 39169 carries the AES parameters for entries flagged by method 99.
						byte[] aesField = this.FindExtraField(extra, 39169, false);
						entry.ParseAesExtraData(aesField);
						if (this.Decryptor == null)
						{
							this.Decryptor = new EncryptionKeys();
						}
					}
				}
				if (commentLength > 0)
				{
					entry.SetComment(this.ReadString(commentLength));
				}
				this.Entries[index] = entry;
			}
		}

		/// <summary>
		/// <para>Returns the archive entry at the given index.</para>
		/// </summary>
		/// <param name="index">
		/// The index of the archive entry.
		/// </param>
		public ZipEntry2 GetEntry(int index)
		{
			ZipEntry2 entry = this.Entries[index];
			return entry;
		}

		protected internal void HandleError(bool recoverable, MimeCodecException error, int index)
		{
			// The one-element array carries recoverable into the options handler; the error is
			// thrown unless the array holds true after the call.
			bool[] result = new bool[1];
			result[0] = recoverable;
			this.providerState.Handle.S(error.GetErrorMessage(), 0, index, this.FilePath, result);
			bool handled = result[0];
			if (!handled)
			{
				throw error;
			}
		}

		private long ReadLocalHeader(ZipEntry2 entry, int index)
		{
			// Checks the local header against the central-directory entry and returns where the
			// entry's data starts. For a header at 100 with an 8-byte name and no extra data, that
			// is 100 + 30 + 8 + 0 = 138.
			long headerStart = entry.GetLocalOffset();
			this.ArchiveStream.SetPosition(headerStart);
			if (this.ReadInt() != 67324752)
			{
				this.HandleError(false, new MimeCodecException(101, "Wrong local header signature"), index);
			}
			this.ArchiveStream.SetPosition(headerStart + 6L);
			int flags = this.ReadShort();
			if (entry.GetIsStrong() != ((flags & 1) == 1))
			{
				this.HandleError(false, new MimeCodecException(101, "Encryption bit mismatch"), index);
			}
			if (entry.GetEffectiveCompression() != this.ReadShort())
			{
				this.HandleError(false, new MimeCodecException(101, "Compression method mismatch"), index);
			}
			long dosTime = this.ReadInt();
			// A zero local time is accepted, and a mismatch is passed as recoverable, unlike the
			// other checks.
			if (dosTime != 0L && entry.GetDosDateTime() != dosTime)
			{
				this.HandleError(true, new MimeCodecException(101, "Dos time mismatch"), index);
			}
			this.ArchiveStream.SetPosition(headerStart + 26L);
			int nameLength = this.ReadShort();
			int extraLength = this.ReadShort();
			long dataStart = headerStart + 30L + (long)nameLength + (long)extraLength;
			// With flag bit 8 the sizes and CRC follow the data in a descriptor, so the local
			// fields are not compared.
			if ((flags & 8) == 8)
			{
				return dataStart;
			}
			this.ArchiveStream.SetPosition(headerStart + 14L);
			// Offset 14 is the local CRC, compared with GetCompressedSize, which holds the central
			// CRC.
			if (entry.GetCompressedSize() != (this.ReadInt() & 4294967295L))
			{
				this.HandleError(false, new MimeCodecException(101, "CRC mismatch"), index);
			}
			long compressedField = this.ReadInt() & 4294967295L;
			long uncompressedField = this.ReadInt() & 4294967295L;
			long uncompressedSize = 0L;
			long compressedSize = 0L;
			if (compressedField != 4294967295L)
			{
				compressedSize = compressedField;
			}
			if (uncompressedField != 4294967295L)
			{
				uncompressedSize = uncompressedField;
			}
			// If either local size is saturated, both are read from the local Zip64 field, because
			// ParseLocalZip64Extra requires both values.
			if (compressedField == 4294967295L || uncompressedField == 4294967295L)
			{
				this.ArchiveStream.SetPosition(headerStart + 30L + (long)nameLength);
				byte[] extra = new byte[extraLength];
				for (int i = 0; i < extraLength; i++)
				{
					extra[i] = this.ArchiveStream.ReadRawByte();
				}
				ZipEntry2 localEntry = this.ParseLocalZip64Extra(extra);
				compressedSize = localEntry.GetDataOffset();
				uncompressedSize = localEntry.GetUncompressedSize();
			}
			if (uncompressedSize != entry.GetUncompressedSize())
			{
				this.HandleError(false, new MimeCodecException(101, "Decompressed size mismatch in local header"), index);
			}
			if (compressedSize != entry.GetDataOffset())
			{
				this.HandleError(false, new MimeCodecException(101, "Ccompressed size mismatch in local header"), index);
			}
			return dataStart;
		}

		private void WriteLittleEndian(FileAccessor writer, long value, int length)
		{
			// Writes the lowest byte first; a value of -1 with length 4 writes four 0xFF bytes,
			// the Zip64 placeholder.
			for (int i = 0; i < length; i++)
			{
				writer.u((int)((byte)(value >> 8 * i)));
			}
		}

		/// <summary>
		/// Copies count bytes in chunks of at most 2000; a count of 4500 reads 2000, 2000, then
		/// 500. A negative count keeps reading 2000-byte chunks until a short read. Any short read
		/// ends the copy early, and cancellation is checked before each chunk only when archive is
		/// not null.
		/// </summary>
		private void CopyBytes(DataSource source, FileAccessor writer, long count, ZipArchive archive)
		{
			if (this.copyBuffer == null)
			{
				this.copyBuffer = new byte[2000];
			}
			long remaining = count;
			int read = 0;
			while (remaining != 0L)
			{
				if (archive != null)
				{
					if (archive.IsCancelled())
					{
						break;
					}
					archive.nA(0);
				}
				int chunk = (remaining > 2000L || remaining <= -1L) ? 2000 : ((int)remaining);
				read = source.Read(this.copyBuffer, 0, chunk);
				writer.A(this.copyBuffer, 0, read);
				remaining = ((read == chunk) ? (remaining - (long)chunk) : 0L);
			}
		}

		/// <summary>
		/// <para>Creates a new archive with the selected entries removed.</para>
		/// </summary>
		/// <param name="removed">
		/// Array of bools, where true is for each item to delete.
		/// </param>
		public void RemoveEntries(bool[] removed, ZipArchive archive)
		{
			// Builds the new file in a temporary file. The first pass copies each kept entry's
			// local header and data, sized as the gap to the next entry's local offset (the last
			// one uses CentralDirectoryOffset), so entries must be contiguous and in ascending
			// offset order. When the pass ends, the stream sits at the old central directory.
			if (!this.ArchiveStream.IsRandomAccess())
			{
				throw new IOException("Delete is not currently supported for in-memory archives.");
			}
			FileItem tempFile = FileItem.CreateDefault("ipwz", "tmp");

            FileAccessor writer = new FileAccessor(tempFile);
            this.ArchiveStream.SetPosition(0L);

			long[] offsets = new long[this.Entries.Length];
			long dataSize = 0L;
			int entryCount = 0;
			for (int i = 0; i < this.Entries.Length; i++)
			{
				long entrySize;
				if (i == this.Entries.Length - 1)
				{
					entrySize = this.CentralDirectoryOffset - this.Entries[i].GetLocalOffset();
				}
				else
				{
					entrySize = this.Entries[i + 1].GetLocalOffset() - this.Entries[i].GetLocalOffset();
				}
				if (!removed[i])
				{
					entryCount++;
					this.CopyBytes(this.ArchiveStream, writer, entrySize, archive);
					if (archive.IsCancelled())
					{
						writer.y();
						tempFile.TryRemove();
						return;
					}
					// Records each kept entry's new local offset, which is the total size of the
					// kept entries before it.
					offsets[i] = dataSize;
					dataSize += entrySize;
				}
				else
				{
					long remaining = entrySize;
					// Skip takes an int, so spans larger than 1000000000 bytes are skipped in
					// pieces.
					int chunk = 1000000000;
					while (remaining > (long)chunk)
					{
						this.ArchiveStream.Skip(chunk);
						remaining -= (long)chunk;
					}
					this.ArchiveStream.Skip((int)remaining);
				}
			}
			int directorySize = 0;
			for (int i = 0; i < this.Entries.Length; i++)
			{
				// Peeks at the name, extra and comment lengths, then returns to the header start
				// so the header can be copied or skipped in sequence.
				long headerStart = this.ArchiveStream.GetPosition();
				this.ArchiveStream.SetPosition(headerStart + 28L);
				int nameLength = this.ReadShort();
				this.ArchiveStream.SetPosition(headerStart + 32L);
				int commentLength = this.ReadShort();
				this.ArchiveStream.SetPosition(headerStart + 30L);
				int extraLength = this.ReadShort();
				this.ArchiveStream.SetPosition(headerStart);
				if (removed[i])
				{
					// A central header is 46 fixed bytes plus its variable parts.
					this.ArchiveStream.Skip(46);
					this.ArchiveStream.Skip(nameLength + commentLength + extraLength);
				}
				else
				{
					// Each value that does not fit in 32 bits needs 8 bytes in a regenerated Zip64
					// field, plus 4 bytes for that field's header. A 5 GB compressed size at a 6
					// GB offset gives 8 + 8 + 4 = 20.
					int zip64Size = 0;
					if (this.Entries[i].GetDataOffset() > ZipFormat.Zip32Maximum)
					{
						zip64Size += 8;
					}
					if (this.Entries[i].GetUncompressedSize() > ZipFormat.Zip32Maximum)
					{
						zip64Size += 8;
					}
					if (offsets[i] > ZipFormat.Zip32Maximum)
					{
						zip64Size += 8;
					}
					if (zip64Size > 0)
					{
						zip64Size += 4;
					}
					// The first 20 bytes, from the signature through the CRC, are copied
					// unchanged; the sizes are rewritten, with 0xFFFFFFFF standing in for values
					// that moved to Zip64.
					this.CopyBytes(this.ArchiveStream, writer, 20L, null);
					this.WriteLittleEndian(writer, this.Entries[i].GetDataOffset() > ZipFormat.Zip32Maximum ? -1L : this.Entries[i].GetDataOffset(), 4);
					this.WriteLittleEndian(writer, this.Entries[i].GetUncompressedSize() > ZipFormat.Zip32Maximum ? -1L : this.Entries[i].GetUncompressedSize(), 4);
					this.ArchiveStream.Skip(8);
					// Copies the name length, writes an extra length that includes the new Zip64
					// field, then copies the 10 bytes covering comment length, disk start and both
					// attribute fields.
					this.CopyBytes(this.ArchiveStream, writer, 2L, null);
					this.WriteLittleEndian(writer, (long)(zip64Size + this.Entries[i].GetExtraData().Length), 2);
					this.ArchiveStream.Skip(2);
					this.CopyBytes(this.ArchiveStream, writer, 10L, null);
					if (offsets[i] > ZipFormat.Zip32Maximum)
					{
						this.WriteLittleEndian(writer, -1L, 4);
					}
					else
					{
						this.WriteLittleEndian(writer, offsets[i], 4);
					}
					this.ArchiveStream.Skip(4);
					this.CopyBytes(this.ArchiveStream, writer, (long)nameLength, null);
					if (zip64Size > 0)
					{
						// The field values are written in the same order that ApplyZip64Extra
						// reads them: uncompressed size, compressed size, local offset.
						this.WriteLittleEndian(writer, 1L, 2);
						this.WriteLittleEndian(writer, (long)(zip64Size - 4), 2);
						if (this.Entries[i].GetUncompressedSize() > ZipFormat.Zip32Maximum)
						{
							this.WriteLittleEndian(writer, this.Entries[i].GetUncompressedSize(), 8);
						}
						if (this.Entries[i].GetDataOffset() > ZipFormat.Zip32Maximum)
						{
							this.WriteLittleEndian(writer, this.Entries[i].GetDataOffset(), 8);
						}
						if (offsets[i] > ZipFormat.Zip32Maximum)
						{
							this.WriteLittleEndian(writer, offsets[i], 8);
						}
					}
					// The entry's extra data had its old Zip64 field stripped during parsing, so
					// only the other fields follow the regenerated one.
					writer.u(this.Entries[i].GetExtraData());
					this.ArchiveStream.Skip(extraLength);
					this.CopyBytes(this.ArchiveStream, writer, (long)commentLength, null);
					directorySize += 46 + nameLength + commentLength + this.Entries[i].GetExtraData().Length + zip64Size;
				}
			}
			if (this.ForceZip64)
			{
				// Copies the first 24 bytes of the Zip64 end record, then writes the counts, the
				// directory size, and dataSize as the directory offset, since the directory
				// follows the kept data directly. It then skips the old values, copies the locator
				// signature and disk number, points the locator at dataSize + directorySize, and
				// copies the disk total.
				this.CopyBytes(this.ArchiveStream, writer, 24L, null);
				this.WriteLittleEndian(writer, (long)entryCount, 8);
				this.WriteLittleEndian(writer, (long)entryCount, 8);
				this.WriteLittleEndian(writer, (long)directorySize, 8);
				this.WriteLittleEndian(writer, dataSize, 8);
				this.ArchiveStream.Skip(32);
				this.CopyBytes(this.ArchiveStream, writer, 8L, null);
				this.WriteLittleEndian(writer, dataSize + (long)directorySize, 8);
				this.ArchiveStream.Skip(8);
				this.CopyBytes(this.ArchiveStream, writer, 4L, null);
			}
			// Copies the end-record signature and both disk numbers; counts above 65534 are
			// written as 65535 so readers look for the Zip64 record.
			this.CopyBytes(this.ArchiveStream, writer, 8L, null);
			int shortCount = entryCount;
			if (shortCount > 65534)
			{
				shortCount = 65535;
			}
			for (int k = 0; k < 2; k++)
			{
				this.WriteLittleEndian(writer, (long)shortCount, 2);
			}
			this.WriteLittleEndian(writer, (long)directorySize, 4);
			if (this.ForceZip64)
			{
				this.WriteLittleEndian(writer, -1L, 4);
			}
			else
			{
				this.WriteLittleEndian(writer, dataSize, 4);
			}
			// Skips the old counts, size and offset, then copies the archive comment through to
			// the end of the file.
			this.ArchiveStream.Skip(12);
			this.CopyBytes(this.ArchiveStream, writer, -1L, null);
			writer.y();
			this.ArchiveStream.Flush();
			// When GetThreadCulture returns false, the original file must be removable first, and
			// the temporary file is then moved in with TryCopyTo.
			bool copy = archive.GetThreadCulture();
			FileItem target = new FileItem(this.FilePath);
			if (!(copy || target.TryRemove()))
			{
				throw new IOException(StringFormatter.FormatMessage<string, string, string>("Unable to overwrite file ", this.FilePath, ".", '´', 152));
			}
			this.ReplaceFile(tempFile, target, copy);
			// Reopens the file and reparses it so Entries and offsets describe the rewritten file.
			this.ArchiveStream = new DataSource(target, "r");
			this.ReadCentralDirectory();
		}

		/// <summary>Creates a new archive by replacing the entries marked true with the contents held at the same index in the new entries.</summary>
		/// <param name="replaced">
		/// Array of bools, where true is for each item to add.
		/// </param>
		/// <param name="items">
		/// Array of objects to add.
		/// </param>
		public void UpdateEntries(bool[] replaced, ObjectStack2 items, ZipArchive archive)
		{
			// Works like RemoveEntries, but each marked slot is written afresh from items at the
			// same index, and the whole central directory is regenerated from Entries afterwards.
			if (!this.ArchiveStream.IsRandomAccess())
			{
				throw new IOException("Delete is not currently supported for in-memory archives.");
			}
			FileItem tempFile = FileItem.CreateDefault("ipwz", "tmp");
			FileAccessor writer = new FileAccessor(tempFile);
			this.ArchiveStream.SetPosition(0L);
			long[] offsets = new long[this.Entries.Length];
			long dataSize = 0L;
			int entryCount = 0;
			int index = 0;
			while (index < this.Entries.Length)
			{
				long entrySize;
				if (index == this.Entries.Length - 1)
				{
					entrySize = this.CentralDirectoryOffset - this.Entries[index].GetLocalOffset();
				}
				else
				{
					entrySize = this.Entries[index + 1].GetLocalOffset() - this.Entries[index].GetLocalOffset();
				}
				if (!replaced[index])
				{
					entryCount++;
					this.CopyBytes(this.ArchiveStream, writer, entrySize, archive);
					if (archive.IsCancelled())
					{
						writer.y();
						tempFile.TryRemove();
						return;
					}
					offsets[index] = dataSize;
					dataSize += entrySize;
				}
				else
				{
					entryCount++;
					long remaining = entrySize;
					int chunk = 1000000000;
					while (remaining > (long)chunk)
					{
						this.ArchiveStream.Skip(chunk);
						remaining -= (long)chunk;
					}
					this.ArchiveStream.Skip((int)remaining);
					EngineBase zipWriter = new ZipWriterFacade(writer, archive.CreateTempStorage(), this.EncodingName);
					((ZipWriterFacade)zipWriter).SetLeaveOpen(false);
					// Zip64 output is forced for the writer when the total size passes the
					// threshold or when the item count reaches 65534.
					if (archive.TotalSize > ZipFormat.Zip64Threshold)
					{
						((ZipWriterFacade)zipWriter).SetZip64(true);
					}
					if (archive.Items.GetCount() >= 65534)
					{
						((ZipWriterFacade)zipWriter).SetZip64(true);
					}
					bool isNewEntry = false;
					// An item whose full path equals the existing entry name is treated as a
					// metadata-only update, and its compressed bytes are reused; any other item is
					// written as a new entry.
					if (!MelmeTro.unauth_rst.StringsEqual<string, string>(((TarEntryHeader)items.ReadAt(index)).GetFullPath(), this.Entries[index].GetEntryName(), 497, 396))
					{
						isNewEntry = true;
					}
					object entry = null;
					if (!isNewEntry)
					{
						TarEntryHeader header = (EntryInfo)items.ReadAt(index);
						entry = (ZipEntry2)this.Entries[index].Clone();
						this.CopyEntryInfo(header as EntryInfo, (ZipEntry2)entry);
						long localOffset = this.Entries[index].GetLocalOffset();
						long compressedSize = this.Entries[index].GetDataOffset();
						// Assumes the entry's compressed data ends its span, so the data starts
						// compressedSize bytes before the next entry's local offset.
						long dataStart = localOffset + entrySize - compressedSize;
						((ZipWriterFacade)zipWriter).PutEntry((ZipEntry2)entry);
						this.ArchiveStream.SetPosition(dataStart);
						this.CopyBytes(this.ArchiveStream, writer, compressedSize, archive);
						((ZipWriterFacade)zipWriter).WriteDataDescriptor();
					}
					else
					{
						entry = archive.CreateEntry(((TarEntryHeader)items.ReadAt(index)).GetEntryName(), ((TarEntryHeader)items.ReadAt(index)).GetFullPath(), ((TarEntryHeader)items.ReadAt(index)).GetFrameworkName(), ((TarEntryHeader)items.ReadAt(index)).GetHeaderMagic(), ((TarEntryHeader)items.ReadAt(index)).GetOrCreateContentSource(), PathUtil.s(((TarEntryHeader)items.ReadAt(index)).GetHeaderSize()), zipWriter, ((TarEntryHeader)items.ReadAt(index)).GetTypeFlag(), ((TarEntryHeader)items.ReadAt(index)).GetOwnerName(), ((TarEntryHeader)items.ReadAt(index)).IsSpecialType(), ((TarEntryHeader)items.ReadAt(index)).GetModeBits(), ((TarEntryHeader)items.ReadAt(index)).IsComplete(), ((TarEntryHeader)items.ReadAt(index)).GetChecksumBytes());
						((TarEntryHeader)archive.Items.ReadAt(index)).SetHeaderOffset(((ZipEntry2)entry).GetCompressedSize());
					}
					// After an abort, the slot keeps its old entry and no offset is recorded for
					// it.
					if (!archive.IsAborted)
					{
						this.Entries[index] = (ZipEntry2)entry;
						offsets[index] = dataSize;
						dataSize += this.Entries[index].GetDataOffset();
						// Advances dataSize by the compressed length, the 30-byte local header
						// plus name and extra data, 20 more when GetIsEncrypted is set, and the
						// entry's GetLocalOffset and GetPasswordKeyLength values.
						dataSize += (long)(30 + this.EncodeName(this.Entries[index].GetEntryName()).Length + this.Entries[index].GetExtraData().Length + (this.Entries[index].GetIsEncrypted() ? 20 : 0));
						dataSize += ((ZipEntry2)entry).GetLocalOffset();
						dataSize += ((ZipEntry2)entry).GetPasswordKeyLength();
					}
				}
				index++;
			}
			int directorySize = 0;
			for (int i = 0; i < this.Entries.Length; i++)
			{
				ZipEntry2 entry = this.Entries[i];
				int zip64Size = 0;
				int method = entry.GetEffectiveCompression();
				this.WriteInt(33639248, writer);
				// Writes the value from GetEffectiveLevel as both the version-made-by and the
				// version-needed field.
				this.WriteShort(entry.GetEffectiveLevel(), writer);
				this.WriteShort(entry.GetEffectiveLevel(), writer);
				this.WriteShort(this.GetEntryFlags(entry), writer);
				this.WriteShort((short)method, writer);
				this.WriteInt(entry.GetDosDateTime(), writer);
				this.WriteInt((int)entry.GetCompressedSize(), writer);
				long compressedSize = entry.GetDataOffset();
				if (compressedSize > ZipFormat.Zip32Maximum)
				{
					this.WriteInt(-1, writer);
					zip64Size += 8;
				}
				else
				{
					this.WriteInt((int)compressedSize, writer);
				}
				long uncompressedSize = entry.GetUncompressedSize();
				if (uncompressedSize > ZipFormat.Zip32Maximum)
				{
					this.WriteInt(-1, writer);
					zip64Size += 8;
				}
				else
				{
					this.WriteInt((int)uncompressedSize, writer);
				}
				if (offsets[i] > ZipFormat.Zip32Maximum)
				{
					zip64Size += 8;
				}
				if (zip64Size > 0)
				{
					zip64Size += 4;
				}
				byte[] nameBytes = this.EncodeName(entry.GetEntryName());
				this.WriteShort(nameBytes.Length, writer);
				byte[] extra = entry.GetExtraData();
				this.WriteShort(extra.Length + zip64Size, writer);
				byte[] commentBytes = this.EncodeName(entry.GetComment());
				this.WriteShort(commentBytes.Length, writer);
				this.WriteShort(0, writer);
				this.WriteShort(entry.GetIsZip64() ? 1 : 0, writer);
				// A name ending in "/" must have bit 16 set in the external attributes, which
				// GetGeneralFlags holds.
				if (AuthenticatedAesStream.CheckSuffix<string, string>(entry.GetEntryName(), "/", 46, 17) && (entry.GetGeneralFlags() & 16) == 0)
				{
					throw new IOException("Mismatch in directory attribute.");
				}
				this.WriteInt(entry.GetGeneralFlags(), writer);
				if (offsets[i] > ZipFormat.Zip32Maximum)
				{
					this.WriteInt(-1, writer);
				}
				else
				{
					this.WriteInt((int)offsets[i], writer);
				}
				writer.A(nameBytes, 0, nameBytes.Length);
				// The old header is walked only to move ArchiveStream past it, so the stream
				// reaches the end records when the loop finishes.
				long headerStart = this.ArchiveStream.GetPosition();
				this.ArchiveStream.SetPosition(headerStart + 28L);
				int nameLength = this.ReadShort();
				this.ArchiveStream.SetPosition(headerStart + 32L);
				int commentLength = this.ReadShort();
				this.ArchiveStream.SetPosition(headerStart + 30L);
				int extraLength = this.ReadShort();
				this.ArchiveStream.SetPosition(headerStart + 42L);
				this.ArchiveStream.Skip(4);
				this.ArchiveStream.Skip(nameLength);
				if (zip64Size > 0)
				{
					this.WriteLittleEndian(writer, 1L, 2);
					this.WriteLittleEndian(writer, (long)(zip64Size - 4), 2);
					if (this.Entries[i].GetUncompressedSize() > ZipFormat.Zip32Maximum)
					{
						this.WriteLittleEndian(writer, this.Entries[i].GetUncompressedSize(), 8);
					}
					if (this.Entries[i].GetDataOffset() > ZipFormat.Zip32Maximum)
					{
						this.WriteLittleEndian(writer, this.Entries[i].GetDataOffset(), 8);
					}
					if (offsets[i] > ZipFormat.Zip32Maximum)
					{
						this.WriteLittleEndian(writer, offsets[i], 8);
					}
				}
				writer.u(this.Entries[i].GetExtraData());
				this.ArchiveStream.Skip(extraLength);
				this.ArchiveStream.Skip(commentLength);
				writer.u(commentBytes);
				directorySize += 46 + nameBytes.Length + commentBytes.Length + this.Entries[i].GetExtraData().Length + zip64Size;
			}
			if (this.ForceZip64)
			{
				this.CopyBytes(this.ArchiveStream, writer, 24L, null);
				this.WriteLittleEndian(writer, (long)entryCount, 8);
				this.WriteLittleEndian(writer, (long)entryCount, 8);
				this.WriteLittleEndian(writer, (long)directorySize, 8);
				this.WriteLittleEndian(writer, dataSize, 8);
				this.ArchiveStream.Skip(32);
				this.CopyBytes(this.ArchiveStream, writer, 8L, null);
				this.WriteLittleEndian(writer, dataSize + (long)directorySize, 8);
				this.ArchiveStream.Skip(8);
				this.CopyBytes(this.ArchiveStream, writer, 4L, null);
			}
			this.CopyBytes(this.ArchiveStream, writer, 8L, null);
			int shortCount = entryCount;
			if (shortCount > 65534)
			{
				shortCount = 65535;
			}
			for (int k = 0; k < 2; k++)
			{
				this.WriteLittleEndian(writer, (long)shortCount, 2);
			}
			this.WriteLittleEndian(writer, (long)directorySize, 4);
			if (this.ForceZip64)
			{
				this.WriteLittleEndian(writer, -1L, 4);
			}
			else
			{
				this.WriteLittleEndian(writer, dataSize, 4);
			}
			this.ArchiveStream.Skip(12);
			this.CopyBytes(this.ArchiveStream, writer, -1L, null);
			writer.y();
			this.ArchiveStream.Flush();
			FileItem target = new FileItem(this.FilePath);
			bool copy = archive.GetThreadCulture();
			if (!(copy || target.TryRemove()))
			{
				throw new IOException(StringFormatter.FormatMessage<string, string, string>("Unable to overwrite file ", this.FilePath, ".", 'ŝ', 369));
			}
			this.ReplaceFile(tempFile, target, copy);
			this.ArchiveStream = new DataSource(target, "r");
			this.ReadCentralDirectory();
		}

		private void CopyEntryInfo(EntryInfo info, ZipEntry2 entry)
		{
			// Uses the same slot mapping as ReadCentralDirectory, so the header offset supplies
			// the CRC and GetDataOffset supplies the compressed size.
			entry.SetCompressedSize(info.GetHeaderOffset());
			entry.SetUncompressedSize(info.GetResolvedSize());
			entry.SetDataOffset(info.GetDataOffset());
			entry.SetLastModified(PathUtil.s(info.GetHeaderSize()));
			entry.SetEntryName(info.GetEntryName());
			entry.SetGeneralFlags(info.GetFrameworkName());
			entry.SetComment(info.GetHeaderMagic());
			entry.SetVersionNeeded(info.GetModeBits());
			entry.SetEncryptionStrengthValue(info.GetTypeFlag());
		}

		private void ReplaceFile(FileItem source, FileItem target, bool copy)
		{
			// The copy path copies the temporary file over the target and then deletes it;
			// otherwise TryCopyTo is used on a target that was already removed.
			if (copy)
			{
				StreamFileHelper.CopyFile<string, string>(source.GetPathOrDefault(), target.GetPathOrDefault(), true, 750, 661);
				MelmeTro.help.odata.CalviLia_p_ProxySSLType_rst.DeleteFile<string>(source.GetPathOrDefault(), 807, 805);
			}
			else
			{
				source.TryCopyTo(target);
			}
		}

		private int GetEntryFlags(ZipEntry2 entry)
		{
			int flags;
			// -1 means no flags were recorded, in which case the flags are rebuilt from the
			// encryption bit alone.
			if (entry.GetExternalAttributes() != -1)
			{
				flags = entry.GetExternalAttributes();
			}
			else
			{
				int value = 0;
				if (entry.GetIsStrong())
				{
					value |= 1;
				}
				flags = value;
			}
			return flags;
		}

		protected internal void WriteShort(int value, FileAccessor writer)
		{
			// Writes the low byte first; anything above 16 bits is dropped.
			writer.u((int)((byte)value));
			writer.u((int)((byte)(value >> 8)));
		}

		protected internal void WriteInt(int value, FileAccessor writer)
		{
			this.WriteShort(value, writer);
			this.WriteShort(value >> 16, writer);
		}

		protected internal void WriteLong(long value, FileAccessor writer)
		{
			this.WriteInt((int)value, writer);
			this.WriteInt((int)(value >> 32), writer);
		}

		private byte[] EncodeName(string text)
		{
			byte[] bytes;
			try
			{
				// Encoding failures are turned into an IOException that names the configured
				// encoding.
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.EncodingName, "", 890, 775))
				{
					bytes = PemEncodingHelper.EncodeDefault(text);
				}
				else
				{
					bytes = PemEncodingHelper.EncodeWithCharset(text, this.EncodingName);
				}
			}
			catch (MimeCodecException)
			{
				throw new IOException(StringFormatter.FormatMessage<string, string, string>("Invalid encoding ", this.EncodingName, ".", 'Ĳ', 286));
			}
			return bytes;
		}

		/// <summary>Gets a stream used to read an entry from the zip file.</summary>
		/// <param name="index">
		/// The index of the archive entry.
		/// </param>
		public OutputStream OpenEntry(int index)
		{
			// Layers three streams: a range reader limited to the compressed length at the data
			// start, an optional decryption stream, then a decompressor. The CRC held in
			// GetCompressedSize is passed to the decompressor for verification, except for AES
			// version two entries.
			if (this.Entries == null)
			{
				throw new MimeCodecException(199, "Zip file has closed");
			}
			ZipEntry2 entry = GetEntry(index);
			long dataStart = this.ReadLocalHeader(entry, index);
			int method = entry.GetCompressionMethod();
			object source = new RangeReadStream(this.ArchiveStream, dataStart, entry.GetDataOffset());
			if (entry.GetIsStrong())
			{
				// Error 105 is raised for encrypted entries when no password bytes were set.
				if (this.Password.Length == 0)
				{
					throw new MimeCodecException(105, "A password is required, but was not supplied.");
				}
				if (entry.IsAesEncrypted())
				{
					source = new AuthenticatedAesStream(source as OutputStream, this.Password, entry.GetEncryptionStrength(), (long)entry.GetDataOffset(), this.Decryptor);
				}
				else if (entry.IsLegacyEncrypted())
				{
					source = new AesDecryptStream2(source as OutputStream, this.Password, (long)entry.GetDataOffset());
				}
				else
				{
					source = new ZipCryptoReadStream(source as OutputStream, this.Password, entry.GetCompressedSize(), entry.GetDosDateTime());
				}
			}
			// The AES version two check decides whether the CRC is verified; methods 0, 8, 9, 98
			// and 12 each get a reader, and any other method throws error 199.
			bool checkCrc = !entry.IsAesVersionTwo();
			OutputStream result;
			switch (method)
			{
			case 0:
				result = new CrcVerifyStream(source as OutputStream, (int)(entry.GetCompressedSize() & 4294967295L), checkCrc);
				break;
			case 8:
				result = new InflaterStream(source as OutputStream, new Inflater(), 4096, (int)(entry.GetCompressedSize() & 4294967295L), checkCrc);
				break;
			case 9:
				result = new InflaterStream(source as OutputStream, (Inflater)new LargeWindowInflater(), 4096, (int)(entry.GetCompressedSize() & 4294967295L), checkCrc);
				break;
			case 98:
				result = new InflaterStream(source as OutputStream, (Inflater)new Deflate64Decoder((long)entry.GetDataOffset()), 4096, (int)(entry.GetCompressedSize() & 4294967295L), checkCrc);
				break;
			case 12:
				result = new DeflateDecodeStream(source as OutputStream, new DeflateDecoder(), 4096, (int)(entry.GetCompressedSize() & 4294967295L), checkCrc);
				break;
			default:
				throw new MimeCodecException(199, "Unsupported compression method");
			}
			return result;
		}

		/// <summary>
		/// <para>Flushes and closes all streams opened to read from this file.</para>
		/// </summary>
		public virtual void Close()
		{
			// No flush happens while an update is in progress; clearing Entries makes later
			// OpenEntry calls fail.
			if (!this.providerState.IsReady)
			{
				this.ArchiveStream.Flush();
			}
			this.Entries = null;
		}

		/// <summary>Prepares for updating the archive by releasing the stream and recording the file's last write time.</summary>
		public void BeginUpdate()
		{
			this.ArchiveStream.Flush();
			bool ready = true;
			this.providerState.IsReady = ready;
			// Stream-backed and buffer-backed archives have no file to timestamp, so only the flag
			// is set for them.
			if (!this.ArchiveStream.IsRandomAccess())
			{
				return;
			}
			this.lastWriteTicks = new FileItem(this.FilePath).GetLastWriteTicks();
		}

		/// <summary>
		/// <para>End a write transaction. This releases the lock on the stream.</para>
		/// </summary>
		public void EndUpdate()
		{
			if (this.providerState.IsReady)
			{
				bool ready = false;
				this.providerState.IsReady = ready;
			}
			else
			{
				this.ArchiveStream.Flush();
			}
			// Zeroing the ticks means a later Refresh sees a difference and rereads the directory.
			this.lastWriteTicks = 0L;
		}

		/// <summary>
		/// <para>Reopens the archive file and reloads the central directory if the file was modified since BeginUpdate was called.</para>
		/// </summary>
		public void Refresh()
		{
			// For file-backed archives, this always reopens the file, but rereads the directory
			// only when the last-write ticks differ from those recorded by BeginUpdate.
			if (!this.ArchiveStream.IsRandomAccess())
			{
				return;
			}

			bool ready = false;
			this.providerState.IsReady = ready;
			FileItem file = new FileItem(this.FilePath);
			this.ArchiveStream = new DataSource(file, "r");
			if (this.lastWriteTicks != new FileItem(this.FilePath).GetLastWriteTicks())
			{
				this.Entries = null;
				try
				{
					this.ReadCentralDirectory();
				}
				catch (IOException ex)
				{
					this.ArchiveStream.Flush();
					throw ex;
				}
			}
		}

		/// <summary>
		/// <para>Returns whether or not the Zip has been edited since BeginUpdate has been called. Returns false for all non-file based Zips.</para>
		/// </summary>
		public bool IsModified()
		{
			bool result;
			// Only file-backed archives can be compared by timestamp; all others report false.
			if (!this.ArchiveStream.IsRandomAccess())
			{
				result = false;
			}
			else
			{
				result = (this.lastWriteTicks != new FileItem(this.FilePath).GetLastWriteTicks());
			}
			return result;
		}

		/// <summary>
		/// 4294967295, the largest value a 32-bit Zip field can hold.
		/// </summary>
		internal static long MaxUInt32 = (long)uint.MaxValue;
	}
}
