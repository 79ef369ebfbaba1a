using System;
using System.IO;

namespace Asn1Codec
{
    class ZipArchiveFile2
    {
        /// <summary>
        /// Set when the file exceeds Zip64Threshold or when any 0xffffffff or 65535 marker is read;
        /// it decides whether Zip64 extra fields are parsed per entry and whether the Zip64 trailer
        /// records are copied during rewrites.
        /// </summary>
        protected internal bool UseZip64;
        /// <summary>
        /// When true, ReadZip64EndOfCentralDirectory accepts a locator whose disk count is not 1
        /// and a version-needed value above 45.
        /// </summary>
        private bool lenient;
        /// <summary>
        /// Created on the first AES entry seen and passed to every AesDecryptStream, so all AES
        /// entries of one archive share it.
        /// </summary>
        internal PasswordKeyDeriver encryptionInfo;
        internal ArchiveStream stream;
        /// <summary>
        /// Filled by ReadCentralDirectory in central directory order; Close sets it to null, which
        /// OpenEntryStream treats as closed.
        /// </summary>
        internal ZipEntry[] entries;
        /// <summary>
        /// Start of the central directory, read from the end record or the Zip64 record; it is also
        /// where the last entry's span ends in DeleteEntries and UpdateEntries.
        /// </summary>
        internal long centralDirOffset;//offset
        internal string encoding;
        /// <summary>
        /// Archive comment decoded by ReadString; it stays empty when the end record gives length
        /// 0.
        /// </summary>
        internal string comment;
        /// <summary>
        /// Empty for archives opened from bytes or a stream; DeleteEntries, UpdateEntries and the
        /// transaction methods rely on it naming the backing file.
        /// </summary>
        internal string filePath;
        /// <summary>
        /// An array of length 0 means no password, and OpenEntryStream then refuses encrypted
        /// entries with code 105.
        /// </summary>
        protected internal byte[] Password;
        /// <summary>
        /// -1 until a directory is read; afterwards the count from the end record, or from the
        /// Zip64 record when the 16-bit field is 65535.
        /// </summary>
        public int entryCount;
        private ZipFileOptions options;
        /// <summary>
        /// Scratch buffer shared by FindExtraField and its callers: when a field is removed, the
        /// remainder is written back here, so callers load an entry's extra bytes into it first and
        /// read it afterwards.
        /// </summary>
        internal byte[] extraData;
        /// <summary>
        /// Allocated at 2000 bytes on the first CopyBytes call and reused for every later copy.
        /// </summary>
        private byte[] copyBuffer;
        /// <summary>
        /// True between BeginTransaction and CancelTransaction or Reopen; while set, Close leaves
        /// the stream unflushed.
        /// </summary>
        private bool transactionOpen;
        /// <summary>
        /// Amount holds the file's creation ticks captured by BeginTransaction, compared by Reopen
        /// and HasPendingChanges and reset to 0 by CancelTransaction; IsSet is written by
        /// SetTimestampsFlag.
        /// </summary>
        private ItemComparer.SortSlot timestamps;

        /// <summary>
        /// Largest value a 32-bit ZIP field can hold; a file larger than this is flagged as Zip64
        /// before any record is read.
        /// </summary>
        internal static long Zip64Threshold = unchecked((long) 0xffffffff);
        /// <summary>
        /// Used by OpenEntryStream calls made after this one.
        /// </summary>
        public virtual void SetPassword(byte[] password)
        {
            Password = password;
        }

        /// <summary>
        /// Base constructor the other three chain to; it leaves no stream and entryCount at -1, so
        /// entries can only be opened through a constructor that reads a directory.
        /// </summary>
        public ZipArchiveFile2(ZipFileOptions fileOptions)
        {
            UseZip64 = false;
            lenient = false;
            encryptionInfo = null;
            centralDirOffset = 0;
            encoding = "";
            comment = "";
            filePath = "";
            timestamps.IsSet = false;
            Password = new byte[0];
            entryCount = -1;
            extraData = null;
            timestamps.Amount = 0;
            transactionOpen = false;
            options = fileOptions;
        }

        /// <summary>
        /// Opens a file by path; a failure while reading the directory flushes the stream before
        /// the exception is rethrown.
        /// </summary>
        public ZipArchiveFile2(string path, string encodingName, ZipFileOptions fileOptions, bool lenientMode) : this(fileOptions)
        {
            lenient = lenientMode;
            encoding = encodingName;
            filePath = path;
            Object file = new FileNode(path);
            // Checking the size here turns Zip64 on even if the records themselves carry no
            // 0xffffffff markers.
            if (((FileNode) file).Size > Zip64Threshold)
            {
                UseZip64 = true;
            }
            stream = new ArchiveStream((FileNode)file, "r");
            try
            {
                ReadCentralDirectory();
            }
            catch (Exception ex)
            {
                stream.Flush();
                throw ex;
            }
        }

        /// <summary>
        /// In-memory archives get an empty filePath, so the rewrite and transaction methods either
        /// refuse them or return early.
        /// </summary>
        public ZipArchiveFile2(byte[] data, string encodingName, ZipFileOptions fileOptions, bool lenientMode) : this(fileOptions)
        {
            lenient = lenientMode;
            encoding = encodingName;
            filePath = "";
            stream = new ArchiveStream(data);
            ReadCentralDirectory();
        }

        /// <summary>
        /// Same as the byte-array constructor but reads through a StreamAdapter; errors from
        /// ReadCentralDirectory propagate without a flush.
        /// </summary>
        public ZipArchiveFile2(StreamAdapter source, string encodingName, ZipFileOptions fileOptions, bool lenientMode) : this(fileOptions)
        {
            lenient = lenientMode;
            encoding = encodingName;
            filePath = "";
            stream = new ArchiveStream(source);
            ReadCentralDirectory();
        }

        public void SetTimestampsFlag(bool value)
        {
            timestamps.IsSet = value;
        }

        /// <summary>
        /// Assembles size bytes least significant first by walking from the highest offset down and
        /// shifting left 8 bits each step; bytes 0x34 0x12 with size 2 give 0x1234. Throws
        /// IOException when offset is greater than data.Length minus size plus 1.
        /// </summary>
        private static long ParseLittleEndian(byte[] data, int offset, int size)
        {
            if (offset > data.Length - (size - 1))
            {
                throw new IOException("Internal out of bounds error in ParseLeShort.");
            }
            long result = 0;
            for (int i = size - 1; i >= 0; --i)
            {
                result = (result << 8) | ((long)data[offset + i] & 0x00ff);
            }
            return result;
        }

        public static int ReadUInt16(byte[] data, int offset)
        {
            return (int)ParseLittleEndian(data, offset, 2);
        }

        /// <summary>
        /// Casting the 4-byte value to int makes values from 0x80000000 upward negative.
        /// </summary>
        public static int ReadInt32(byte[] data, int offset)
        {
            return (int)ParseLittleEndian(data, offset, 4);
        }

        /// <summary>
        /// Eight bytes fill the whole long, so a value with the top bit set comes back negative.
        /// </summary>
        public static long ReadInt64(byte[] data, int offset)
        {
            return ParseLittleEndian(data, offset, 8);
        }

        /// <summary>
        /// Masking to 0..255 keeps the byte from sign-extending when the multi-byte readers combine
        /// it.
        /// </summary>
        internal int ReadByte()
        {
            return stream.ReadRawByte() & 0x00ff;
        }

        /// <summary>
        /// C# evaluates the left operand first, so the first byte read is the low byte; bytes 0x50
        /// 0x4B give 0x4B50.
        /// </summary>
        internal int ReadUInt16Stream()
        {
            return ReadByte() | (ReadByte() << 8);
        }

        /// <summary>
        /// The high half shifted by 16 can make the int negative, which is why callers mask with
        /// 0xffffffff when they need the unsigned value.
        /// </summary>
        internal int ReadUInt32Stream()
        {
            return ReadUInt16Stream() | (ReadUInt16Stream() << 16);
        }

        /// <summary>
        /// Masking each half widens it to an unsigned 32-bit value in a long before the high half
        /// is shifted into bits 32 to 63.
        /// </summary>
        internal long ReadUInt64Stream()
        {
            long low = ReadUInt32Stream() & 0xffffffff;
            long high = ReadUInt32Stream() & 0xffffffff;
            return low | (high << 32);
        }

