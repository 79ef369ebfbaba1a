using System;
using System.IO;
using CHTTPContextWrapper = nsoftware.core.CHTTPContextWrapper;
namespace Asn1Codec
{
	
	/// <summary> Represents an archive containing zip entries.</summary>
	internal partial class ZipArchive
	{
		/// <summary> True if this object represents a Zip64 archive.</summary>
		protected internal bool UseZip64 = false;
		
		/// <summary> True to skip the disk and version checks of the Zip64 directory.</summary>
		private bool lenient = false;
		
		/// <summary> Key data shared by AES encrypted entries.</summary>
		internal KeyHeader CryptoState = null;
		
		/// <summary> The source of the archive bytes.</summary>
		internal DataSource ArchiveStream;
		
		/// <summary> The in-memory list of zip entry objects.</summary>
		internal ZipEntry[] Entries = null;
		
		/// <summary> The position of the central directory in the zip file.</summary>
		internal long CentralDirOffset;
		
		/// <summary> The encoding of zip entry names. An empty value selects
		/// the default encoding.
		/// </summary>
		internal string EncodingName;
		
		/// <summary> The embedded zip file comment.</summary>
		internal string Comment;
		
		/// <summary> The name of the zip file on disk.</summary>
		internal string FileName;
		
		private bool temporaryFile = false;
		
		/// <summary> The zip file password.</summary>
		protected internal byte[] Password;
		
		/// <summary> The number of central directory entries reported in the EOCD.</summary>
		public int EntryCount = - 1;
		
		/// <summary> Receives recoverable errors and decides whether to go on.</summary>
		private IBatchWriter batchWriter;
		
		/// <summary> The extra data buffer between calls to ExtractZip64Extra and
		/// the code that parses its result.
		/// </summary>
		internal byte[] ExtraField = null;
		
		/// <summary> Buffer used when copying raw bytes between files.</summary>
		private byte[] copyBuffer;
		
		private bool streamReleased = false;
		
		public virtual void  SetPassword(byte[] password)
		{
			Password = password;
		}

		public ZipArchive(IBatchWriter writer)
		{
			eqs = new Block8KeyedTransform.PlaceholderK();
			UseZip64 = false;
			lenient = false;
			CryptoState = null;
			CentralDirOffset = 0;
			EncodingName = "";
			Comment = "";
			FileName = "";
			temporaryFile = false;
			Password = new byte[0];
			EntryCount = - 1;
			ExtraField = null;
			eqs.T = 0L;
			streamReleased = false;
			batchWriter = writer;
		}
		
		public ZipArchive(System.String fileName, System.String encoding, IBatchWriter writer, bool lenientParsing):this(writer)
		{
			lenient = lenientParsing;
			EncodingName = encoding;
			FileName = fileName;
			ByteEncoder file = new ByteEncoder(fileName);
			if (file.A > Zip64Threshold)
			{
				UseZip64 = true;
			}
			ArchiveStream = new DataSource(file, "r");
			try
			{
				ReadCentralDirectory();
			}
			catch (Exception)
			{
				ArchiveStream.Flush();
				throw;
			}
		}
		
		public ZipArchive(byte[] data, System.String encoding, IBatchWriter writer, bool lenientParsing):this(writer)
		{
			lenient = lenientParsing;
			EncodingName = encoding;
			FileName = "";
			ArchiveStream = new DataSource(data);
			ReadCentralDirectory();
		}
		
		public ZipArchive(BufferedStreamBase stream, System.String encoding, IBatchWriter writer, bool lenientParsing):this(writer)
		{
			lenient = lenientParsing;
			EncodingName = encoding;
			FileName = "";
			ArchiveStream = new DataSource(stream);
			ReadCentralDirectory();
		}
		
		public void  SetTemporaryFile(bool value)
		{
			temporaryFile = value;
		}
		
		// lowest level method to read little endian values from a byte array
		private static long ReadLittleEndian(byte[] data, int offset, int count)
		{
			long value;
			if (offset > data.Length - (count - 1))
			{
				throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
			}
			value = 0;
			for (int index = count - 1; index >= 0; index--)
			{
				value = (value << 8) | (data[offset + index] & 0xff);
			}
			long result = value;
			return result;
		}
		
		
		public static int ReadUInt16(byte[] data, int offset)
		{
			int value = (int) (ReadLittleEndian(data, offset, 2));
			return value;
		}
		
		
		public static int ReadInt32(byte[] data, int offset)
		{
			int value = (int) (ReadLittleEndian(data, offset, 4));
			return value;
		}
		
		
		public static long ReadInt64(byte[] data, int offset)
		{
			long value = ReadLittleEndian(data, offset, 8);
			return value;
		}
		
		/// <summary> Next byte value from the archive.</summary>
		internal int ReadByte()
		{
			int value = (ArchiveStream.ReadNextByte() & 0xFF);
			return value;
		}
		
		/// <summary> Next two bytes are a little endian/intel int in the archive.</summary>
		/// <returns> The value read.
		/// </returns>
		internal int ReadWord()
		{
			int value = ReadByte() | (ReadByte() << 8);
			return value;
		}
		
		/// <summary> Next four bytes are a little endian/intel int in the archive.</summary>
		/// <returns> The value read.
		/// </returns>
		internal int ReadUInt32()
		{
			int value = ReadWord() | (ReadWord() << 16);
			return value;
		}
		
		/// <summary> Next eight bytes are a little endian/intel long in the archive.</summary>
		/// <returns> The value read.
		/// </returns>
		internal long ReadUInt64()
		{
			long value = (this.ReadUInt32() & 0xFFFFFFFFL) | ((this.ReadUInt32() & 0xFFFFFFFFL) << 32);
			return value;
		}
		
		/// <summary> Read a string of specified length from the archive
		/// using the configured encoding for decoding.
		/// </summary>
		/// <param name="length">bytes in the string
		/// </param>
		/// <returns> decoded string
		/// </returns>
		internal System.String ReadString(int length)
		{
			byte[] buffer = new byte[length];
			ArchiveStream.ReadBlock(buffer, 0, buffer.Length);
			System.String text = EncodingName == "" ? (TextCodec3.DecodeDefaultText(buffer)) : (TextCodec3.fh(buffer, EncodingName));
			return text;
		}
		