        /// <summary>
        /// Reads length bytes at the current position and decodes them with the configured
        /// encoding, using a separate BufferHelper routine when no encoding name was set.
        /// </summary>
        internal string ReadString(int length)
        {
            object buffer = new byte[length];
            stream.Read(buffer as byte[], 0, ((byte[]) buffer).Length);
            string text = MelmeTro.unauth_rst.StringsEqual<string, string>(encoding, "", 693, 712) ? BufferHelper.Us((byte[]) buffer) : BufferHelper.hT((byte[]) buffer, encoding);
            return (object) text as string;
        }

        /// <summary>
        /// Finds the Zip64 locator just before the classic end record, follows its offset to the
        /// Zip64 end record, and takes the entry count and central directory offset from there,
        /// replacing the 16- and 32-bit values read earlier.
        /// </summary>
        internal void ReadZip64EndOfCentralDirectory(long endRecordOffset)
        {
            // The locator is 20 bytes long, so after the first decrement the probe lands exactly
            // at endRecordOffset - 20; later iterations step back one byte at a time.
            long position = (endRecordOffset - 20) + 1;
            do
            {
                position -= 1;
                // 65557 is 65535, the largest comment, plus 22, the end record size: the farthest
                // from the end a valid trailer can start.
                if (position < 0 || (stream.Length - position) > 65557)
                {
                    throw new OpmlException(101, "The central directory was not found."); //"The central directory was not found."
                }
                stream.Seek(position);
            } while (ReadUInt32Stream() != 117853008);
            // The disk holding the Zip64 end record must be disk 0.
            if (ReadUInt32Stream() != 0)
            {
                throw new OpmlException(101, "Archives spanning multiple disks are not supported."); //Archives spanning multiple disks are not supported.
            }
            // Offset of the Zip64 end record, followed by the total disk count, which must be 1
            // unless lenient.
            long zip64Offset = this.ReadUInt64Stream();
            if (!lenient && ReadUInt32Stream() != 1)
            {
                throw new OpmlException(101, "Archives spanning multiple disks are not supported."); //Archives spanning multiple disks are not supported.
            }
            stream.Seek(zip64Offset);
            // The record at the locator's offset must carry its own signature, separate from the
            // locator's.
            int signature = ReadUInt32Stream();

            if (signature != 101075792)
            {
                throw new OpmlException(101, "The Zip64 central directory was not found."); //"The Zip64 central directory was not found."
            }
            // Skips the 8-byte size of the Zip64 end record.
            this.ReadUInt64Stream();
            ReadUInt16Stream(); //Zip64 使用的版本号
            int versionNeeded = ReadUInt16Stream(); //解压文档需要的最少版本号
            if (!lenient && versionNeeded > 45)
            {
                throw new OpmlException(101, "The archive was created using an unsupported version of Zip."); //The archive was created using an unsupported version of Zip.
            }
            // Reads both 4-byte disk numbers as one 8-byte value, so a non-zero bit in either
            // rejects the archive.
            long diskNumber = this.ReadUInt64Stream();
            if (diskNumber != 0)
            {
                throw new OpmlException(101, "Archives spanning multiple disks are not supported."); //Archives spanning multiple disks are not supported.
            }
            long entriesOnDisk = this.ReadUInt64Stream();
            long totalEntries = this.ReadUInt64Stream();
            // Each central record takes at least 46 bytes, so a count above Length/46 cannot fit;
            // a 4600-byte archive allows at most 100 entries. The int cap keeps the cast to
            // entryCount lossless.
            if (totalEntries < 0 || totalEntries > int.MaxValue || totalEntries > stream.Length / 46)
            {
                throw new OpmlException(101, "Invalid number of entries in the central directory.");
            }
            entryCount = (int) totalEntries; //central directory entries for this disk
            this.ReadUInt64Stream(); //Size of central directory, in bytes
            centralDirOffset = this.ReadUInt64Stream();
        }

        /// <summary>
        /// Pulls the Zip64 field (header id 1) out of extraData and leaves extraData holding the
        /// remaining fields.
        /// </summary>
        private byte[] TakeZip64Extra()
        {
            return this.FindExtraField(extraData, 1, true);
        }

        /// <summary>
        /// Walks records laid out as a 2-byte id, a 2-byte size and that many data bytes, returning
        /// a copy of the first matching record's data, or an empty array when none matches or data
        /// is empty; with remove set it also stores data minus that whole record in extraData.
        /// Input of 1 to 3 bytes, or a record header running past the end, throws.
        /// </summary>
        private byte[] FindExtraField(byte[] data, int headerId, bool remove)
        {
            if (data.Length == 0)
            {
                return new byte[0];
            }
            if (data.Length < 4)
            {
                throw new OpmlException(101, "Invalid format for extra data."); //Invalid format for extra data.
            }
            int position = 0;
            while (true)
            {
                // Landing exactly on the end means every record was consumed without a match.
                if (position == data.Length)
                {
                    return new byte[0];
                }
                if (position + 4 > data.Length)
                {
                    throw new OpmlException(101, "Invalid format for extra data."); //Invalid format for extra data.
                }
                int id = ReadUInt16(data, position);
                int size = ReadUInt16(data, position + 2);

                if (id != headerId)
                {
                    // Non-matching records are skipped by their declared size; a size reaching
                    // past the end makes the next iteration's header check throw.
                    position = position + 4 + size;
                    continue;
                }
                object field = new byte[size];
                if (position + 4 + size > data.Length)
                {
                    throw new OpmlException(101, "Unexpected end to extra data."); //Unexpected end to extra data.
                }
                ArrayCopier2.CopyArray(data, position + 4, (byte[]) field, 0, ((byte[]) field).Length);
                if (remove)
                {
                    // Example: a 24-byte block whose matching record sits at position 4 with size
                    // 12 leaves 8 bytes, input bytes 0–3 and 20–23.
                    extraData = new byte[data.Length - (((byte[]) field).Length + 4)];
                    ArrayCopier2.CopyArray(data, 0, extraData, 0, position);
                    ArrayCopier2.CopyArray(data, position + 4 + ((byte[]) field).Length, extraData, position, extraData.Length - position);
                    return (field as byte[]);
                }
                return (byte[]) field;
            }
        }

        /// <summary>
        /// Replaces the entry's extra data with a copy lacking the Zip64 field, then fills each
        /// value the central record marked with 0xffffffff from that field, 8 bytes each in field
        /// order.
        /// </summary>
        private void ApplyZip64Extra(ZipEntry entry)
        {
            object extra = entry.GetExtraData();
            extraData = extra as byte[];
            object zip64 = TakeZip64Extra();
            extra = extraData;
            entry.SetExtraData(extra as byte[]);
            int position = 0;
            if (((byte[]) zip64).Length > 0)
            {
                // Any Zip64 field present marks the entry through SetEncrypted; UpdateEntries
                // later adds 20 bytes for such entries when computing offsets.
                entry.SetEncrypted(true);
            }
            // Under the swapped convention this slot holds the central uncompressed size, which
            // the Zip64 field lists first, and the header offset in the file-size slot comes last;
            // if only the offset is marked, it is read from bytes 0–7.
            if (entry.GetCompressedSize() == unchecked((long) 0xffffffff))
            {
                entry.SetCompressedSize(ReadInt64(zip64 as byte[], position));
                position += 8;
            }
            if (entry.GetUncompressedSize() == unchecked((long) 0xffffffff))
            {
                entry.SetUncompressedSize(ReadInt64(zip64 as byte[], position));
                position += 8;
            }
            if (entry.GetFileSize() == unchecked((long) 0xffffffff))
            {
                entry.SetFileSize(ReadInt64(zip64 as byte[], position));
                position += 8;
            }
        }

        /// <summary>
        /// Reads a local header's Zip64 field into a throwaway entry: the first 8 bytes go to
        /// SetCompressedSize and the next 8 to SetUncompressedSize, matching the swapped
        /// convention. The field must be exactly 16 bytes, and a missing field makes the first read
        /// throw IOException.
        /// </summary>
        private ZipEntry ParseLocalZip64Extra(byte[] data)
        {
            object entry = new ZipEntry("dummy");
            extraData = data;
            object zip64 = TakeZip64Extra();
            int position = 0;
            (entry as ZipEntry).SetCompressedSize(ReadInt64(zip64 as byte[], position));
            position += 8;
            (entry as ZipEntry).SetUncompressedSize(ReadInt64(zip64 as byte[], position));
            position += 8;
            // The error text then shows 16, the length the field had to have.
            if (((byte[]) zip64).Length != position)
            {
                throw new OpmlException(101, ("Invalid Zip64 Local Extra Data Header. [" + position + "]"));
            }
            return (entry as ZipEntry);
        }

        /// <summary>
        /// Probes one byte at a time backwards from position for the central directory header
        /// signature and returns the first match, or -1 once position drops below 0; the stream is
        /// left where the last probe ended.
        /// </summary>
        internal long FindEndOfCentralDirSignature(long position)
        {
            long current = stream.GetPosition();
            while (position >= 0)
            {
                stream.Seek(position);
                if (ReadUInt32Stream() == 33639248)
                {
                    return position;
                }
                --position;
            }
            return (long)(-1);
        }

        /// <summary>
        /// Counts local header signatures from the start of the stream up to 4 bytes before the
        /// current position and returns the offset of the match numbered index from zero, or -1;
        /// used to recover a header offset recorded as 0.
        /// </summary>
        internal long FindLocalHeaderOffset(int index)
        {
            long end = stream.GetPosition();
            int found = -1;
            long position = 0;
            while (position < (end - 4))
            {
                stream.Seek(position);
                if (ReadUInt32Stream() == 67324752)
                {
                    found++;
                    if (found == index)
                    {
                        return position;
                    }
                    // With the increment below, a match advances 5 bytes in total, so an
                    // overlapping position is never counted again.
                    position += 4;
                }
                ++position;
            }
            return (long)(-1);
        }

        /// <summary>
        /// Finds the end record, switches to the Zip64 records when markers say so, reads the
        /// archive comment, then parses entryCount central records in order into entries. It
        /// tolerates one misplaced central directory and zero header offsets by rescanning the
        /// stream.
        /// </summary>
        internal void ReadCentralDirectory()
        {
            // The end record is at least 22 bytes, so the scan begins 22 bytes before the end and
            // moves back one byte per probe.
            long searchPosition = stream.Length - ((long) 22);
            while (true)
            {
                if (searchPosition < 0 || (stream.Length - searchPosition) > 65557)
                {
                    throw new OpmlException(101, "The central directory was not found."); //"The central directory was not found."
                }
                // The post-decrement leaves searchPosition one byte before the end record once it
                // is found; the recovery path below scans back from there.
                stream.Seek(searchPosition--);
                if (ReadUInt32Stream() == 101010256)
                {
                    break;
                }
            }
            // ReadUInt32Stream consumed the 4-byte signature, so subtracting 4 gives the record's
            // start.
            long endRecordOffset = stream.GetPosition() - 4;
            if (ReadUInt16Stream() != 0)
            {
                throw new OpmlException(101, "Archives spanning multiple disks are not supported."); //Archives spanning multiple disks are not supported.
            }
            // Offset 10 holds the total entry count and offset 16 the directory offset; a count of
            // 65535 or an offset of 0xffffffff means the real values live in the Zip64 end record.
            stream.Seek(endRecordOffset + 10);
            entryCount = ReadUInt16Stream(); //number of central directory entries
            stream.Seek(endRecordOffset + 16);
            /*=(offset of start of central directory)*/
            centralDirOffset = ReadUInt32Stream() & 0xffffffff;
            if (centralDirOffset == unchecked((long) 0xffffffff) || entryCount == 65535)
            {
                UseZip64 = true;
                ReadZip64EndOfCentralDirectory(endRecordOffset);
            }
            // The comment length sits at offset 20 with the comment bytes right after it.
            stream.Seek(endRecordOffset + 20);
            int commentLength = ReadUInt16Stream(); //zip file comment length
            if (commentLength > 0)
            {
                comment = ReadString(commentLength); //zip file comment
            }
            stream.Seek(centralDirOffset);
            // Sized once from entryCount; every slot is filled unless a signature error throws.
            entries = new ZipEntry[entryCount]; //number of central directory entries for this disk
            bool retried = false;
            for (int index = 0; index < entryCount; ++index)
            {
                long headerStart = stream.GetPosition();
                // On the first mismatch the reader looks back from just before the end record for
                // the nearest central header signature, restarts there and repeats the current
                // index; a second mismatch, or no signature found, throws.
                if (ReadUInt32Stream() != 33639248)
                {
                    if (retried)
                    {
                        throw new OpmlException(101, "Wrong central directory signature."); //"Wrong central directory signature."
                    }
                    retried = true;
                    long recovered = FindEndOfCentralDirSignature(searchPosition);
                    if (recovered < 0)
                    {
                        throw new OpmlException(101, "Wrong central directory signature."); //"Wrong central directory signature."
                    }
                    centralDirOffset = recovered;
                    stream.Seek(centralDirOffset);
                    index--;
                    continue;
                }
                // Fields are read at fixed offsets from the record start: version made by at 6,
                // flags at 8, then method, DOS time, CRC, both sizes, the three lengths, disk
                // number, internal and external attributes, and the local header offset at 42,
                // leaving the stream at 46 where the name begins.
                stream.Seek(headerStart + 6);
                int versionMadeBy = ReadUInt16Stream();
                stream.Seek(headerStart + 8);
                int flags = ReadUInt16Stream();
                // General purpose bit 0 marks the entry as encrypted.
                bool encryptedFlag = (flags & 1) == 1;
                int method = ReadUInt16Stream();
                int dosTime = ReadUInt32Stream();
                int crc = ReadUInt32Stream();
                long compressedSize = ReadUInt32Stream() & 0xffffffff;
                long uncompressedSize = ReadUInt32Stream() & 0xffffffff;
                int nameLength = ReadUInt16Stream();
                int extraLength = ReadUInt16Stream();
                int entryCommentLength = ReadUInt16Stream();
                ReadUInt16Stream(); //disknum
                ReadUInt16Stream(); //internal file attributes
                int externalAttributes = ReadUInt32Stream();
                stream.Seek(headerStart + 42);
                long headerOffset = ReadUInt32Stream() & 0xffffffff;
                // Any 32-bit field holding 0xffffffff turns on Zip64 parsing for this entry and
                // every later one.
                if (headerOffset == unchecked((long) 0xffffffff) || compressedSize == unchecked((long) 0xffffffff) || uncompressedSize == unchecked((long) 0xffffffff))
                {
                    UseZip64 = true;
                }
                // Only the first entry can legitimately start at offset 0, so a zero offset for a
                // later entry, or for any entry after a recovery, is replaced by the index-th
                // local header found by scanning; the saved position is restored so the name is
                // read next.
                if (headerOffset == 0 && (retried || index > 0))
                {
                    long savedPosition = stream.GetPosition();
                    long foundOffset = FindLocalHeaderOffset(index);
                    if (foundOffset >= 0)
                    {
                        headerOffset = foundOffset;
                    }
                    stream.Seek(savedPosition);
                }
                object name = ReadString(nameLength);
                object entry = new ZipEntry((string) name);
                // Method 99 is not stored as a compression method; the entry is flagged as AES
                // instead. The setters below store the CRC, the swapped sizes, the flag word, the
                // header offset and the entry's index in the slots the overview describes.
                if (method != 99)
                {
                    (entry as ZipEntry).SetCompressionMethod(method);
                }
                else
                {
                    (entry as ZipEntry).SetAesEncryption(true);
                }
                (entry as ZipEntry).SetLocalHeaderOffset(crc & 0xffffffff);
                (entry as ZipEntry).SetCompressedSize(uncompressedSize);
                (entry as ZipEntry).SetUncompressedSize(compressedSize);
                (entry as ZipEntry).SetDosTime(dosTime);
                (entry as ZipEntry).SetUseCrc(encryptedFlag);
                (entry as ZipEntry).SetFileIndex(flags);
                (entry as ZipEntry).SetVersionMadeBy(versionMadeBy);
                (entry as ZipEntry).SetFlags(externalAttributes);
                (entry as ZipEntry).SetAttributes(index);
                (entry as ZipEntry).SetFileSize(headerOffset);

                // The extra block follows the name directly; it is stored on the entry before the
                // Zip64 and AES fields are taken from it.
                if (extraLength > 0)
                {
                    object extra = new byte[extraLength];
                    stream.Read(extra as byte[], 0, extraLength);
                    (entry as ZipEntry).SetExtraData(extra as byte[]);
                    // ApplyZip64Extra strips the Zip64 field from the stored copy, so later
                    // rewrites write the entry's extra data without it and add a freshly built
                    // one.
                    if (UseZip64)
                    {
                        ApplyZip64Extra(entry as ZipEntry);
                    }
                    // With flag bit 64 set, the field with header id 23, when present, goes to
                    // ParseVersionExtra; FindExtraField is called without removal so the local
                    // block stays intact.
                    if ((flags & 64) != 0)
                    {
                        object versionExtra = FindExtraField(extra as byte[], 23, false);
                        if (((byte[]) versionExtra) != null && ((byte[]) versionExtra).Length > 0)
                        {
                            (entry as ZipEntry).ParseVersionExtra(versionExtra as byte[]);
                        }
                    }
                    // IsAesMode reflects the method-99 flag set above; the field with header id
                    // 39169 is passed to ParseAesExtra.
                    if ((entry as ZipEntry).IsAesMode())
                    {
                        object aesExtra = FindExtraField(extra as byte[], 39169, false);
                        (entry as ZipEntry).ParseAesExtra(aesExtra as byte[]);
                        if (encryptionInfo == null)
                        {
                            encryptionInfo = new PasswordKeyDeriver();
                        }
                    }
                }
                // The entry comment follows the extra block, so this read relies on the stream
                // sitting right after it.
                if (entryCommentLength > 0)
                {
                    (entry as ZipEntry).SetComment(this.ReadString(entryCommentLength));
                }
                entries[index] = entry as ZipEntry;
            }
        }