		// -------------------------------------------------------------------
		// Zip64 support
		// Central directory:
		//
		// ZIP64 end of central directory record	56 bytes	(optional)
		// ZIP64 end of central directory locator	20 bytes	(optional)
		// End of central directory record			22 bytes	(required)
		//
		/// <summary> Parses the zip64 end of central directory record.</summary>
		/// <exception cref="IOException">if an unexpected value or end of stream is found.
		/// </exception>
		internal void LoadZip64Directory(long endRecordPosition)
		{
			// Scans backward one byte at a time for the Zip64 locator signature, starting 20 bytes
			// before the end record because the locator is 20 bytes long and sits directly before
			// it.
			long position = endRecordPosition - 20L + 1;
			do
			{
				position--;
				// Stops once the search window goes past 65557 bytes from the end, which is 22
				// bytes of end record plus the largest 16-bit comment length of 65535.
				if ((position < 0) || (ArchiveStream.Length - position > 65557L))
				{
					throw new PgpException(101, "The central directory was not found.");
				}
				ArchiveStream.Seek(position);
			}
			while (this.ReadUInt32() != 0x07064b50);
			if (this.ReadUInt32() != 0)
			{
				throw new PgpException(101, "Archives spanning multiple disks are not supported.");
			}
			// The locator holds the absolute position of the Zip64 end record, and the next field
			// is the total disk count, which must be 1 unless parsing is lenient.
			long recordOffset = ReadUInt64();
			if (!lenient && this.ReadUInt32() != 1)
			{
				throw new PgpException(101, "Archives spanning multiple disks are not supported.");
			}
			ArchiveStream.Seek(recordOffset);
			int signature = this.ReadUInt32();
			if (signature != 0x06064b50)
			{
				throw new PgpException(101, "The Zip64 central directory was not found.");
			}
			// Skips the record size and the version-made-by field. Only the version needed is
			// checked.
			ReadUInt64();
			ReadWord();
			int versionNeeded = ReadWord();
			if (!lenient && versionNeeded > 45)
			{
				throw new PgpException(101, "The archive was created using an unsupported version of Zip.");
			}
			long diskNumber = ReadUInt64();
			if (diskNumber != 0)
			{
				throw new PgpException(101, "Archives spanning multiple disks are not supported.");
			}
			long entriesOnDisk = ReadUInt64();
			long totalEntries = ReadUInt64();
			// Every central directory header takes at least 46 bytes, so a count above Length / 46
			// cannot fit in the file. For example, a 4600 byte file can hold at most 100 entries.
			if (totalEntries < 0 || totalEntries > ArchiveStream.Length / 46L)
			{
				throw new PgpException(101, "Invalid number of entries in the Zip64 central directory.");
			}
			// The cast to int keeps the value because the bound above limits it to Length / 46.
			EntryCount = (int) totalEntries;
			// Skips the central directory size. Only the count and the start offset are kept.
			ReadUInt64();
			CentralDirOffset = ReadUInt64();
		}

		/// <summary> Finds the zip64 extra data in the ExtraField byte array and
		/// removes it from there.
		/// </summary>
		/// <exception cref="PgpException">if the extra data is malformed.
		/// </exception>
		private byte[] ExtractZip64Extra()
		{
			byte[] data = FindExtraData(ExtraField, 1, true);
			return data;
		}
		
		/// <summary> Finds the extra data block with the given header id.</summary>
		/// <param name="data">the extra data of an entry
		/// </param>
		/// <param name="headerId">the id of the block to find
		/// </param>
		/// <param name="remove">true to remove the block from the data, storing
		/// the rest in ExtraField
		/// </param>
		/// <exception cref="PgpException">if the extra data is malformed
		/// </exception>
		private byte[] FindExtraData(byte[] data, int headerId, bool remove)
		{
			// An empty extra field is valid and means there is no block. Any other length shorter
			// than one 4-byte header is malformed.
			if (data.Length == 0)
			{
				return new byte[0];
			}
			if (data.Length < 4)
			{
				throw new PgpException(101, "Invalid format for extra data.");
			}
			int offset = 0;
			while (true)
			{
				// Reaching the end exactly means the id was not found. A block size that runs past
				// the end is caught by the next check instead.
				if (offset == data.Length)
				{
					return new byte[0];
				}
				if (data.Length < offset + 4)
				{
					throw new PgpException(101, "Invalid format for extra data.");
				}
				int id = ReadUInt16(data, offset);
				int size = ReadUInt16(data, offset + 2);
				if (id != headerId)
				{
					// Each block is a 2-byte id, a 2-byte size and then size bytes of data. For
					// example, id 1 with size 16 moves the offset forward by 20.
					offset += 4 + size;
				}
				else
				{
					byte[] found = new byte[size];
					if (offset + 4 + size > data.Length)
					{
						throw new PgpException(101, "Unexpected end to extra data.");
					}
					ArrayCopier.F(data, offset + 4, found, 0, found.Length);
					if (remove == false)
					{
						return found;
					}
					// Rebuilds ExtraField without the matched block and its 4-byte header. The
					// bytes before it and the bytes after it are joined together.
					ExtraField = new byte[data.Length - (found.Length + 4)];
					ArrayCopier.F(data, 0, ExtraField, 0, offset);
					ArrayCopier.F(data, offset + 4 + found.Length, ExtraField, offset, ExtraField.Length - offset);
					return found;
				}
			}
		}
		
		/// <summary> Updates the size and offset values of the given zip entry
		/// from its zip64 extra data.
		/// </summary>
		/// <param name="entry">a zip entry
		/// </param>
		private void ApplyZip64Extra(ZipEntry entry)
		{
			// ExtractZip64Extra works on the shared ExtraField buffer. The entry takes back the
			// remaining bytes so the Zip64 block is not stored twice.
			ExtraField = entry.GetExtraField();
			byte[] zip64 = ExtractZip64Extra();
			entry.SetExtraField(ExtraField);
			if (zip64.Length > 0)
			{
				entry.SetUseZip64(true);
			}
			// Zip64 values are stored only for the fields whose 32-bit slot holds 0xFFFFFFFF, and
			// in this order. The offset grows only for fields that are present, so a missing field
			// does not shift the ones after it.
			int offset = 0;
			if (entry.GetOffset() == 0xFFFFFFFFL)
			{
				entry.SetOffset(ReadInt64(zip64, offset));
				offset += 8;
			}
			if (entry.GetLocalHeaderOffset() == 0xFFFFFFFFL)
			{
				entry.SetLocalHeaderOffset(ReadInt64(zip64, offset));
				offset += 8;
			}
			if (entry.GetUncompressedSize() == 0xFFFFFFFFL)
			{
				entry.SetUncompressedSize(ReadInt64(zip64, offset));
				offset += 8;
			}
		}
		
		/// <summary> Finds the zip64 extra data in the extraData byte array and returns a
		/// zip entry object with the size values.
		/// </summary>
		/// <param name="extraData">local extra zip data
		/// </param>
		/// <exception cref="PgpException">if the extra data has an unexpected length.
		/// </exception>
		private ZipEntry ParseLocalZip64Extra(byte[] extraData)
		{
			ZipEntry entry = new ZipEntry("dummy");
			ExtraField = extraData;
			byte[] zip64 = ExtractZip64Extra();
			int offset = 0;
			// Local Zip64 extra data must hold exactly two 8-byte values, uncompressed then
			// compressed size. Any other length is rejected below.
			entry.SetOffset(ReadInt64(zip64, offset));
			offset += 8;
			entry.SetLocalHeaderOffset(ReadInt64(zip64, offset));
			offset += 8;
			if (offset != zip64.Length)
			{
				throw new PgpException(101, "Invalid Zip64 Local Extra Data Header. [" + offset + "]");
			}
			return entry;
		}
		
		/// <summary> Searches backwards for a central directory header.</summary>
		/// <param name="position">the position to start searching at
		/// </param>
		/// <returns> the position of the header, or -1 if none was found
		/// </returns>
		internal long FindLastCentralHeader(long position)
		{
			// Scans backward byte by byte down to position 0. This can be slow on large files, but
			// it runs only once, as a recovery step.
			while (position >= 0)
			{
				ArchiveStream.Seek(position);
				if (this.ReadUInt32() == 0x02014b50)
				{
					return position;
				}
				position--;
			}
			return -1;
		}
		
		/// <summary> Locates the start of the given local file zip header.</summary>
		/// <param name="entryIndex">the index of the header
		/// </param>
		/// <returns> the position of the header, or -1 if not found
		/// </returns>
		internal long FindLocalHeader(int entryIndex)
		{
			// The scan is limited to the current stream position, which is the central directory
			// header being read, so it only finds local headers that come before it.
			long limit = ArchiveStream.GetPosition();
			int found = - 1;
			long position = 0;
			while (position < limit - 4)
			{
				ArchiveStream.Seek(position);
				if (this.ReadUInt32() == 0x04034b50)
				{
					// Counts local header signatures from the start of the file, so the match for
					// index n is the n-th signature found. Signature bytes inside compressed data
					// would shift the count.
					found++;
					if (found == entryIndex)
					{
						return position;
					}
					position += 4;
				}
				position++;
			}
			return -1;
		}
		
		/// <summary> Locates and reads the central directory.</summary>
		/// <exception cref="IOException">if the central directory cannot be located.
		/// </exception>
		internal void ReadCentralDirectory()
		{
			// The end record is at least 22 bytes long, so the search starts there and goes
			// backward over any trailing comment.
			long position = ArchiveStream.Length - 22L;
			do
			{
				if ((position < 0) || (ArchiveStream.Length - position > 65557L))
				{
					throw new PgpException(101, "The central directory was not found.");
				}
				ArchiveStream.Seek(position--);
			}
			while (this.ReadUInt32() != 0x06054b50);
			// The loop leaves the stream just after the signature, so moving back 4 gives the
			// start of the end record.
			long endRecord = ArchiveStream.GetPosition() - 4L;
			if (ReadWord() != 0)
			{
				throw new PgpException(101, "Archives spanning multiple disks are not supported.");
			}
			ArchiveStream.Seek(endRecord + 10);
			EntryCount = ReadWord();
			ArchiveStream.Seek(endRecord + 16);
			CentralDirOffset = this.ReadUInt32() & 0xFFFFFFFFL;
			// A saturated 32-bit offset or 16-bit count is the Zip64 marker, so the real values
			// come from the Zip64 record.
			if (CentralDirOffset == 0xFFFFFFFFL || EntryCount == 0xFFFF)
			{
				UseZip64 = true;
				LoadZip64Directory(endRecord);
			}
			// Offset 20 holds the comment length whether or not the Zip64 path moved the stream.
			ArchiveStream.Seek(endRecord + 20);
			int commentLength = ReadWord();
			if (commentLength > 0)
			{
				Comment = ReadString(commentLength);
			}
			ArchiveStream.Seek(CentralDirOffset);
			Entries = new ZipEntry[EntryCount];
			bool recovered = false;
			for (int index = 0; index < EntryCount; index++)
			{
				long headerStart = ArchiveStream.GetPosition();
				if (this.ReadUInt32() != 0x02014b50)
				{
					// Only one recovery attempt is made. It searches back from where the
					// end-record search stopped for the last central header and restarts this
					// entry there.
					if (!recovered)
					{
						recovered = true;
						long found = FindLastCentralHeader(position);
						if (found >= 0)
						{
							CentralDirOffset = found;
							ArchiveStream.Seek(CentralDirOffset);
							// Moving the index back makes the continue retry the same slot at the
							// new directory position.
							index--;
							continue;
						}
					}
					throw new PgpException(101, "Wrong central directory signature.");
				}
				// Fields are read at fixed offsets from the header start so that reading the
				// signature does not affect their alignment.
				ArchiveStream.Seek(headerStart + 6);
				int versionNeeded = ReadWord();
				ArchiveStream.Seek(headerStart + 8);
				int flags = ReadWord();
				bool encrypted = (flags & 0x1) == 1;
				int method = ReadWord();
				int dosTime = this.ReadUInt32();
				int crc = this.ReadUInt32();
				long compressedSize = this.ReadUInt32() & 0xFFFFFFFFL;
				long uncompressedSize = this.ReadUInt32() & 0xFFFFFFFFL;
				int nameLength = ReadWord();
				int extraLength = ReadWord();
				int entryCommentLength = ReadWord();
				ReadWord();
				ReadWord();
				int externalAttributes = this.ReadUInt32();
				ArchiveStream.Seek(headerStart + 42);
				long localOffset = this.ReadUInt32() & 0xFFFFFFFFL;
				if (localOffset == 0xFFFFFFFFL || compressedSize == 0xFFFFFFFFL || uncompressedSize == 0xFFFFFFFFL)
				{
					UseZip64 = true;
				}
				// A zero local offset is normal for the first entry. For later entries, or after a
				// recovery, the code instead searches for the local header by counting signatures.
				if (localOffset == 0 && (recovered || index > 0))
				{
					long current = ArchiveStream.GetPosition();
					long located = FindLocalHeader(index);
					if (located >= 0)
					{
						localOffset = located;
					}
					ArchiveStream.Seek(current);
				}
				System.String name = ReadString(nameLength);
				ZipEntry entry = new ZipEntry(name);
				if (method != 99)
				{
					entry.SetCompressionMethod(method);
				}
				else
				{
					entry.SetEncryptionEnabled(true);
				}
				// ZipEntry setters are used under other names here. This call stores the CRC,
				// SetOffset stores the uncompressed size, SetLocalHeaderOffset stores the
				// compressed size, SetUncompressedSize stores the local header offset,
				// SetSymbolicLink stores the encryption flag, and SetGeneralPurposeFlags stores
				// the external attributes. All readers in this class rely on this mapping.
				entry.SetCompressedSize(crc & 0xFFFFFFFFL);
				entry.SetOffset(uncompressedSize);
				entry.SetLocalHeaderOffset(compressedSize);
				entry.SetDosTime(dosTime);
				entry.SetSymbolicLink(encrypted);
				entry.SetVersionMadeBy(flags);
				entry.SetDefaultVersion(versionNeeded);
				entry.SetGeneralPurposeFlags(externalAttributes);
				entry.SetCrc(index);
				entry.SetUncompressedSize(localOffset);
				if (extraLength > 0)
				{
					byte[] extra = new byte[extraLength];
					ArchiveStream.ReadBlock(extra, 0, extraLength);
					entry.SetExtraField(extra);
					// The Zip64 extra data is applied only once the archive is known to be Zip64,
					// either from the end record or from this entry's own saturated fields.
					if (UseZip64)
					{
						ApplyZip64Extra(entry);
					}
					if ((flags & 64) != 0)
					{
						// Bit 6 of the flags marks strong encryption, whose data is in extra block
						// 0x0017.
						byte[] strongEncryption = FindExtraData(extra, 23, false);
						if (strongEncryption != null && strongEncryption.Length > 0)
						{
							entry.ReadExtraData(strongEncryption);
						}
					}
					if (entry.IsEncryptedMode())
					{
						// Block 0x9901 holds the AES settings. One shared KeyHeader is created for
						// the first AES entry found.
						byte[] aesExtra = FindExtraData(extra, 39169, false);
						entry.ReadAesExtraData(aesExtra);
						if (CryptoState == null)
						{
							CryptoState = new KeyHeader();
						}
					}
				}
				if (entryCommentLength > 0)
				{
					entry.SetComment(ReadString(entryCommentLength));
				}
				Entries[index] = entry;
			}
		}
		