        public ZipEntry GetEntry(int index)
        {
            return entries[index];
        }

        /// <summary>
        /// Reports a header problem through options.OnEntryStarted with a one-element bool array
        /// preset to recoverable; the callback may change the value, and the error is thrown unless
        /// it ends up true.
        /// </summary>
        protected internal void HandleHeaderError(bool recoverable, OpmlException error, int index)
        {
            object proceed = new bool[1];
            ((bool[]) proceed)[0] = recoverable;
            options.OnEntryStarted(error.FormatMessage(), 0, index, filePath, proceed as bool[]);
            bool carryOn = ((bool[]) proceed)[0];
            if (!carryOn)
            {
                throw error;
            }
        }

        /// <summary>
        /// Checks the local header against the central directory values and returns the offset of
        /// the entry's data, header offset + 30 + name length + extra length; a header at 100 with
        /// a 10-byte name and no extra gives 140. Mismatches go through HandleHeaderError, which
        /// decides whether to throw.
        /// </summary>
        private long ValidateLocalHeader(ZipEntry entry, int index)
        {
            // GetFileSize holds the local header offset under the reader's convention.
            long headerOffset = entry.GetFileSize();
            stream.Seek(headerOffset);
            if (ReadUInt32Stream() != 67324752)
            {
                HandleHeaderError(false, new OpmlException(101, "Wrong local header signature"), index); //Wrong local header signature
            }
            stream.Seek(headerOffset + 6);
            int flags = ReadUInt16Stream();
            if (entry.GetUseCrc() != ((flags & 1) == 1))
            {
                HandleHeaderError(false, new OpmlException(101, "Encryption bit mismatch"), index); //Encryption bit mismatch
            }
            if (entry.GetEffectiveMethod() != ReadUInt16Stream())
            {
                HandleHeaderError(false, new OpmlException(101, "Compression method mismatch"), index); //Compression method mismatch
            }
            long dosTime = ReadUInt32Stream();
            // A local DOS time of 0 is accepted without comparison, and a differing time is the
            // only mismatch offered as recoverable.
            if (dosTime != 0 && entry.GetDosTime() != dosTime)
            {
                HandleHeaderError(true, new OpmlException(101, "Dos time mismatch"), index); //Dos time mismatch
            }
            stream.Seek(headerOffset + 26);
            int nameLength = ReadUInt16Stream();
            int extraLength = ReadUInt16Stream();
            long dataOffset = (headerOffset + 30) + nameLength + extraLength;
            long uncompressedSize = 0;
            long compressedSize = 0;
            // With bit 3 set the CRC and sizes live in a data descriptor after the data, so the
            // local fields are not compared.
            if ((flags & 8) == 8)
            {
                return dataOffset;
            }
            stream.Seek(headerOffset + 14);
            // GetLocalHeaderOffset holds the central CRC, compared with the local CRC at offset
            // 14.
            if (entry.GetLocalHeaderOffset() != (ReadUInt32Stream() & 0xffffffff))
            {
                HandleHeaderError(false, new OpmlException(101, "CRC mismatch"), index); //CRC mismatch
            }
            long localCompressed = ReadUInt32Stream() & 0xffffffff;
            long localUncompressed = ReadUInt32Stream() & 0xffffffff;
            if (localCompressed != unchecked((long) 0xffffffff))
            {
                compressedSize = localCompressed;
            }
            if (localUncompressed != unchecked((long) 0xffffffff))
            {
                uncompressedSize = localUncompressed;
            }
            // If either 32-bit size is the 0xffffffff marker, both sizes are replaced from the
            // local Zip64 field.
            if (localCompressed == unchecked((long) 0xffffffff) || localUncompressed == unchecked((long) 0xffffffff))
            {
                stream.Seek(headerOffset + 30 + nameLength);
                object extra = new byte[extraLength];
                int i;
                for (i = 0; i < extraLength; i++)
                {
                    ((byte[]) extra)[i] = stream.ReadRawByte();
                }
                object zip64 = ParseLocalZip64Extra((byte[]) extra);
                // The throwaway entry holds the sizes in swapped slots, so they are swapped back
                // here before being compared with the central values, which this entry also keeps
                // swapped.
                compressedSize = ((ZipEntry) zip64).GetUncompressedSize();
                uncompressedSize = ((ZipEntry) zip64).GetCompressedSize();
            }
            if (uncompressedSize != entry.GetCompressedSize())
            {
                HandleHeaderError(false, new OpmlException(101, "Decompressed size mismatch in local header"), index); //Decompressed size mismatch in local header
            }
            if (compressedSize != entry.GetUncompressedSize())
            {
                HandleHeaderError(false, new OpmlException(101, "Ccompressed size mismatch in local header"), index); //Ccompressed size mismatch in local header
            }
            return dataOffset;
        }

        /// <summary>
        /// Writes the low size bytes of value, least significant first; -1 with size 4 writes four
        /// 0xFF bytes, the Zip64 marker.
        /// </summary>
        private void WriteLittleEndian(FileOutputStream output, long value, int size)
        {
            for (int i = 0; i < size; ++i)
            {
                output.WriteByte((int)(byte)(value >> (i * 8)));
            }
        }

        /// <summary>
        /// Copies count bytes from source to output in chunks of at most 2000; a negative count
        /// copies until a short read, and a short read also ends a positive count early. With a
        /// writer, each chunk first checks IsAborted2 and returns at once if set, then calls
        /// WaitForMilliseconds(0).
        /// </summary>
        private void CopyBytes(ArchiveStream source, FileOutputStream output, long count, ZipArchiveWriter writer)
        {
            if (copyBuffer == null)
            {
                copyBuffer = new byte[2000];
            }
            long remaining = count;
            int read = 0;
            while (remaining != 0)
            {
                if (writer != null)
                {
                    if (writer.IsAborted2())
                    {
                        return;
                    }
                    writer.WaitForMilliseconds(0);
                }

                // Example: a count of 4500 gives chunks of 2000, 2000 and 500.
                int chunk = (remaining > 2000 || remaining <= -1) ? 2000 : (int)remaining;
                read = source.Read(copyBuffer, 0, chunk);
                output.WriteRange(copyBuffer, 0, read);
                remaining = (read == chunk) ? (remaining - chunk) : 0;
            }
        }