		/// <summary> The method returns the zip entry instance at the given position.</summary>
		/// <param name="entryIndex">Index of the entry to retrieve
		/// </param>
		/// <returns> The zip entry.
		/// </returns>
		public ZipEntry GetEntry(int entryIndex)
		{
			ZipEntry entry = Entries[entryIndex];
			return entry;
		}
		
		protected internal void HandleError(bool canContinue, PgpException error, int entryIndex)
		{
			// The one-element array lets the writer change the continue decision. If it answers
			// false, the error is thrown.
			bool[] proceed = new bool[1];
			proceed[0] = canContinue;
			batchWriter.OnEntry(error.C(), 0, entryIndex, FileName, proceed);
			bool goOn = proceed[0];
			if (!goOn)
			{
				throw error;
			}
		}

		/// <summary> Checks the local header of the given entry against the central
		/// directory and returns the position of the entry data.
		/// </summary>
		private long VerifyLocalHeader(ZipEntry entry, int entryIndex)
		{
			// This is the local header offset, because of how the fields were mapped when the
			// central directory was read.
			long headerStart = entry.GetUncompressedSize();
			ArchiveStream.Seek(headerStart);
			if (this.ReadUInt32() != 0x04034b50)
			{
				HandleError(false, new PgpException(101, "Wrong local header signature"), entryIndex);
			}
			ArchiveStream.Seek(headerStart + 6);
			int flags = ReadWord();
			if (entry.IsSymbolicLink() != ((flags & 1) == 1))
			{
				HandleError(false, new PgpException(101, "Encryption bit mismatch"), entryIndex);
			}
			// Encryption flag, compression method and DOS time are checked in file order. Only a
			// time mismatch can be continued by default, and a local time of zero is not checked.
			if (entry.GetEffectiveCompressionMethod() != ReadWord())
			{
				HandleError(false, new PgpException(101, "Compression method mismatch"), entryIndex);
			}
			long dosTime = this.ReadUInt32();
			if (dosTime != 0 && entry.GetLastModifiedDosTime() != dosTime)
			{
				HandleError(true, new PgpException(101, "Dos time mismatch"), entryIndex);
			}
			ArchiveStream.Seek(headerStart + 26);
			int nameLength = ReadWord();
			int extraLength = ReadWord();
			long dataStart = headerStart + 30 + nameLength + extraLength;
			long size = 0;
			long compressed = 0;
			// Bit 3 means the sizes and CRC follow the data in a descriptor, so the header fields
			// are not compared.
			if ((flags & 8) == 8)
			{
				return dataStart;
			}
			ArchiveStream.Seek(headerStart + 14);
			// Offset 14 is the CRC, which is stored through GetCompressedSize.
			if (entry.GetCompressedSize() != (this.ReadUInt32() & 0xFFFFFFFFL))
			{
				HandleError(false, new PgpException(101, "CRC mismatch"), entryIndex);
			}
			long compressedField = this.ReadUInt32() & 0xFFFFFFFFL;
			long sizeField = this.ReadUInt32() & 0xFFFFFFFFL;
			if (compressedField != 0xFFFFFFFFL)
			{
				compressed = compressedField;
			}
			if (sizeField != 0xFFFFFFFFL)
			{
				size = sizeField;
			}
			// A saturated size means the real value is in the local Zip64 extra block. That block
			// stores uncompressed then compressed size, and it is read back through the same
			// swapped getters.
			if (compressedField == 0xFFFFFFFFL || sizeField == 0xFFFFFFFFL)
			{
				ArchiveStream.Seek(headerStart + 30 + nameLength);
				byte[] extra = new byte[extraLength];
				for (int index = 0 ; index < extraLength ; index++ )
					extra[index] = ArchiveStream.ReadNextByte();
				ZipEntry local = ParseLocalZip64Extra(extra);
				compressed = local.GetLocalHeaderOffset();
				size = local.GetOffset();
			}
			if (size != entry.GetOffset())
			{
				HandleError(false, new PgpException(101, "Decompressed size mismatch in local header"), entryIndex);
			}
			if (compressed != entry.GetLocalHeaderOffset())
			{
				HandleError(false, new PgpException(101, "Ccompressed size mismatch in local header"), entryIndex);
			}
			return dataStart;
		}

		private void WriteLittleEndian(FileDataSink sink, long value, int count)
		{
			for (int index = 0; index < count; index++)
			{
				sink.Write((int) (byte) (value >> (8 * index)));
			}
		}

		/// <summary> Copies raw bytes from the archive to the sink. A negative count
		/// copies up to the end of the archive.
		/// </summary>
		private void CopyBytes(DataSource source, FileDataSink sink, long count, ProgressReporter progress)
		{
			if (copyBuffer == null)
			{
				copyBuffer = new byte[2000];
			}
			long remaining = count;
			while (remaining != 0)
			{
				if (progress != null)
				{
					if (progress.N())
					{
						break;
					}
					progress.DE(0);
				}
				// A negative count means copy until the end. Each step reads at most 2000 bytes,
				// the size of the buffer.
				int chunk = (remaining > 2000 || remaining <= -1) ? 2000 : (int) remaining;
				int read = source.ReadBlock(copyBuffer, 0, chunk);
				sink.WriteRange(copyBuffer, 0, read);
				// A short read ends the copy even if bytes remain. When the count is negative,
				// reaching the end of the stream is the only way out.
				remaining = read == chunk ? remaining - chunk : 0;
			}
		}
		
		/// <summary> Rewrites the archive without the flagged entries.</summary>
		/// <param name="deleteEntries">a boolean array matching the entries of this
		/// zip file; a true value at position i removes the entry with index i.
		/// </param>
		/// <exception cref="IOException">if there is a problem rewriting the archive.
		/// </exception>
		public void  DeleteEntries(bool[] deleteEntries, ProgressReporter progress)
		{
			if (!ArchiveStream.HasRandomFile())
			{
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			ByteEncoder tempFile = (ByteEncoder) ByteEncoder.m("ipwz", "tmp");
			FileDataSink sink = new FileDataSink(tempFile);
			ArchiveStream.Seek(0);
			long[] newOffsets = new long[Entries.Length];
			long written = 0;
			int kept = 0;
			for (int index = 0; index < Entries.Length; index++)
			{
				//  first calculate the length of the entry in the zip file
				long length;
				// An entry's length runs up to the next local header. The last entry runs up to
				// the central directory. This assumes the local headers are in the same order as
				// the central directory.
				if (index == Entries.Length - 1)
				{
					length = CentralDirOffset - Entries[index].GetUncompressedSize();
				}
				else
				{
					length = (Entries[index + 1].GetUncompressedSize() - Entries[index].GetUncompressedSize());
				}
				if (!deleteEntries[index])
				{
					kept = kept + 1;
					this.CopyBytes(ArchiveStream, sink, length, progress);
					// If the copy was cancelled, the partial temporary file is closed and deleted,
					// and the archive is left unchanged.
					if (progress.N())
					{
						sink.Close();
						tempFile.V();
						return;
					}
					newOffsets[index] = written;
					written = written + length;
				}
				else
				{
					long toSkip = length;
					// SkipBytes takes an int, so long gaps are skipped in steps of one billion
					// bytes.
					int step = 1000000000;
					while (toSkip > step)
					{
						ArchiveStream.SkipBytes(step);
						toSkip = toSkip - step;
					}
					ArchiveStream.SkipBytes((int) toSkip);
				}
			}
			// now we are done with writing local files, we need to process
			// central directory
			int centralSize = 0;
			for (int index = 0; index < Entries.Length; index++)
			{
				// After the local data has been consumed, the stream is at the start of the
				// central directory, and each record is read from there in order.
				long recordStart = ArchiveStream.GetPosition();
				ArchiveStream.Seek(recordStart + 28);
				int nameLength = ReadWord();
				ArchiveStream.Seek(recordStart + 32);
				int commentLength = ReadWord();
				ArchiveStream.Seek(recordStart + 30);
				int extraLength = ReadWord();
				ArchiveStream.Seek(recordStart);
				if (deleteEntries[index])
				{
					ArchiveStream.SkipBytes(46);
					ArchiveStream.SkipBytes(nameLength + commentLength + extraLength);
				}
				else
				{
					// Each Zip64 value needs 8 bytes in the rebuilt extra block, plus 4 bytes for
					// its header. For example, a large offset alone gives 12 bytes.
					int zip64Size = 0;
					if (Entries[index].GetLocalHeaderOffset() > ZipConstants.MaxSizeLimit)
					{
						zip64Size += 8;
					}
					if (Entries[index].GetOffset() > ZipConstants.MaxSizeLimit)
					{
						zip64Size += 8;
					}
					if (newOffsets[index] > ZipConstants.MaxSizeLimit)
					{
						zip64Size += 8;
					}
					if (zip64Size > 0)
					{
						zip64Size += 4;
					}
					// Copies the 20 bytes before the size fields, writes the sizes, copies the
					// name length, writes the new extra length, then copies the next 10 bytes up
					// to the offset field, which is replaced with the new offset.
					CopyBytes(ArchiveStream, sink, 20, null);
					WriteLittleEndian(sink, Entries[index].GetLocalHeaderOffset() > ZipConstants.MaxSizeLimit ? -1L : Entries[index].GetLocalHeaderOffset(), 4);
					WriteLittleEndian(sink, Entries[index].GetOffset() > ZipConstants.MaxSizeLimit ? -1L : Entries[index].GetOffset(), 4);
					ArchiveStream.SkipBytes(8);
					CopyBytes(ArchiveStream, sink, 2, null);
					WriteLittleEndian(sink, (long) (zip64Size + Entries[index].GetExtraField().Length), 2);
					ArchiveStream.SkipBytes(2);
					CopyBytes(ArchiveStream, sink, 10, null);
					if (newOffsets[index] > ZipConstants.MaxSizeLimit)
					{
						WriteLittleEndian(sink, -1L, 4);
					}
					else
					{
						WriteLittleEndian(sink, newOffsets[index], 4);
					}
					ArchiveStream.SkipBytes(4);
					CopyBytes(ArchiveStream, sink, nameLength, null);
					if (zip64Size > 0)
					{
						WriteLittleEndian(sink, 1L, 2);
						WriteLittleEndian(sink, zip64Size - 4, 2);
						if (Entries[index].GetOffset() > ZipConstants.MaxSizeLimit)
						{
							WriteLittleEndian(sink, Entries[index].GetOffset(), 8);
						}
						if (Entries[index].GetLocalHeaderOffset() > ZipConstants.MaxSizeLimit)
						{
							WriteLittleEndian(sink, Entries[index].GetLocalHeaderOffset(), 8);
						}
						if (newOffsets[index] > ZipConstants.MaxSizeLimit)
						{
							WriteLittleEndian(sink, newOffsets[index], 8);
						}
					}
					sink.Write(Entries[index].GetExtraField());
					ArchiveStream.SkipBytes(extraLength);
					CopyBytes(ArchiveStream, sink, commentLength, null);
					centralSize = centralSize + (46 + nameLength + commentLength + Entries[index].GetExtraField().Length + zip64Size);
				}
			}
			if (UseZip64)
			{
				// Copies the first 24 bytes of the Zip64 end record, then writes the new counts,
				// directory size and offset, skipping the old ones. The locator's offset is then
				// set to written + centralSize, where the Zip64 end record now starts.
				CopyBytes(ArchiveStream, sink, 24, null);
				WriteLittleEndian(sink, kept, 8);
				WriteLittleEndian(sink, kept, 8);
				WriteLittleEndian(sink, centralSize, 8);
				WriteLittleEndian(sink, written, 8);
				ArchiveStream.SkipBytes(32);
				CopyBytes(ArchiveStream, sink, 8, null);
				WriteLittleEndian(sink, written + centralSize, 8);
				ArchiveStream.SkipBytes(8);
				CopyBytes(ArchiveStream, sink, 4, null);
			}
			CopyBytes(ArchiveStream, sink, 8, null);
			int entryCountField = kept;
			// Values above 0xFFFE are saturated to 0xFFFF so readers fall back to the Zip64 count.
			if (entryCountField > 0xFFFE)
			{
				entryCountField = 0xFFFF;
			}
			for (int index = 0; index < 2; index++)
			{
				WriteLittleEndian(sink, entryCountField, 2);
			}
			WriteLittleEndian(sink, centralSize, 4);
			if (UseZip64)
			{
				// In Zip64 mode the 32-bit directory offset is always written as 0xFFFFFFFF, so
				// readers take the offset from the Zip64 record.
				WriteLittleEndian(sink, -1L, 4);
			}
			else
			{
				WriteLittleEndian(sink, written, 4);
			}
			ArchiveStream.SkipBytes(12);
			// Copies the rest of the file, including the archive comment.
			CopyBytes(ArchiveStream, sink, -1L, null);
			sink.Close();
			ArchiveStream.Flush();
			// When S returns true, the temporary file is copied over the target. Otherwise the
			// target is deleted first and the temporary file is renamed onto it.
			bool keepTarget = progress.S();
			ByteEncoder target = new ByteEncoder(FileName);
			bool writable;
			if (!keepTarget)
			{
				writable = target.V();
			}
			else
			{
				writable = true;
			}
			if (!writable)
			{
				throw new System.IO.IOException("Unable to overwrite file " + FileName + ".");
			}
			ReplaceFile(tempFile, target, keepTarget);
			// The rewritten file is opened again and parsed, so Entries and offsets match what is
			// now on disk.
			ArchiveStream = new DataSource(target, "r");
			ReadCentralDirectory();
		}
		
		/// <summary> Rewrites the archive, replacing the flagged entries with the
		/// given new ones.
		/// </summary>
		public void UpdateEntries(bool[] replaceEntries, NamespaceList updates, ProgressReporter progress)
		{
			if (ArchiveStream.HasRandomFile() == false)
			{
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			ByteEncoder tempFile = (ByteEncoder) ByteEncoder.m("ipwz", "tmp");
			FileDataSink sink = new FileDataSink(tempFile);
			ArchiveStream.Seek(0);
			
			long[] newOffsets = new long[Entries.Length];
			long written = 0;
			int count = 0;
			for (int index = 0; index < Entries.Length; index++)
			{
				//  first calculate the length of the entry in the zip file
				long length;
				if (index == Entries.Length - 1)
				{
					length = CentralDirOffset - Entries[index].GetUncompressedSize();
				}
				else
				{
					length = Entries[index + 1].GetUncompressedSize() - Entries[index].GetUncompressedSize();
				}
				if (!replaceEntries[index])
				{
					count++;
					this.CopyBytes(ArchiveStream, sink, length, progress);
					if (progress.N())
					{
						sink.Close();
						tempFile.V();
						return;
					}
					newOffsets[index] = written;
					written += length;
				}
				else
				{
					// Replaced entries are also counted. Every entry stays in the archive, so the
					// count equals Entries.Length.
					count++;
					long toSkip = length;
					int step = 1000000000;
					while (toSkip > step)
					{
						ArchiveStream.SkipBytes(step);
						toSkip = toSkip - step;
					}
					ArchiveStream.SkipBytes((int) toSkip);
					ZipWriter writer = new ZipWriter(sink, progress.YS(), EncodingName);
					writer.SetBuffered(false);
					if (progress.dxb > ZipConstants.Zip64Threshold)
					{
						writer.SetZip64(true);
					}
					// A new entry count of 0xFFFE or more would not fit the 16-bit count field, so
					// Zip64 is forced.
					if (((ArchiveComponent) progress).entries.ItemCount() >= 0xFFFF - 1)
					{
						writer.SetZip64(true);
					}
					bool renamed = false;
					if (((TarEntry) updates.GetItemAt(index)).GetFullPath() != Entries[index].GetName())
					{
						renamed = true;
					}
					ZipEntry entry = null;
					if (!renamed)
					{
						// the existing data is copied and only the entry information changes
						EntryInfo info = (EntryInfo) updates.GetItemAt(index);
						entry = (ZipEntry) Entries[index].Clone();
						ApplyEntryInfo(info, entry);
						long headerStart = Entries[index].GetUncompressedSize();
						long dataLength = Entries[index].GetLocalHeaderOffset();
						// The data is assumed to end where the next local header starts. Its start
						// is therefore the gap length minus the compressed size.
						long dataStart = headerStart + length - dataLength;
						writer.PutEntry(entry);
						ArchiveStream.Seek(dataStart);
						this.CopyBytes(ArchiveStream, sink, dataLength, progress);
						writer.WriteDataDescriptor();
					}
					else
					{
						entry = (ZipEntry) progress.d(((TarEntry) updates.GetItemAt(index)).GetDnTag(), ((TarEntry) updates.GetItemAt(index)).GetFullPath(), ((TarEntry) updates.GetItemAt(index)).GetUid(), ((TarEntry) updates.GetItemAt(index)).GetLinkName(), ((TarEntry) updates.GetItemAt(index)).GetReadableSource(), TimeConverter.K(((TarEntry) updates.GetItemAt(index)).GetTag()), writer, ((TarEntry) updates.GetItemAt(index)).GetKind(), ((TarEntry) updates.GetItemAt(index)).GetGroupName(), ((TarEntry) updates.GetItemAt(index)).IsDirectory(), ((TarEntry) updates.GetItemAt(index)).GetTypeFlag(), ((TarEntry) updates.GetItemAt(index)).GetOsMajor(), ((TarEntry) updates.GetItemAt(index)).GetOwnerBytes());
						((TarEntry) ((ArchiveComponent) progress).entries.GetItemAt(index)).SetHeaderOffset(entry.GetCompressedSize());
					}
					if (!progress.J)
					{
						Entries[index] = entry;
						newOffsets[index] = written;
						written += entry.GetLocalHeaderOffset();
						// The local header is 30 bytes plus name and extra. The 20 bytes cover the
						// local Zip64 block, a 4-byte header and two 8-byte sizes.
						written += 30 + EncodeString(Entries[index].GetName()).Length + Entries[index].GetExtraField().Length + (Entries[index].GetUseZip64() ? 20 : 0);
						written += entry.GetUncompressedSize();
						written += entry.GetInternalFileAttributes();
					}
				}
			}
			int centralSize = 0;
			for (int index = 0; index < Entries.Length; index++)
			{
				ZipEntry current = Entries[index];
				int zip64Size = 0;
				int method = current.GetEffectiveCompressionMethod();
				// The central directory is written fresh from Entries, while the old records are
				// read only to move the source stream past them.
				WriteInt(0x02014b50, sink);
				WriteShort(current.GetVersionNeeded(), sink);
				WriteShort(current.GetVersionNeeded(), sink);
				WriteShort(ComputeVersionMadeBy(current), sink);
				WriteShort((int) (short) method, sink);
				WriteInt(current.GetLastModifiedDosTime(), sink);
				WriteInt((int) current.GetCompressedSize(), sink);
				long compressed = current.GetLocalHeaderOffset();
				if (compressed > ZipConstants.MaxSizeLimit)
				{
					WriteInt(-1, sink);
					zip64Size += 8;
				}
				else
				{
					WriteInt((int) compressed, sink);
				}
				long size = current.GetOffset();
				if (size > ZipConstants.MaxSizeLimit)
				{
					WriteInt(-1, sink);
					zip64Size += 8;
				}
				else
				{
					WriteInt((int) size, sink);
				}
				if (newOffsets[index] > ZipConstants.MaxSizeLimit)
				{
					zip64Size += 8;
				}
				if (zip64Size > 0)
				{
					zip64Size += 4; // account for tag and size fields
				}
				byte[] nameBytes = EncodeString(current.GetName());
				WriteShort(nameBytes.Length, sink);
				byte[] extra = current.GetExtraField();
				WriteShort(extra.Length + zip64Size, sink);
				byte[] commentBytes = EncodeString(current.GetComment());
				WriteShort(commentBytes.Length, sink);
				WriteShort(0, sink); // disk
				WriteShort(current.GetUsesUtf8() ? 1 : 0, sink); // internal
				// A name ending in "/" must have attribute bit 0x10, the DOS directory bit, in the
				// value stored as external attributes.
				if (current.GetName().EndsWith("/") && ((current.GetGeneralPurposeFlags() & 0x10) == 0))
				{
					throw new System.IO.IOException("Mismatch in directory attribute.");
				}
				WriteInt(current.GetGeneralPurposeFlags(), sink);
				if (newOffsets[index] > ZipConstants.MaxSizeLimit)
				{
					WriteInt(-1, sink);
				}
				else
				{
					WriteInt((int) newOffsets[index], sink);
				}
				sink.WriteRange(nameBytes, 0, nameBytes.Length);
				long recordStart = ArchiveStream.GetPosition();
				ArchiveStream.Seek(recordStart + 28);
				int nameLength = ReadWord();
				ArchiveStream.Seek(recordStart + 30);
				int extraLength = ReadWord();
				ArchiveStream.Seek(recordStart + 32);
				int oldCommentLength = ReadWord();
				ArchiveStream.Seek(recordStart + 42);
				ArchiveStream.SkipBytes(4);
				ArchiveStream.SkipBytes(nameLength);
				if (zip64Size > 0)
				{
					WriteLittleEndian(sink, 1L, 2);
					WriteLittleEndian(sink, zip64Size - 4, 2); // size for the follow data block
					if (Entries[index].GetOffset() > ZipConstants.MaxSizeLimit)
					{
						WriteLittleEndian(sink, Entries[index].GetOffset(), 8);
					}
					if (Entries[index].GetLocalHeaderOffset() > ZipConstants.MaxSizeLimit)
					{
						WriteLittleEndian(sink, Entries[index].GetLocalHeaderOffset(), 8);
					}
					if (newOffsets[index] > ZipConstants.MaxSizeLimit)
					{
						WriteLittleEndian(sink, newOffsets[index], 8);
					}
				}
				sink.Write(Entries[index].GetExtraField());
				ArchiveStream.SkipBytes(extraLength + oldCommentLength);
				sink.Write(commentBytes);
				centralSize += 46 + nameBytes.Length + commentBytes.Length + Entries[index].GetExtraField().Length + zip64Size;
			}

			if (UseZip64)
			{
				CopyBytes(ArchiveStream, sink, 24, null);
				WriteLittleEndian(sink, count, 8);
				WriteLittleEndian(sink, count, 8);
				WriteLittleEndian(sink, centralSize, 8);
				WriteLittleEndian(sink, written, 8);
	
				ArchiveStream.SkipBytes(32);
				CopyBytes(ArchiveStream, sink, 8, null);
				WriteLittleEndian(sink, (written + centralSize), 8);
				ArchiveStream.SkipBytes(8);
				CopyBytes(ArchiveStream, sink, 4, null);
			}
			CopyBytes(ArchiveStream, sink, 8, null);
			int entryCountField = count;
			if (entryCountField > 0xFFFE)
			{
				entryCountField = 0xFFFF;
			}
			for (int index = 0; index < 2; index++)
			{
				WriteLittleEndian(sink, entryCountField, 2);
			}

			WriteLittleEndian(sink, centralSize, 4);
			if (UseZip64)
			{
				WriteLittleEndian(sink, -1L, 4);
			}
			else
			{
				WriteLittleEndian(sink, written, 4);
			}
			ArchiveStream.SkipBytes(12);
			CopyBytes(ArchiveStream, sink, -1L, null);
			sink.Close();
			ArchiveStream.Flush();

			ByteEncoder target = new ByteEncoder(FileName);
			bool keepTarget = progress.S();
			bool writable = keepTarget || target.V();
			if (!writable)
			{
				throw new System.IO.IOException("Unable to overwrite file " + FileName + ".");
			}
			ReplaceFile(tempFile, target, keepTarget);
			ArchiveStream = new DataSource(target, "r");
			ReadCentralDirectory();
		}

		private void ApplyEntryInfo(EntryInfo info, ZipEntry entry)
		{
			entry.SetCompressedSize(info.H());
			entry.SetOffset(info.l());
			entry.SetLocalHeaderOffset(info.W());
			entry.SetLastModifiedTicks(TimeConverter.K(info.K()));
			entry.SetName(info.b());
			entry.SetGeneralPurposeFlags(info.m());
			entry.SetComment(info.Q());
			entry.SetCompressionLevel(info.t());
			entry.SetAesStrength(info.X());
		}
		
		/// <summary> Moves the temporary file over the archive file.</summary>
		/// <param name="source">the temporary file written by the rewrite methods
		/// </param>
		/// <param name="target">the actual archive file
		/// </param>
		/// <param name="copy">true to copy the data and delete the temporary file;
		/// false to rename the temporary file
		/// </param>
		/// <exception cref="IOException">if an I/O error occured
		/// </exception>
		private void ReplaceFile(ByteEncoder source, ByteEncoder target, bool copy)
		{
			if (copy)
			{
				Validator.A<string, string>(source.xU(), target.xU(), true, 575, 602);
				CHTTPContextWrapper.DeleteFile<string>(source.xU(), 77, 'f');
			}
			else
			{
				// just rename file
				source.G(target);
			}
		}
		
		private int ComputeVersionMadeBy(ZipEntry entry)
		{
			int flags;
			
			// A version-made-by of -1 means unset, and a value is then built from the encryption
			// flag.
			if (entry.GetVersionMadeBy() != - 1)
			{
				return entry.GetVersionMadeBy();
			}
			else
			{
				flags = 0;
				if (entry.IsSymbolicLink())
				{
					flags |= 1;
				}
				return flags;
			}
		}
		
		protected internal void  WriteShort(int value, FileDataSink sink)
		{
			sink.Write((int) ((byte) value));
			sink.Write((int) ((byte) (value >> 8)));
		}
		
		protected internal void  WriteInt(int value, FileDataSink sink)
		{
			WriteShort(value, sink);
			// The shift keeps the sign, but only the low 16 bits are written, so negative values
			// such as -1 are written as 0xFFFFFFFF.
			WriteShort(value >> 16, sink);
		}
		
		protected internal void  WriteLong(long value, FileDataSink sink)
		{
			WriteInt((int) value, sink);
			WriteInt((int) (value >> 32), sink);
		}

		private byte[] EncodeString(string text)
		{
			byte[] encoded;
			try
			{
				encoded = (EncodingName == "" ? (TextCodec3.EncodeDefault(text)) : (TextCodec3.EncodeWithCharset(text, EncodingName)));
			}
			catch (PgpException)
			{
				throw new System.IO.IOException("Invalid encoding " + EncodingName + ".");
			}
			return encoded;
		}
		
		/// <summary> Returns a stream from which it is possible to read the
		/// decompressed bytes of the given zip entry.
		/// </summary>
		/// <param name="entryIndex">the index of the entry to open
		/// </param>
		/// <returns> a stream returning the uncompressed bytes of the entry
		/// </returns>
		/// <exception cref="PgpException">if the archive is closed, a password is
		/// missing or the compression method is not supported
		/// </exception>
		public BufferedStreamBase OpenEntry(int entryIndex)
		{
			if (Entries == null)
			{
				throw new PgpException(199, "Zip file has closed");
			}
			ZipEntry entry = GetEntry(entryIndex);
			long dataStart = VerifyLocalHeader(entry, entryIndex);
			int method = entry.GetCompressionMethod();
			// The data window starts after the local header and is as long as the compressed size.
			BufferedStreamBase stream = new SubStream(ArchiveStream, dataStart, entry.GetLocalHeaderOffset());
			if (entry.IsSymbolicLink())
			{
				if (Password.Length == 0)
				{
					throw new PgpException(105, "A password is required, but was not supplied.");
				}
				if (entry.IsEncryptedMode())
				{
					stream = new AesDecryptStream(stream, Password, entry.GetAesStrength(), entry.GetLocalHeaderOffset(), CryptoState);
				}
				else if (entry.IsLegacyAes())
				{
					stream = new global::AesDecryptStream(stream, Password, entry.GetLocalHeaderOffset());
				}
				else
					stream = new ZipCryptoDecryptStream(stream, Password, entry.GetCompressedSize(), entry.GetLastModifiedDosTime());
			}
			// AE-2 entries store no usable CRC, so the CRC check is turned off for them.
			bool checkCrc = !entry.IsAesVersion2();
			switch (method)
			{
				
				// 0 stored, 8 deflate, 9 deflate64, 98 and 12 are the other zip method ids handled
				// below. Any other method is rejected.
				case 0: 
					return new CrcVerifyStream(stream, unchecked((int) (entry.GetCompressedSize() & 0xFFFFFFFFL)), checkCrc);
				
				case 8: 
					return new InflaterStream(stream, new Inflater(), 4096, unchecked((int) (entry.GetCompressedSize() & 0xFFFFFFFFL)), checkCrc);
				
				case 9: 
					return new InflaterStream(stream, new Deflate64Decoder(), 4096, unchecked((int) (entry.GetCompressedSize() & 0xFFFFFFFFL)), checkCrc);
				
				case 98: 
					return new InflaterStream(stream, new BZip2Decoder(entry.GetLocalHeaderOffset()), 4096, unchecked((int) (entry.GetCompressedSize() & 0xFFFFFFFFL)), checkCrc);
				
				case 12: 
					return new Qty(stream, new LzmaDecoder(), 4096, unchecked((int) (entry.GetCompressedSize() & 0xFFFFFFFFL)), checkCrc);
				
				default: 
					throw new PgpException(199, "Unsupported compression method");
				
			}
		}
		
		public virtual void  Close()
		{
			if (!streamReleased)
			{
				ArchiveStream.Flush();
			}
			Entries = null;
		}

		public void RefreshTimestamp()
		{
			ArchiveStream.Flush();
			// Once the stream is released, Close and ResetTimestamp do not flush it again.
			streamReleased = true;
			if (ArchiveStream.HasRandomFile())
			{
				eqs.T = new ByteEncoder(FileName).j();
			}
		}

		public void ResetTimestamp()
		{
			if (streamReleased)
			{
				streamReleased = false;
			}
			else
			{
				ArchiveStream.Flush();
			}
			eqs.T = 0L;
		}

		public void Reload()
		{
			if (ArchiveStream.HasRandomFile())
			{
				streamReleased = false;
				ArchiveStream = new DataSource(new ByteEncoder(FileName), "r");
				// The central directory is parsed again only when the file timestamp differs from
				// the one recorded by RefreshTimestamp. A recorded value of 0 always counts as
				// changed unless j also returns 0.
				if (eqs.T != new ByteEncoder(FileName).j())
				{
					Entries = null;
					try
					{
						ReadCentralDirectory();
					}
					catch (System.IO.IOException)
					{
						ArchiveStream.Flush();
						throw;
					}
				}
			}
		}

		public bool HasChanged()
		{
			bool changed;
			
			if (!ArchiveStream.HasRandomFile())
			{
				changed = false;
			}
			else
			{
				// In-memory and stream-backed archives never report a change.
				changed = eqs.T != new ByteEncoder(FileName).j();
			}
			
			return changed;
		}

		internal static long Zip64Threshold = 0xFFFFFFFFL;
	}
}