        /// <summary>
        /// Rewrites a file-backed archive into a temporary file without the entries flagged in
        /// remove, then replaces the original and reads the new directory. Kept entry spans are
        /// copied first, then each kept central record is rewritten with new offsets and Zip64
        /// fields, then the trailer records are copied with updated counts, sizes and offsets.
        /// remove needs one flag per entry.
        /// </summary>
        public void DeleteEntries(bool[] remove, ZipArchiveWriter writer)
        {
            bool fileBacked = stream.IsFileBacked();
            if (!fileBacked)
            {
                throw new IOException("Delete is not currently supported for in-memory archives.");
            }
            object tempFile = FileNode.CreateFromArgs("ipwz", "tmp");
            object output = new FileOutputStream(tempFile as FileNode);
            // Entries are handled as contiguous spans in directory order starting at offset 0,
            // each reaching to the next entry's header offset or, for the last, to the central
            // directory, so the source stream moves through them in sequence.
            stream.Seek(0);
            long[] newOffsets = new long[entries.Length];
            long offset = 0;
            int i;
            int keptCount = 0;
            for (i = 0; i < entries.Length; ++i)
            {
                long entryLength;
                if (i == entries.Length - 1)
                {
                    // Example: entries at 0 and 500 with the central directory at 900 give spans
                    // of 500 and 400 bytes.
                    entryLength = (centralDirOffset - entries[i].GetFileSize());
                }
                else
                {
                    entryLength = (entries[i + 1].GetFileSize() - entries[i].GetFileSize());
                }
                if (!remove[i])
                {
                    keptCount++;
                    CopyBytes(stream, output as FileOutputStream, entryLength, writer);
                    // On abort the partial temp file is deleted and the original archive is left
                    // as it was.
                    if (writer.IsAborted2())
                    {
                        (output as FileOutputStream).Close();
                        (tempFile as FileNode).TryRemove();
                        return;
                    }
                    // offset is the running size of the temp file, so it is both the kept entry's
                    // new header offset and, after the loop, the start of the new central
                    // directory.
                    newOffsets[i] = offset;
                    offset += entryLength;
                    continue;
                }
                long skipRemaining = entryLength;
                // Skip takes an int, so long spans are skipped in pieces of at most one billion
                // bytes; 2.5 billion becomes two full pieces and 500 million.
                int maxSkip = 1000000000;
                while (skipRemaining > maxSkip)
                {
                    stream.Skip(maxSkip);
                    skipRemaining -= maxSkip;
                }
                stream.Skip((int) skipRemaining);
            }
            int zip64Length;
            int centralSize = 0;
            // The stream now sits at the old central directory; each iteration reads the three
            // lengths at offsets 28, 30 and 32, returns to the record start, then either skips the
            // 46-byte fixed part plus the variable parts or rewrites the record.
            for (i = 0; i < entries.Length; ++i)
            {
                long headerStart = stream.GetPosition();
                stream.Seek(headerStart + 28);
                int nameLength = ReadUInt16Stream();
                stream.Seek(headerStart + 32);
                int commentLength = ReadUInt16Stream();
                stream.Seek(headerStart + 30);
                int extraLength = ReadUInt16Stream();
                stream.Seek(headerStart);
                if (remove[i])
                {
                    stream.Skip(46);
                    stream.Skip(nameLength + commentLength + extraLength);
                    continue;
                }
                // The new Zip64 field takes 8 bytes per value too large for 32 bits plus a 4-byte
                // header; a record where only the offset is large gets 12.
                zip64Length = 0;
                if (entries[i].GetUncompressedSize() > ZipConstants.Zip64SizeThreshold)
                {
                    zip64Length += 8;
                }
                if (entries[i].GetCompressedSize() > ZipConstants.Zip64SizeThreshold)
                {
                    zip64Length += 8;
                }
                if (newOffsets[i] > ZipConstants.Zip64SizeThreshold)
                {
                    zip64Length += 8;
                }
                if (zip64Length > 0)
                {
                    zip64Length += 4;
                }
                // Copies signature through CRC (20 bytes), then writes the two sizes, the first
                // slot holding the compressed size under the swapped convention, each replaced by
                // 0xffffffff when oversized; the 8 source bytes they replace are skipped.
                CopyBytes(stream, output as FileOutputStream, 20, null);
                WriteLittleEndian((FileOutputStream)output, entries[i].GetUncompressedSize() > ZipConstants.Zip64SizeThreshold ? -1 : entries[i].GetUncompressedSize(), 4);
                WriteLittleEndian((FileOutputStream)output, entries[i].GetCompressedSize() > ZipConstants.Zip64SizeThreshold ? -1 : entries[i].GetCompressedSize(), 4);
                stream.Skip(8);
                // Copies the name length, writes the extra length including the new Zip64 field,
                // then copies the comment length, disk number and both attribute fields (10 bytes)
                // ahead of the new offset.
                CopyBytes(stream, (FileOutputStream)output, 2, null);
                // When Zip64 parsing ran, GetExtraData no longer holds the old Zip64 field, so the
                // count covers the rebuilt field plus the remaining fields.
                WriteLittleEndian((FileOutputStream)output, (long)(zip64Length + entries[i].GetExtraData().Length), 2);
                stream.Skip(2);
                CopyBytes(stream, (FileOutputStream)output, 10, null);
                if (newOffsets[i] > ZipConstants.Zip64SizeThreshold)
                {
                    WriteLittleEndian(output as FileOutputStream, -1, 4);
                }
                else
                {
                    WriteLittleEndian((FileOutputStream)output, newOffsets[i], 4);
                }
                stream.Skip(4);
                CopyBytes(stream, output as FileOutputStream, nameLength, null);
                // The field is written with id 1 and its data size, then the values in
                // uncompressed, compressed, offset order as the swapped getters return them.
                if (zip64Length > 0)
                {
                    WriteLittleEndian((FileOutputStream)output, (long)1, 2);
                    WriteLittleEndian((FileOutputStream)output, (long)(zip64Length - 4), 2);
                    if (entries[i].GetCompressedSize() > ZipConstants.Zip64SizeThreshold)
                    {
                        WriteLittleEndian(output as FileOutputStream, entries[i].GetCompressedSize(), 8);
                    }
                    if (entries[i].GetUncompressedSize() > ZipConstants.Zip64SizeThreshold)
                    {
                        WriteLittleEndian(output as FileOutputStream, entries[i].GetUncompressedSize(), 8);
                    }
                    if (newOffsets[i] > ZipConstants.Zip64SizeThreshold)
                    {
                        WriteLittleEndian(output as FileOutputStream, newOffsets[i], 8);
                    }
                }
                ((FileOutputStream)output).WriteBytes(entries[i].GetExtraData());
                // The old extra block is skipped because the entry's stored extra data was written
                // in its place.
                stream.Skip(extraLength);
                CopyBytes(stream, (FileOutputStream)output, commentLength, null);
                // The fixed 46 bytes plus the variable parts actually written; the sum becomes the
                // trailer's directory size.
                centralSize += 46 + nameLength + commentLength + entries[i].GetExtraData().Length + zip64Length;
                continue;
            }
            // Copies the first 24 bytes of the source Zip64 end record, writes both counts, the
            // new directory size and offset, and skips the 32 bytes they replace; then copies the
            // locator's signature and disk field, points it at offset + centralSize where the new
            // Zip64 record begins, and copies the disk count.
            if (UseZip64)
            {
                CopyBytes(stream, output as FileOutputStream, 24, null);
                WriteLittleEndian((FileOutputStream)output, keptCount, 8);
                WriteLittleEndian(output as FileOutputStream, keptCount, 8);
                WriteLittleEndian(output as FileOutputStream, centralSize, 8);
                WriteLittleEndian(output as FileOutputStream, offset, 8);
                stream.Skip(32);
                CopyBytes(stream, output as FileOutputStream, 8, null);
                WriteLittleEndian(output as FileOutputStream, offset + centralSize, 8);
                stream.Skip(8);
                CopyBytes(stream, (FileOutputStream)output, 4, null);
            }
            // Classic end record: the signature and two disk numbers are copied (8 bytes), both
            // counts written, then the directory size and the offset, or 0xffffffff when Zip64
            // carries it; the 12 replaced source bytes are skipped and the comment length and
            // comment copied to the end.
            CopyBytes(stream, (FileOutputStream)output, 8, null);
            int countField = keptCount;
            // Counts above 65534 become 65535, the marker that sends readers to the Zip64 record;
            // 70000 is written as 65535.
            if (countField > 65534)
            {
                countField = 65535;
            }
            for (i = 0; i < 2; ++i)
            {
                WriteLittleEndian((FileOutputStream)output, countField, 2);
            }
            WriteLittleEndian((FileOutputStream)output, centralSize, 4);
            if (UseZip64)
            {
                WriteLittleEndian(output as FileOutputStream, -1, 4);
            }
            else
            {
                WriteLittleEndian((FileOutputStream)output, offset, 4);
            }
            stream.Skip(12);
            CopyBytes(stream, output as FileOutputStream, -1, null);
            (output as FileOutputStream).Close();
            stream.Flush();

            // With GetQuiet set the original is not removed first and ReplaceFile copies over it
            // and deletes the temp file; otherwise the original must be removable or an
            // IOException is thrown.
            bool quiet = writer.GetQuiet();
            object target = new FileNode(filePath);
            bool removed = quiet || (target as FileNode).TryRemove();
            if (!removed)
            {
                throw new IOException("Unable to overwrite file " + filePath + ".");
            }
            ReplaceFile((FileNode)tempFile, target as FileNode, quiet);
            // Reopening and re-reading rebuilds entries, offsets and counts from the file just
            // written, so the object's state matches it.
            stream = new ArchiveStream(target as FileNode, "r");
            ReadCentralDirectory();
        }

        /// <summary>
        /// Rewrites a file-backed archive into a temporary file, copying unmodified entries as they
        /// are and re-emitting each entry flagged in modified from items, then writes a whole new
        /// central directory and the trailer records before replacing the file and re-reading it.
        /// items and modified are indexed like entries.
        /// </summary>
        public void UpdateEntries(bool[] modified, EntryList items, ZipArchiveWriter writer)
        {
            bool fileBacked = stream.IsFileBacked();
            if (!fileBacked)
            {
                throw new IOException("Delete is not currently supported for in-memory archives.");
            }
            object tempFile = FileNode.CreateFromArgs("ipwz", "tmp");
            object output = new FileOutputStream(tempFile as FileNode);
            stream.Seek(0);
            object newOffsets = new long[entries.Length];
            long offset = 0;
            int i;
            // Both branches count the entry, so totalCount ends equal to entries.Length.
            int totalCount = 0;
            for (i = 0; i < entries.Length; ++i)
            {
                long entryLength;
                if (i == entries.Length - 1)
                {
                    entryLength = (centralDirOffset - entries[i].GetFileSize());
                }
                else
                {
                    entryLength = (entries[i + 1].GetFileSize() - entries[i].GetFileSize());
                }
                if (!modified[i])
                {
                    totalCount++;
                    CopyBytes(stream, output as FileOutputStream, entryLength, writer);
                    if (writer.IsAborted2())
                    {
                        (output as FileOutputStream).Close();
                        (tempFile as FileNode).TryRemove();
                        return;
                    }
                    ((long[]) newOffsets)[i] = offset;
                    offset += entryLength;
                    continue;
                }
                totalCount++;
                // The old span is skipped first; a modified entry whose path is unchanged seeks
                // back into it to copy its stored data.
                long skipRemaining = entryLength;
                int maxSkip = 1000000000;
                while (skipRemaining > maxSkip)
                {
                    stream.Skip(maxSkip);
                    skipRemaining -= maxSkip;
                }
                stream.Skip((int) skipRemaining);
                // A new writer facade over the temp output; Zip64 is forced when the writer's
                // TotalSize exceeds Zip64OffsetThreshold or it holds at least 65534 entries.
                ZipOutputFacade archive = new ZipOutputFacade(output as StreamAdapter, writer.CreateCompressor(), encoding);
                archive.SetEncodingFlag(false);
                if (writer.TotalSize > ZipConstants.Zip64OffsetThreshold)
                {
                    archive.SetZip64(true);
                }
                if (((ArchiveComponentBase) writer).Entries.GetCount() >= 65534)
                {
                    archive.SetZip64(true);
                }

                bool rebuild = false;
                // A differing path means the entry is rebuilt from the item through
                // writer.CreateEntry; a matching path keeps the stored data and only refreshes the
                // metadata.
                if (!MelmeTro.unauth_rst.StringsEqual<string, string>(((TarHeader)items.PeekItem(i)).GetPath(), entries[i].GetFileName(), 60, 65))
                {
                    rebuild = true;
                }
                object entry = null;
                if (!rebuild)
                {
                    object metadata = (IEntryMetadata)items.PeekItem(i);
                    entry = (ZipEntry)entries[i].Clone();
                    ApplyMetadata((IEntryMetadata) metadata, (ZipEntry)entry);
                    long headerOffset = entries[i].GetFileSize();
                    long dataLength = entries[i].GetUncompressedSize();
                    // The data is taken to end the entry's span, so it starts at header offset +
                    // span − data length; a header at 1000 with a span of 530 and 400 data bytes
                    // gives 1130. GetUncompressedSize holds the compressed size under the reader's
                    // convention.
                    long dataStart = (headerOffset + entryLength) - dataLength;
                    archive.PutNextEntry(entry as ZipEntry);
                    stream.Seek(dataStart);
                    CopyBytes(stream, (FileOutputStream)output, dataLength, writer);
                    // The stored bytes are copied without recompression, then the facade writes
                    // the data descriptor.
                    archive.WriteDataDescriptor();
                }
                else
                {
                    // Builds a fresh entry from every field of the item, then stores its
                    // GetLocalHeaderOffset as the header offset of the writer's own record at the
                    // same index.
                    entry = writer.CreateEntry(((TarHeader)items.PeekItem(i)).GetName(), ((TarHeader)items.PeekItem(i)).GetPath(), ((TarHeader)items.PeekItem(i)).GetRecordType(), ((TarHeader)items.PeekItem(i)).GetLinkTarget(), ((TarHeader)items.PeekItem(i)).GetReader(), PathUtil.TicksToTime(((TarHeader)items.PeekItem(i)).GetSize()), (ArchiveOutput)archive, ((TarHeader)items.PeekItem(i)).GetFileFormat(), ((TarHeader)items.PeekItem(i)).GetOwnerGroup(), ((TarHeader)items.PeekItem(i)).IsOpen(), ((TarHeader)items.PeekItem(i)).GetMode(), ((TarHeader)items.PeekItem(i)).ContributorUri(), ((TarHeader)items.PeekItem(i)).GetRawHeader());
                    ((TarHeader)((ArchiveComponentBase)writer).Entries.PeekItem(i)).SetHeaderOffset(((ZipEntry) entry).GetLocalHeaderOffset());
                }
                // When the writer was aborted, the entry and its offset are not recorded and the
                // loop goes on with the next entry.
                if (!((ArchiveEngine)writer).IsAborted)
                {
                    entries[i] = (ZipEntry)entry;
                    ((long[]) newOffsets)[i] = offset;
                    // offset advances by the terms this code counts for the rewritten entry: the
                    // GetUncompressedSize value, a 30-byte local header with encoded name and
                    // extra data, 20 more bytes when GetEncrypted is set, plus GetFileSize and
                    // GetDiskStart; the total is later written as the next entry's offset and as
                    // the directory start.
                    offset += ((ZipEntry)entry).GetUncompressedSize();
                    offset += 30 + this.EncodeString(entries[i].GetFileName()).Length + entries[i].GetExtraData().Length + ((entries[i].GetEncrypted()) ? 20 : 0);
                    offset += ((ZipEntry)entry).GetFileSize();
                    offset += (entry as ZipEntry).GetDiskStart();
                }
            }
            int centralSize = 0;
            // Central records are built from entries rather than copied, but the source stream is
            // still walked record by record so it ends at the old trailer.
            for (i = 0; i < entries.Length; ++i)
            {
                object entry = entries[i];
                int zip64Length = 0;
                int method = ((ZipEntry)entry).GetEffectiveMethod();
                this.WriteInt32(33639248, output as FileOutputStream);
                // The version-made-by value is written into both version fields.
                this.WriteUInt16(((ZipEntry)entry).GetVersionMadeBy(), (FileOutputStream)output);
                this.WriteUInt16((entry as ZipEntry).GetVersionMadeBy(), (FileOutputStream)output);
                this.WriteUInt16(GetGeneralPurposeFlags((ZipEntry)entry), (FileOutputStream)output);
                this.WriteUInt16((int)(short)method, (FileOutputStream)output);
                this.WriteInt32((entry as ZipEntry).GetDosTime(), (FileOutputStream)output);
                // Under the swapped convention this writes the CRC, then the compressed and
                // uncompressed sizes, each replaced by 0xffffffff and counted into the Zip64 field
                // when too large.
                this.WriteInt32((int) ((ZipEntry)entry).GetLocalHeaderOffset(), output as FileOutputStream);
                long uncompressedSize = (entry as ZipEntry).GetUncompressedSize();
                if (uncompressedSize > ZipConstants.Zip64SizeThreshold)
                {
                    this.WriteInt32(-1, output as FileOutputStream);
                    zip64Length += 8;
                }
                else
                {
                    this.WriteInt32((int) uncompressedSize, (FileOutputStream)output);
                }
                long compressedSize = ((ZipEntry)entry).GetCompressedSize();
                if (compressedSize > ZipConstants.Zip64SizeThreshold)
                {
                    this.WriteInt32(-1, (FileOutputStream)output);
                    zip64Length += 8;
                }
                else
                {
                    this.WriteInt32((int) compressedSize, (FileOutputStream)output);
                }
                if (((long[]) newOffsets)[i] > ZipConstants.Zip64SizeThreshold)
                {
                    zip64Length += 8;
                }
                if (zip64Length > 0)
                {
                    zip64Length += 4;
                }
                object nameBytes = this.EncodeString((entry as ZipEntry).GetFileName());
                this.WriteUInt16(((byte[]) nameBytes).Length, (FileOutputStream) output);
                object extra = (entry as ZipEntry).GetExtraData();
                this.WriteUInt16(((byte[]) extra).Length + zip64Length, output as FileOutputStream);
                object commentBytes = this.EncodeString(((ZipEntry) entry).GetComment());
                this.WriteUInt16(((byte[]) commentBytes).Length, output as FileOutputStream);
                this.WriteUInt16(0, output as FileOutputStream);
                // The internal attributes field receives 1 when GetUseUtf8 is set and 0 otherwise.
                this.WriteUInt16(((ZipEntry) entry).GetUseUtf8() ? 1 : 0, (FileOutputStream)output);
                // A name ending in "/" must have external attribute bit 16 set, or the update
                // throws IOException before the file is replaced.
                if (AuthenticatedAesStream.CheckSuffix<string, string>((entry as ZipEntry).GetFileName(), "/", 332, 371))
                {
                    if ((((ZipEntry) entry).GetFlags() & 16) == 0)
                    {
                        throw new IOException("Mismatch in directory attribute.");
                    }
                }
                this.WriteInt32(((ZipEntry) entry).GetFlags(), (FileOutputStream)output);
                if (((long[]) newOffsets)[i] > ZipConstants.Zip64SizeThreshold)
                {
                    this.WriteInt32(-1, (FileOutputStream)output);
                }
                else
                {
                    this.WriteInt32((int) ((long[]) newOffsets)[i], output as FileOutputStream);
                }
                ((FileOutputStream)output).WriteRange(nameBytes as byte[], 0, ((byte[]) nameBytes).Length);
                // Reads the old record's three lengths and moves past its fixed part and name; the
                // extra block and comment are skipped below, leaving the stream at the next old
                // record.
                long headerStart = stream.GetPosition();
                stream.Seek(headerStart + 28);
                int nameLength = ReadUInt16Stream();
                stream.Seek(headerStart + 32);
                int commentLength = ReadUInt16Stream();
                stream.Seek(headerStart + 30);
                int extraLength = ReadUInt16Stream();
                stream.Seek(headerStart + 42);
                stream.Skip(4);
                stream.Skip(nameLength);
                // Written as in DeleteEntries: id 1, data size, then the oversized values in
                // uncompressed, compressed, offset order.
                if (zip64Length > 0)
                {
                    WriteLittleEndian((FileOutputStream)output, (long)1, 2);
                    WriteLittleEndian(output as FileOutputStream, (long)(zip64Length - 4), 2);
                    if (entries[i].GetCompressedSize() > ZipConstants.Zip64SizeThreshold)
                    {
                        WriteLittleEndian((FileOutputStream)output, entries[i].GetCompressedSize(), 8);
                    }
                    if (entries[i].GetUncompressedSize() > ZipConstants.Zip64SizeThreshold)
                    {
                        WriteLittleEndian((FileOutputStream)output, entries[i].GetUncompressedSize(), 8);
                    }
                    if (((long[]) newOffsets)[i] > ZipConstants.Zip64SizeThreshold)
                    {
                        WriteLittleEndian((FileOutputStream)output, ((long[]) newOffsets)[i], 8);
                    }
                }
                (output as FileOutputStream).WriteBytes(entries[i].GetExtraData());
                stream.Skip(extraLength + commentLength);
                ((FileOutputStream)output).WriteBytes(commentBytes as byte[]);
                // The bytes actually written for this record, summed into the trailer's directory
                // size.
                centralSize += 46 + ((byte[]) nameBytes).Length + ((byte[]) commentBytes).Length + entries[i].GetExtraData().Length + zip64Length;
            }
            // Trailer records are handled as in DeleteEntries, with totalCount as both entry
            // counts.
            if (UseZip64)
            {
                CopyBytes(stream, (FileOutputStream)output, 24, null);
                WriteLittleEndian(output as FileOutputStream, (long)totalCount, 8);
                WriteLittleEndian((FileOutputStream)output, (long)totalCount, 8);
                WriteLittleEndian(output as FileOutputStream, (long)centralSize, 8);
                WriteLittleEndian((FileOutputStream)output, offset, 8);
                stream.Skip(32);
                CopyBytes(stream, (FileOutputStream)output, 8, null);
                WriteLittleEndian((FileOutputStream)output, offset + centralSize, 8);
                stream.Skip(8);
                CopyBytes(stream, (FileOutputStream)output, 4, null);
            }
            CopyBytes(stream, output as FileOutputStream, 8, null);
            int countField = totalCount;
            if (countField > 65534)
            {
                countField = 65535;
            }
            for (i = 0; i < 2; ++i)
            {
                WriteLittleEndian((FileOutputStream)output, (long)countField, 2);
            }
            WriteLittleEndian((FileOutputStream)output, (long)centralSize, 4);
            if (UseZip64)
            {
                WriteLittleEndian(output as FileOutputStream, -1, 4);
            }
            else
            {
                WriteLittleEndian((FileOutputStream)output, offset, 4);
            }
            stream.Skip(12);
            CopyBytes(stream, output as FileOutputStream, -1, null);
            (output as FileOutputStream).Close();
            stream.Flush();
            // The file is replaced and re-read as in DeleteEntries, so entries reflects the new
            // layout.
            object target = new FileNode(this.filePath);
            bool quiet = writer.GetQuiet();
            bool removed = quiet || (target as FileNode).TryRemove();
            if (!removed)
            {
                throw new IOException("Unable to overwrite file " + filePath + ".");
            }
            ReplaceFile((FileNode)tempFile, target as FileNode, quiet);
            stream = new ArchiveStream(target as FileNode, "r");
            ReadCentralDirectory();
        }

        /// <summary>
        /// Copies the edited item's values onto the cloned entry before PutNextEntry writes its
        /// header; each getter feeds the setter it is paired with here, whatever their names
        /// suggest.
        /// </summary>
        private void ApplyMetadata(IEntryMetadata metadata, ZipEntry entry)
        {
            entry.SetLocalHeaderOffset(metadata.GetHeaderOffset());
            entry.SetCompressedSize(metadata.GetEffectiveSize());
            entry.SetUncompressedSize(metadata.GetRoot());
            entry.SetLastModified(PathUtil.TicksToTime(metadata.GetSize()));
            entry.SetFileName(metadata.GetPath());
            entry.SetFlags(metadata.GetRecordType());
            entry.SetComment(metadata.GetLinkTarget());
            entry.SetVersionNeeded(metadata.GetMode());
            entry.SetAesStrengthRaw(metadata.GetFileFormat());
        }

        /// <summary>
        /// With overwrite the temp file is copied over the target and then deleted; otherwise
        /// TryCopyTo is used, after the caller has already removed the target.
        /// </summary>
        private void ReplaceFile(FileNode source, FileNode target, bool overwrite)
        {
            if (overwrite)
            {
                StreamFileHelper.CopyFile<string, string>(source.GetRawPath(), target.GetRawPath(), true, 131, 248);
                MelmeTro.help.odata.CalviLia_p_ProxySSLType_rst.DeleteFile<string>(source.GetRawPath(), 434, 432);
            }
            else
            {
                source.TryCopyTo(target);
            }
        }

        /// <summary>
        /// Entries read from a directory keep their original flag word through GetFileIndex; -1
        /// means none was stored, and the word is then built with only bit 0 set for encrypted
        /// entries.
        /// </summary>
        private int GetGeneralPurposeFlags(ZipEntry entry)
        {
            if (entry.GetFileIndex() != -1)
            {
                return entry.GetFileIndex();
            }
            int flags = 0;
            if (entry.GetUseCrc())
            {
                flags |= 1;
            }
            return flags;
        }

        /// <summary>
        /// Writes the low 16 bits, low byte first; higher bits are dropped, so 0x12345 writes 0x45
        /// 0x23.
        /// </summary>
        protected internal void WriteUInt16(int value, FileOutputStream output)
        {
            output.WriteByte((int)(byte)value);
            output.WriteByte((int)(byte)((value >> 8)));
        }

        /// <summary>
        /// Example: 0x12345678 is written as 78 56 34 12.
        /// </summary>
        protected internal void WriteInt32(int value, FileOutputStream output)
        {
            this.WriteUInt16(value, output);
            this.WriteUInt16((value >> 16), output);
        }

        protected internal void WriteInt64(long value, FileOutputStream output)
        {
            this.WriteInt32((int)value, output);
            this.WriteInt32((int)(value >> 32), output);
        }

        /// <summary>
        /// Encodes with the configured encoding, or with a separate BufferHelper routine when no
        /// encoding name was set; an OpmlException from encoding becomes an IOException naming the
        /// encoding.
        /// </summary>
        private byte[] EncodeString(string value)
        {
            object bytes;
            try
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(encoding, "", 879, 786))
                {
                    bytes = BufferHelper.Ux(value);
                }
                else
                {
                    bytes = BufferHelper.hs(value, encoding);
                }
            }
            catch (OpmlException)
            {
                throw new IOException("Invalid encoding " + encoding + ".");
            }
            return (byte[]) bytes;
        }

        /// <summary>
        /// Returns a stream of the entry's decoded content: the local header is validated to find
        /// the data, a SegmentStream limits reads to the stored data length, a decrypting layer is
        /// added for encrypted entries, and a decompressor for the method checks the CRC. Throws
        /// code 199 after Close or for an unknown method.
        /// </summary>
        public StreamAdapter OpenEntryStream(int index)
        {
            bool closed = (entries == null);
            if (closed)
            {
                throw new OpmlException(199, "Zip file has closed");
            }
            object entry = GetEntry(index);
            long dataOffset = ValidateLocalHeader(((ZipEntry) entry), index);
            int method = (entry as ZipEntry).GetCompressionMethod();
            // GetUncompressedSize holds the stored, compressed length under this class's
            // convention.
            object input = new SegmentStream(stream, dataOffset, ((ZipEntry) entry).GetUncompressedSize());
            if (((ZipEntry) entry).GetUseCrc())
            {
                if (Password.Length == 0)
                {
                    throw new OpmlException(105, "A password is required, but was not supplied.");
                }
                // AES entries share encryptionInfo, strong-cipher entries use DecryptingStream2,
                // and the rest use ZipDecryptStream, which receives the stored CRC and DOS time.
                if (((ZipEntry) entry).IsAesMode())
                {
                    input = new AesDecryptStream((StreamAdapter) input, Password, ((ZipEntry) entry).GetAesStrength(), ((ZipEntry) entry).GetUncompressedSize(), encryptionInfo);
                }
                else if ((entry as ZipEntry).IsStrongCipher())
                {
                    input = new DecryptingStream2(input as StreamAdapter, Password, ((ZipEntry) entry).GetUncompressedSize());
                }
                else
                {
                    input = new ZipDecryptStream(input as StreamAdapter, Password, (entry as ZipEntry).GetLocalHeaderOffset(), (entry as ZipEntry).GetDosTime());
                }
            }
            // CRC checking is turned off for entries that IsAesVersionTwo reports; all others are
            // checked against the stored CRC.
            bool verifyCrc = !((ZipEntry) entry).IsAesVersionTwo();
            object result = (StreamAdapter) null;
            int selector = method;
            switch (selector)
            {
                // Method numbers follow the ZIP format: 0 stored, 8 deflate, 9 deflate64 through a
                // larger-window inflater, 98 PPMd and 12 bzip2; each decoder gets the stored CRC
                // masked to 32 bits.
                case 0:
                    result = new CrcCheckStream(input as StreamAdapter, (int)((entry as ZipEntry).GetLocalHeaderOffset() & unchecked((long) 0xffffffff)), verifyCrc);
                    break;
                case 8:
                    result = new InflaterStream(input as StreamAdapter, new Inflater(), 4096, (int)(((ZipEntry) entry).GetLocalHeaderOffset() & unchecked((long) 0xffffffff)), verifyCrc);
                    break;
                case 9:
                    result = new InflaterStream(input as StreamAdapter, new LargeWindowInflater(), 4096, (int)(((ZipEntry) entry).GetLocalHeaderOffset() & unchecked((long) 0xffffffff)), verifyCrc);
                    break;
                case 98:
                    // The PPMd decoder stops at the entry's size; the reader keeps it under SetCompressedSize.
                    result = new InflaterStream(input as StreamAdapter, new Ciphers.PpmdDecoder((entry as ZipEntry).GetCompressedSize()), 4096, (int)(((ZipEntry) entry).GetLocalHeaderOffset() & unchecked((long) 0xffffffff)), verifyCrc);
                    break;
                case 12:
                    result = new IStreamFinalizer(input as StreamAdapter, new Bzip2Decoder(), 4096, (int)(((ZipEntry) entry).GetLocalHeaderOffset() & unchecked((long) 0xffffffff)), verifyCrc);
                    break;
                default:
                    throw new OpmlException(199, "Unsupported compression method");
            }
            // The inflating streams are codec streams (OutputStream); the others are StreamAdapters already.
            return result as StreamAdapter ?? new CodecStreamAdapter((OutputStream)result);
        }

        /// <summary>
        /// Flushes unless a transaction is open, then drops entries so later OpenEntryStream calls
        /// throw code 199.
        /// </summary>
        public virtual void Close()
        {
            if (!transactionOpen)
            {
                stream.Flush();
            }
            entries = null;
        }

        /// <summary>
        /// Flushes and marks a transaction open; for a file-backed archive it captures the file's
        /// creation ticks so Reopen and HasPendingChanges can tell whether the file was replaced
        /// since.
        /// </summary>
        public void BeginTransaction()
        {
            stream.Flush();
            transactionOpen = true;
            bool fileBacked = stream.IsFileBacked();
            if (!fileBacked)
            {
                return;
            }
            timestamps.Amount = new FileNode(filePath).GetCreatedTicks();
        }

        /// <summary>
        /// Ends a transaction, flushing only when none was open, and clears the captured ticks, so
        /// HasPendingChanges afterwards reports a change unless the file's ticks are 0.
        /// </summary>
        public void CancelTransaction()
        {
            if (transactionOpen)
            {
                transactionOpen = false;
            }
            else
            {
                stream.Flush();
            }
            timestamps.Amount = 0;
        }

        /// <summary>
        /// Opens a new read stream on filePath and keeps the existing entries when the creation
        /// ticks still match the captured value; otherwise the directory is read again, and an
        /// IOException flushes the new stream before being rethrown. In-memory archives are left as
        /// they are.
        /// </summary>
        public void Reopen()
        {
            bool fileBacked = stream.IsFileBacked();
            if (!fileBacked)
            {
                return;
            }
            transactionOpen = false;
            object file = new FileNode(filePath);
            stream = new ArchiveStream(file as FileNode, "r");
            bool unchanged = (timestamps.Amount == new FileNode(filePath).GetCreatedTicks());
            if (unchanged)
            {
                return;
            }
            entries = null;
            try
            {
                ReadCentralDirectory();
            }
            catch (IOException ex)
            {
                stream.Flush();
                throw ex;
            }
        }

        /// <summary>
        /// True only for a file-backed archive whose current creation ticks differ from the value
        /// captured by BeginTransaction.
        /// </summary>
        public bool HasPendingChanges()
        {
            bool changed;
            bool fileBacked = stream.IsFileBacked();
            if (!fileBacked)
            {
                changed = false;
            }
            else
            {
                changed = !(timestamps.Amount == new FileNode(filePath).GetCreatedTicks());
            }
            return changed;
        }
    }
}
