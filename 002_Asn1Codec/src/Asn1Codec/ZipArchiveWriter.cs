/*
 * Creates, appends to, deletes from, updates and extracts entries of a zip archive that lives at a
 * file path, in a byte array or on a stream. Initialize opens the existing archive through Engine,
 * and LoadEntries mirrors its entries into the shared Entries list. Validate builds a
 * ZipOutputFacade as ActiveWriter and sends each flagged entry through WriteEntry and CreateEntry.
 * Append instead opens a ZipArchiveFile on the existing file and adds the selected entries to it.
 * Options live in the settings struct and in inherited fields, reached through accessors whose
 * names do not match those fields, and ApplyConfigProperty maps named properties onto them.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

internal class ZipArchiveWriter : ArchiveComponentBase, IArchive
{
    public const int StatusIdle = 0;

    public const int StatusRunning = 1;

    public const int StatusWriting = 2;

    public const int StatusDone = 3;

    private const int kSrcInternal = 0;

    private const int kSrcMemory = 1;

    private const int kSrcStream = 2;

    /// <summary>
    /// Reader/updater for the archive being read or changed. Initialize and Append replace it, and
    /// CloseReader cancels its open transaction.
    /// </summary>
    protected internal ZipArchiveFile2 Engine;

    /// <summary>
    /// When non-null and non-empty, Initialize reads from this array rather than from ArchivePath.
    /// SetArchivePath clears it, and Append, DeleteEntries and UpdateEntries refuse to run while it
    /// holds data.
    /// </summary>
    private byte[] memoryArchive;

    /// <summary>
    /// Archive comment that Validate writes and Append copies to the engine. LoadEntries replaces
    /// it with the comment of the loaded archive, and SetArchiveComment keeps it non-null.
    /// </summary>
    protected internal string Comment;

    internal bool MarkAsText;

    /// <summary>
    /// When false, Validate fails with code 106 if an archive password is set and the output is
    /// streamed or goes to OutputStream.
    /// </summary>
    internal bool StreamingEncryption;

    /// <summary>
    /// Copied onto every existing entry by SetAesUniqueKeys. CreateEntry uses it as the isUnicode
    /// argument whenever the archive-wide LastPath is non-empty.
    /// </summary>
    internal bool AesUniqueKeys;

    /// <summary>
    /// Set through the "forceZip64Format" property. When true, Validate turns on Zip64 for the
    /// writer and CreateEntry flags every entry.
    /// </summary>
    private bool forceZip64;

    /// <summary>
    /// Output built by Validate. It stays alive between Validate calls while settings.index is
    /// phaseOpen and is set to null after finishing or aborting.
    /// </summary>
    internal ArchiveOutput ActiveWriter;

    /// <summary>
    /// Carries several options under reused field names: ticks is the starting offset, depth the
    /// compression method, count the maximum model order and total the block size. isRoot is
    /// "ignoreversion", isDone is "InheritPermissions" and isComplete is
    /// "usePlatformCompressionApi". isHidden records that entries were loaded, and index holds the
    /// write phase.
    /// </summary>
    private MelmeTro.FileOps.ListDir.ListState settings;

    internal bool Modified;

    /// <summary>
    /// The two values settings.index takes. phaseOpen means a previous Validate call left
    /// ActiveWriter open for further entries.
    /// </summary>
    private static int phaseIdle = 0;

    private static int phaseOpen = 1;

    /// <summary>
    /// Passes the buffer, its length, the current ArchivePath and the running CurrentBytes total to
    /// WriteBuffer. This is the same call CreateEntry makes, with a null buffer, to report
    /// progress.
    /// </summary>
    public void WriteSafely(byte[] bytes, int offset, int length)
    {
        WriteBuffer(bytes, length, ArchivePath, CurrentBytes);
    }

    /// <summary>
    /// Stores the starting offset. Validate hands it to ActiveWriter.SetOffset through
    /// IsMasterThreadEnabled.
    /// </summary>
    public void SetPosition(long value)
    {
        settings.ticks = value;
    }

    /// <summary>
    /// Returns the starting offset held in settings.ticks. The "StartingOffset" property reads it
    /// here.
    /// </summary>
    public long IsMasterThreadEnabled()
    {
        return settings.ticks;
    }

    /// <summary>
    /// Returns the "InheritPermissions" flag, which Append copies to its helper instance.
    /// </summary>
    public bool GetQuiet()
    {
        return settings.isDone;
    }

    public void SetAbsoluteTimeout(bool value)
    {
        settings.isDone = value;
    }

    internal bool IsAborted2()
    {
        return IsAborted;
    }

    /// <summary>
    /// Returns LastPath, the archive-wide value that SetDestination copies into each entry's owner
    /// group. OnEntryStarting turns that owner group into password bytes.
    /// </summary>
    public string IsSecurityBypassed()
    {
        return LastPath;
    }

    /// <summary>
    /// A null value becomes "". Only entries already in the list are updated here; LoadEntries
    /// copies LastPath onto entries it loads later.
    /// </summary>
    public virtual void SetDestination(string value)
    {
        LastPath = ((value == null) ? "" : value);
        for (int k = 0; k < Entries.GetCount(); k++)
        {
            ((TarHeader)Entries.PeekItem(k)).SetOwnerGroup(LastPath);
        }
    }

    /// <summary>
    /// IsCompleted is the "CloseArchiveAfterCompress" flag. While it is true, each Validate call
    /// finishes and closes the archive.
    /// </summary>
    public bool ThrowPendingErrors()
    {
        return IsCompleted;
    }

    public void SetQuiet(bool value)
    {
        IsCompleted = value;
    }

    /// <summary>
    /// settings.depth selects the compression method. 0 gives zip method 8 when the level is
    /// non-zero, 1 gives 98 and 2 gives 12, and CreateCompressor picks the codec from the same
    /// value.
    /// </summary>
    public int GetError()
    {
        return settings.depth;
    }

    public void SetCompressionMethod(int value)
    {
        settings.depth = value;
    }

    /// <summary>
    /// ProgressCount holds the SubAllocSize, 64 by default, which CreateCompressor passes to
    /// PpmdEncoder2 when depth is 1.
    /// </summary>
    public int GetSubAllocSize()
    {
        return ProgressCount;
    }

    public void SetPollInterval(int value)
    {
        ProgressCount = value;
    }

    /// <summary>
    /// settings.count holds the maximum model order, 16 by default, which CreateCompressor passes
    /// to PpmdEncoder2.
    /// </summary>
    public int GetThreadCulture()
    {
        return settings.count;
    }

    public void SetMaximumModelOrder(int value)
    {
        settings.count = value;
    }

    /// <summary>
    /// Cancelled holds the archive-wide encryption strength. CreateEntry uses it in place of the
    /// per-entry strength whenever LastPath is non-empty.
    /// </summary>
    public int GetRecordFile()
    {
        return Cancelled;
    }

    public void SetVerbosity(int value)
    {
        Cancelled = value;
    }

    public string IsWindowsPlatform()
    {
        return Comment;
    }

    /// <summary>
    /// Normalises null to "" so later Equals calls and the writer never see a null comment.
    /// </summary>
    public void SetArchiveComment(string value)
    {
        if (value == null)
        {
            value = "";
        }

        Comment = value;
    }

    public EntryList GetEntries()
    {
        return Entries;
    }

    /// <summary>
    /// Appends one metadata object to the end of the list. LoadEntries relies on this so that list
    /// index k matches archive entry k.
    /// </summary>
    protected internal override void AddNewEntry()
    {
        Entries.Add(new IEntryMetadata());
    }

    /// <summary>
    /// An empty password yields an empty array. Otherwise the bytes come from BufferHelper, with
    /// the chosen call depending on whether Encoding is "". The argument must not be null, because
    /// Equals is called on it.
    /// </summary>
    private byte[] ToPasswordBytes(string @string)
    {
        if (@string.Equals(""))
        {
            return new byte[0];
        }
        else if (Encoding.Equals(""))
        {
            return BufferHelper.Ux(@string);
        }
        else
        {
            return BufferHelper.hs(@string, Encoding);
        }
    }

    public void SetMarkAsText(bool value)
    {
        MarkAsText = value;
    }

    public bool GetMarkAsText()
    {
        return MarkAsText;
    }

    public void SetStreamingEncryption(bool value)
    {
        StreamingEncryption = value;
    }

    public bool GetStreamingEncryption()
    {
        return StreamingEncryption;
    }

    /// <summary>
    /// Pushes the flag onto every existing entry through SetOpen, so entries already in the list
    /// follow the new setting.
    /// </summary>
    public void SetAesUniqueKeys(bool value)
    {
        AesUniqueKeys = value;
        for (int k = 0; k < Entries.GetCount(); k++)
        {
            ((TarHeader)Entries.PeekItem(k)).SetOpen(value);
        }
    }

    public bool GetAesUniqueKeys()
    {
        return AesUniqueKeys;
    }

    /// <summary>
    /// Dropping the in-memory archive makes Initialize use the new path instead of stale bytes.
    /// </summary>
    public override void SetArchivePath(string value)
    {
        base.SetArchivePath(value);
        memoryArchive = null;
    }

    public void LoadFromBytes(byte[] data) { SetMemoryArchive(data); }

    /// <summary>
    /// Refuses with code 125 while the component is busy. It then runs the two base calls, stores
    /// the array and empties ArchivePath, so Initialize picks the byte array. An IOException from
    /// these steps goes to FailWrapped.
    /// </summary>
    public void SetMemoryArchive(byte[] in_memory_archive)
    {
        if (base.IsWindowsPlatform())
        {
            FailWithCode(125, "Component is busy.");
        }

        try
        {
            base.GetRecordFile();
            ((ArchiveEngine)this).AreEventsSynchronized();
            memoryArchive = in_memory_archive;
            ArchivePath = "";
        }
        catch (IOException ex)
        {
            FailWrapped(ex);
        }
    }

    /// <summary>
    /// Passes the result of BufferHelper.F over the given slice to SetMemoryArchive.
    /// </summary>
    public void LoadFromBuffer(byte[] in_memory_archive, int starting_offset, int length)
    {
        SetMemoryArchive(BufferHelper.F(in_memory_archive, starting_offset, length));
    }

    /// <summary>
    /// Never returns null. SessionBase.EmptyBytes stands in when no in-memory archive is set.
    /// </summary>
    public byte[] GetMemoryArchive()
    {
        if (memoryArchive == null)
        {
            return SessionBase.EmptyBytes;
        }
        else
        {
            return memoryArchive;
        }
    }

    /// <summary>
    /// Each branch matches one property name. When ch.i() holds, the current value is rendered as
    /// text and returned; otherwise a value from ch is stored and "" is returned. The "Files."
    /// properties address the entry at index ch.Q(). Names not matched here fall through to the
    /// base class.
    /// </summary>
    protected internal override string ApplyConfigProperty(IConfigReader ch)
    {
        string text = "";
        if (ch.r("StartingOffset"))
        {
            if (ch.i())
            {
                text = "" + IsMasterThreadEnabled();
            }
            else
            {
                SetPosition(ch.o());
            }
        }
        else if (ch.r("markastext"))
        {
            if (ch.i())
            {
                text = "" + GetMarkAsText();
            }
            else
            {
                SetMarkAsText(ch.a());
            }
        }
        else if (ch.r("writetoprogressevent"))
        {
            if (ch.i())
            {
                // This property reads and writes the streaming flag on the ArchiveEngine view of
                // this object.
                text = "" + ((ArchiveEngine)this).IsMasterThreadEnabled();
            }
            else
            {
                ((ArchiveEngine)this).SetStreaming(ch.a());
            }
        }
        else if (ch.r("enablestreamingencryption"))
        {
            if (ch.i())
            {
                text = "" + GetStreamingEncryption();
            }
            else
            {
                SetStreamingEncryption(ch.a());
            }
        }
        else if (ch.r("aesgenerateuniquekeys"))
        {
            if (ch.i())
            {
                text = "" + GetAesUniqueKeys();
            }
            else
            {
                SetAesUniqueKeys(ch.a());
            }
        }
        else if (ch.r("ignoreversion"))
        {
            if (ch.i())
            {
                text = "" + settings.isRoot;
            }
            else
            {
                settings.isRoot = ch.a();
            }
        }
        else if (ch.r("Files.CompressionLevel"))
        {
            // The read only runs when ch.Q() is inside the list. Every other case takes the store
            // path, which indexes the list with ch.Q() as given.
            if (ch.i() && ch.Q() < Entries.GetCount())
            {
                text = "" + ((IEntryMetadata)Entries.PeekItem(ch.Q())).GetMode();
            }
            else
            {
                ((IEntryMetadata)Entries.PeekItem(ch.Q())).SetMode(ch.c());
            }
        }
        else if (ch.r("Files.Salt"))
        {
            // The salt is kept as the entry's raw header bytes, and BufferHelper calls with the
            // argument 8 convert it to and from text.
            if (ch.i() && ch.Q() < Entries.GetCount())
            {
                byte[] salt = ((IEntryMetadata)Entries.PeekItem(ch.Q())).GetRawHeader();
                text = BufferHelper.Uk(BufferHelper.x(8, salt));
            }
            else
            {
                byte[] salt = BufferHelper.g(8, BufferHelper.ToAsciiBytes(ch.B()));
                ((IEntryMetadata)Entries.PeekItem(ch.Q())).SetRawHeader(salt);
            }
        }
        else if (ch.r("UseFileModifiedByte"))
        {
            if (ch.i())
            {
                text = "" + IsOpen2;
            }
            else
            {
                IsOpen2 = ch.a();
            }
        }
        else if (ch.r("InheritPermissions"))
        {
            if (ch.i())
            {
                text = "" + settings.isDone;
            }
            else
            {
                settings.isDone = ch.a();
            }
        }
        else if (ch.r("CompressionMethod"))
        {
            if (ch.i())
            {
                text = "" + GetError();
            }
            else
            {
                SetCompressionMethod(ch.c());
            }
        }
        else if (ch.r("SubAllocSize"))
        {
            if (ch.i())
            {
                text = "" + GetSubAllocSize();
            }
            else
            {
                SetPollInterval(ch.c());
            }
        }
        else if (ch.r("MaximumModelOrder"))
        {
            if (ch.i())
            {
                text = "" + GetThreadCulture();
            }
            else
            {
                SetMaximumModelOrder(ch.c());
            }
        }
        else if (ch.r("BlockSize"))
        {
            if (ch.i())
            {
                text = "" + settings.total;
            }
            else
            {
                settings.total = ch.c();
            }
        }
        else if (ch.r("CloseArchiveAfterCompress"))
        {
            if (ch.i())
            {
                text = "" + ThrowPendingErrors();
            }
            else
            {
                SetQuiet(ch.a());
            }
        }
        else if (ch.r("Files.FileHash"))
        {
            // Read-only property: it returns the checksum string that WriteEntry stored from the
            // hash CreateEntry computed.
            if (ch.i() && ch.Q() < Entries.GetCount())
            {
                text = ((IEntryMetadata)Entries.PeekItem(ch.Q())).GetChecksumString();
            }
        }
        else if (ch.r("forceZip64Format"))
        {
            if (ch.i())
            {
                text = "" + forceZip64;
            }
            else
            {
                forceZip64 = ch.a();
            }
        }
        else if (ch.r("usePlatformCompressionApi"))
        {
            if (ch.i())
            {
                text = "" + settings.isComplete;
            }
            else
            {
                settings.isComplete = ch.a();
            }
        }
        else
        {
            text = base.ApplyConfigProperty(ch);
        }

        return text;
    }

    /// <summary>
    /// Sets the defaults: SubAllocSize 64, model order 16, block size 9, write phase idle.
    /// IsCompleted is true, so each Validate call closes the archive. The parent becomes the
    /// Progress callback only when it implements IArchiveCallback2.
    /// </summary>
    public ZipArchiveWriter(object parent, object zipping)
        : base(zipping)
    {
        memoryArchive = null;
        Comment = "";
        MarkAsText = false;
        StreamingEncryption = false;
        AesUniqueKeys = false;
        settings.isRoot = false;
        IsOpen2 = false;
        settings.isDone = false;
        LastPath = "";
        Cancelled = 0;
        settings.ticks = 0L;
        settings.depth = 0;
        ProgressCount = 64;
        settings.count = 16;
        settings.total = 9;
        IsCompleted = true;
        settings.index = phaseIdle;
        forceZip64 = false;
        settings.isHidden = false;
        settings.isComplete = false;
        ActiveWriter = null;
        if (parent is IArchiveCallback2)
        {
            Progress = (IArchiveCallback2)parent;
        }
    }

    /// <summary>
    /// Computes the CRC-32 of the entry data before it is written. For a stream, it reads to the
    /// end, which ReadBlock signals with -1, and counts the bytes. It then seeks back by that count
    /// so CreateEntry can read the same data again. For example, after 100000 bytes it calls
    /// Seek(-100000). For a path, it opens and closes its own FileStreamReader.
    /// </summary>
    private long ComputeCrc(string path, StreamAdapter trin)
    {
        long result;
        if (trin != null)
        {
            long num = 0L;
            byte[] buffer = new byte[ArchiveEngine.BufferSize];
            int num3;
            Crc32Algorithm crc = new Crc32Algorithm();
            while ((num3 = trin.ReadBlock(buffer, 0, ArchiveEngine.BufferSize)) != -1)
            {
                num += num3;
                crc.Update(buffer, 0, num3);
            }

            trin.Seek(-num);
            // Reached after the data has been read and the seek back requested. A stream that
            // reports itself unavailable ends the call with code 106.
            if (!trin.IsAvailable())
            {
                throw new OpmlException(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
            }

            result = crc.GetValue();
        }
        else
        {
            FileStreamReader reader = new FileStreamReader(path);
            byte[] buffer = new byte[ArchiveEngine.BufferSize];
            int num3;
            Crc32Algorithm crc = new Crc32Algorithm();
            while ((num3 = reader.ReadBlock(buffer, 0, ArchiveEngine.BufferSize)) != -1)
            {
                crc.Update(buffer, 0, num3);
            }

            reader.Close();
            result = crc.GetValue();
        }

        return result;
    }

    /// <summary>
    /// Writes one entry header and its data to output. Directories are written header-only and
    /// returned at once. For files it resolves the level and method, applies password settings,
    /// flags large entries, streams the data with an optional hash, and then closes the entry. It
    /// returns null when aborted.
    /// </summary>
    public ZipEntry CreateEntry(string entryName, string filePath, int attributes, string comment, StreamAdapter fileStream, long lastWriteTime, ArchiveOutput output, int encryptionStrength, string password, bool isUnicode, int level, bool readFromFile, byte[] extraData)
    {
        // Byte-count progress is reported only for ZipOutputFacade and ZipArchiveFile outputs.
        bool reportProgress = output is ZipOutputFacade || output is ZipArchiveFile;
        ZipEntry entry = new ZipEntry(entryName);
        // With no stream and readFromFile set, the timestamp comes from the file on disk;
        // otherwise the caller's lastWriteTime is used.
        if (fileStream == null && readFromFile)
        {
            entry.SetLastModified(new FileNode(filePath).GetCreatedTicks());
        }
        else
        {
            entry.SetLastModified(lastWriteTime);
        }

        entry.SetFlags(attributes);
        entry.SetComment(comment);
        entry.SetUseUtf8(GetMarkAsText());
        // Attribute bit 0x10 (the directory attribute), or a true IsArchiveFile result, writes a
        // stored entry with zero sizes and no data. It returns without CloseEntry.
        if (IsArchiveFile(filePath) || (attributes & 0x10) == 16)
        {
            entry.SetCompressionMethod(0);
            entry.SetVersionMadeBy(10);
            entry.SetUncompressedSize(0L);
            entry.SetCompressedSize(0L);
            output.PutNextEntry(entry);
            return entry;
        }

        // A negative level means "use the component's CompressionLevel".
        if (level < 0)
        {
            level = CompressionLevel;
        }

        entry.SetVersionNeeded(level);
        // Level 0 always stores. Otherwise settings.depth picks the method, and only method 8
        // receives the level. Any depth other than 0, 1 or 2 leaves the method unset.
        if (level == 0)
        {
            entry.SetCompressionMethod(0);
            entry.SetVersionMadeBy(10);
        }
        else
        {
            switch (settings.depth)
            {
                case 0:
                    entry.SetCompressionMethod(8);
                    output.SetLevel(level);
                    break;
                case 1:
                    entry.SetCompressionMethod(98);
                    break;
                case 2:
                    entry.SetCompressionMethod(12);
                    break;
            }
        }

        // Password handling is skipped only when both LastPath and the per-entry password are
        // empty. A non-empty LastPath overrides the entry's password, isUnicode flag and strength
        // (taken from Cancelled).
        if (!(LastPath.Equals("") && string.Equals(password, "")))
        {
            entry.SetPassword(Encoding);
            entry.SetFilePath(LastPath.Equals("") ? password : LastPath);
            entry.SetUseCrc(true);
            entry.SetIsUnicode(LastPath.Equals("") ? isUnicode : AesUniqueKeys);
            entry.SetRawData(extraData);
            encryptionStrength = LastPath.Equals("") ? encryptionStrength : Cancelled;
            // Strength 0 takes one of two paths. With IsOpen2 ("UseFileModifiedByte") off, the
            // data's CRC is computed first through ComputeCrc, which costs an extra pass over the
            // input. With it on, the data-descriptor flag is set instead. For example, LastPath
            // "", password "x", strength 0 and IsOpen2 false run ComputeCrc.
            if (encryptionStrength == 0)
            {
                if (!IsOpen2)
                {
                    entry.SetLocalHeaderOffset(ComputeCrc(filePath, fileStream));
                }
                else
                {
                    entry.SetDataDescriptorFlag(true);
                }
            }
            else
            {
                entry.SetAesStrength(encryptionStrength);
            }
        }

        // Inputs larger than Zip64OffsetThreshold are flagged through SetEncrypted. The stream
        // length is checked first, and the file size only when there is no stream or the stream is
        // under the threshold.
        if (fileStream != null && fileStream.BaseStream.Length > ZipConstants.Zip64OffsetThreshold)
        {
            entry.SetEncrypted(true);
        }
        else if (new FileNode(filePath).Size > ZipConstants.Zip64OffsetThreshold)
        {
            entry.SetEncrypted(true);
        }

        if (forceZip64)
        {
            entry.SetEncrypted(true);
        }

        // The header goes out before any data, so every per-entry flag must be set above this
        // line.
        output.PutNextEntry(entry);
        if (fileStream == null && readFromFile)
        {
            fileStream = new FileStreamReader(filePath);
        }

        if (fileStream != null)
        {
            // A hash is computed only when GetFileHashAlgorithm names one. An algorithm name that
            // cannot be created is reported as code 300.
            ICryptoTransform cryptoTransform = null;
            if (!BufferHelper.IsNullOrEmpty(GetFileHashAlgorithm()))
            {
                try
                {
                    cryptoTransform = CryptoHelper.CreateHashAlgorithm(GetFileHashAlgorithm());
                }
                catch (CryptographicException)
                {
                    throw new OpmlException(300, "Not supported hash algorithm:" + GetFileHashAlgorithm());
                }
            }

            HashAlgorithm hashAlgorithm = cryptoTransform as HashAlgorithm;
            byte[] buffer = new byte[ArchiveEngine.BufferSize];
            int read = 0;
            try
            {
                byte[] hashOutput = new byte[ArchiveEngine.BufferSize];
                // Copies chunk by chunk until ReadBlock returns -1 or an abort is seen. Each chunk
                // updates CurrentBytes, reports progress, feeds the hash and goes to output.
                // WaitForMilliseconds(0) runs between chunks.
                while ((read = fileStream.ReadBlock(buffer, 0, ArchiveEngine.BufferSize)) != -1 && !IsAborted)
                {
                    CurrentBytes += read;
                    if (reportProgress)
                    {
                        WriteBuffer(null, 0, ArchivePath, CurrentBytes);
                    }

                    if (read > 0 && hashAlgorithm != null)
                    {
                        try
                        {
                            hashAlgorithm.TransformBlock(buffer, 0, read, hashOutput, 0);
                        }
                        catch (CryptographicException ex)
                        {
                            throw new OpmlException(301, "Error computing hash:" + OpmlException.GetErrorText(ex));
                        }
                    }

                    output.Write(buffer, 0, read);
                    WaitForMilliseconds(0);
                }

                // After the last chunk, an empty final block completes the hash. The digest is
                // kept through SetRawFileName, and WriteEntry later copies it to the entry's
                // checksum.
                if (hashAlgorithm != null)
                {
                    try
                    {
                        hashAlgorithm.TransformFinalBlock(SessionBase.EmptyBytes, 0, 0);
                    }
                    catch (CryptographicException ex)
                    {
                        throw new OpmlException(301, "Error computing hash:" + OpmlException.GetErrorText(ex));
                    }

                    entry.SetRawFileName(hashAlgorithm.Hash);
                }
            }
            finally
            {
                // The stream is closed in every case, including one supplied by the caller.
                fileStream.Close();
            }
        }

        // On abort the entry is left unclosed and null is returned. Callers check IsAborted before
        // touching the result.
        if (IsAborted)
        {
            return null;
        }

        output.CloseEntry();
        return entry;
    }

    /// <summary>
    /// Writes list entry index through CreateEntry and copies the resulting sizes, offset and
    /// checksum back into the list. The skip flag travels in a one-element array so NotifyPrompt
    /// can change it.
    /// </summary>
    protected internal virtual void WriteEntry(int index, ArchiveOutput output)
    {
        bool[] skip = new bool[1];
        skip[0] = ValidateEntryInput(((TarHeader)Entries.GetItem(index)).GetPath(), index);
        NotifyPrompt(index, skip);
        if (!skip[0])
        {
            // With no reader and a true IsArchiveFile result, the attributes are refreshed from
            // the file system before writing.
            if (((TarHeader)Entries.GetItem(index)).GetReader() == null && IsArchiveFile(((TarHeader)Entries.GetItem(index)).GetPath()))
            {
                int flags = GetFileFlags(new FileNode(((TarHeader)Entries.GetItem(index)).GetPath()), true);
                ((TarHeader)Entries.GetItem(index)).SetRecordType(flags);
            }

            int attributes = ((TarHeader)Entries.GetItem(index)).GetRecordType();
            string password = ((TarHeader)Entries.GetItem(index)).GetOwnerGroup();
            if (password == null)
            {
                password = "";
            }

            // RequestEntryName gets a chance to replace the password through the one-element
            // array. A null stored value is treated as "".
            string[] names = new string[1]
            {
                password
            };
            RequestEntryName(index, names);
            if (!password.Equals(names[0]))
            {
                password = names[0];
            }

            // The entry's size field holds a tick count, so TicksToTime turns it back into the
            // last-write time. The file format becomes the strength, IsOpen the isUnicode flag,
            // GetMode the level and ContributorUri the readFromFile flag.
            ZipEntry entry = CreateEntry(((TarHeader)Entries.GetItem(index)).GetName(), ((TarHeader)Entries.GetItem(index)).GetPath(), attributes, ((TarHeader)Entries.GetItem(index)).GetLinkTarget(), ((TarHeader)Entries.GetItem(index)).GetReader(), PathUtil.TicksToTime(((TarHeader)Entries.GetItem(index)).GetSize()), output, ((TarHeader)Entries.GetItem(index)).GetFileFormat(), password, ((TarHeader)Entries.PeekItem(index)).IsOpen(), ((TarHeader)Entries.PeekItem(index)).GetMode(), ((TarHeader)Entries.PeekItem(index)).ContributorUri(), ((TarHeader)Entries.PeekItem(index)).GetRawHeader());
            if (IsAborted)
            {
                return;
            }

            ((TarHeader)Entries.PeekItem(index)).SetHeaderOffset(entry.GetLocalHeaderOffset());
            ((TarHeader)Entries.GetItem(index)).SetDataOffset(entry.GetUncompressedSize());
            ((TarHeader)Entries.GetItem(index)).SetEffectiveSize(entry.GetCompressedSize());
            ((TarHeader)Entries.GetItem(index)).SetWritable(true);
            ((TarHeader)Entries.GetItem(index)).SetChecksum(entry.GetRawFileName());
            NotifyPercent(index);
        }
    }

    /// <summary>
    /// Linear scan with case-sensitive string equality on entry names.
    /// </summary>
    public bool ContainsEntry(string name)
    {
        for (int k = 0; k < Entries.GetCount(); k++)
        {
            if (((TarHeader)Entries.GetItem(k)).GetName().Equals(name))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Adds the pending list entries to an existing archive file. Name clashes are resolved through
    /// NotifyOverwrite, and replaced entries are deleted first. Afterwards the archive is reloaded
    /// with Initialize.
    /// </summary>
    public void Append()
    {
        if (base.IsWindowsPlatform())
        {
            FailWithCode(125, "Component is busy.");
        }

        // Only a file at a non-empty ArchivePath can be appended to. In-memory and stream sources
        // are refused with code 121, and a file that is not accessible is refused with code 119.
        if (memoryArchive != null && memoryArchive.Length != 0)
        {
            FailWithCode(121, "Append not supported for in-memory archives.");
        }
        else if (InputSource2 != null)
        {
            FailWithCode(121, "Append not supported for streamed archives.");
        }
        else if (ArchivePath.Length == 0)
        {
            FailWithCode(121, "Append not supported for in-memory archives.");
        }
        else if (!new FileNode(ArchivePath).IsAccessible())
        {
            FailWithCode(119, "A valid archive filename must be specified.");
        }

        bool completed = false;
        try
        {
            // A separate instance loads the existing archive's entries. Its list is used for
            // ContainsEntry name checks, and it is passed to Engine.DeleteEntries, so this
            // object's own pending list stays untouched.
            ZipArchiveWriter appender = new ZipArchiveWriter(Progress, new object());
            appender.SetAbsoluteTimeout(GetQuiet());
            appender.SetKeepStructure(GetKeepStructure());
            appender.SetArchivePath(GetArchivePath());
            if (base.IsWindowsPlatform())
            {
                FailWithCode(125, "Component is busy.");
            }

            // Both branches open the same ZipArchiveFile. The else branch also sets State to 1
            // first.
            if (State == 1 && !Engine.HasPendingChanges())
            {
                Engine = new ZipArchiveFile(ArchivePath, CreateCompressor(), Encoding, Progress);
                appender.LoadEntries(Engine);
            }
            else
            {
                State = 1;
                Engine = new ZipArchiveFile(ArchivePath, CreateCompressor(), Encoding, Progress);
                appender.LoadEntries(Engine);
            }

            // selected is indexed like the pending list, and replaced like the entries already in
            // the archive file.
            bool[] selected = new bool[Entries.GetCount()];
            bool[] replaced = new bool[Engine.entryCount];
            bool hasReplacements = false;
            int added = 0;
            TotalSize = 0L;
            CurrentBytes = 0L;
            for (int k = 0; k < Entries.GetCount(); k++)
            {
                selected[k] = false;
                // Entries IsEntryUpToDate reports as current are neither counted nor written.
                if (!IsEntryUpToDate(k))
                {
                    TarHeader header = (TarHeader)Entries.GetItem(k);
                    // An entry that is not yet written and has no path and no reader is name-only.
                    // It is marked unreadable, a trailing '/' or '\' adds the directory bit 0x10,
                    // and a zero size is filled from ArrayCopier2.x() converted with
                    // PathUtil.TimeToTicks.
                    if (!header.CanWrite() && BufferHelper.IsNullOrEmpty(header.GetPath()) && header.GetReader() == null)
                    {
                        header.SetReadable(false);
                        if (header.GetName().EndsWith("/") || header.GetName().EndsWith("\\"))
                        {
                            header.SetRecordType(header.GetRecordType() | 0x10);
                        }

                        if (header.GetSize() == 0L)
                        {
                            long value = ArrayCopier2.x();
                            value = PathUtil.TimeToTicks(value);
                            header.SetSize(value);
                        }
                    }
                    else
                    {
                        header.SetReadable(true);
                    }

                    // include starts as the negation of the flag that CreateEntry receives as
                    // readFromFile.
                    bool include = !header.ContributorUri();
                    // For an unwritten entry whose ValidateEntryInput check is false, a name
                    // absent from the archive is included. A clash goes to NotifyOverwrite, where
                    // a rename takes precedence over overwriting. Overwriting marks the first
                    // existing entry with that name for deletion. If neither applies, error 133 is
                    // reported.
                    if (!header.CanWrite() && !ValidateEntryInput(header.GetPath(), k))
                    {
                        if (!appender.ContainsEntry(header.GetName()))
                        {
                            include = true;
                        }
                        else
                        {
                            string original = header.GetName();
                            string[] names = new string[1]
                            {
                                original
                            };
                            bool[] overwrite = new bool[1]
                            {
                                AllowOverwrite
                            };
                            NotifyOverwrite(names, overwrite);
                            bool renamed = !original.Equals(names[0]);
                            bool allowOverwrite = overwrite[0];
                            if (allowOverwrite || renamed)
                            {
                                if (renamed)
                                {
                                    include = true;
                                    header.SetName(names[0]);
                                }
                                else if (allowOverwrite)
                                {
                                    include = true;
                                    for (int j = 0; j < Engine.entryCount; j++)
                                    {
                                        if (original.Equals(Engine.GetEntry(j).GetFileName()))
                                        {
                                            replaced[j] = true;
                                            break;
                                        }
                                    }

                                    hasReplacements = true;
                                }
                            }
                        }

                        if (!include)
                        {
                            ReportError("File already exists in the archive.", 133, k, header.GetName());
                        }
                    }

                    // TotalSize sums the reader length or the stored effective size of each
                    // included entry, and feeds the Zip64 check below.
                    if (include)
                    {
                        selected[k] = true;
                        if (header.GetReader() != null)
                        {
                            TotalSize += header.GetReader().BaseStream.Length;
                        }
                        else
                        {
                            TotalSize += header.GetEffectiveSize();
                        }

                        added++;
                    }
                }
            }

            // Replaced entries are removed before anything is added. The file is then reopened,
            // because deletion rewrites the archive.
            if (hasReplacements)
            {
                State = 2;
                Engine.DeleteEntries(replaced, appender);
                CloseReader();
                Engine = new ZipArchiveFile(ArchivePath, CreateCompressor(), Encoding, Progress);
                State = 1;
            }

            if (added > 0)
            {
                ((ZipArchiveFile)Engine).SetComment(IsWindowsPlatform());
                // Zip64 is enabled when the current file size plus the added bytes exceeds the
                // threshold.
                if (new FileNode(ArchivePath).Size + TotalSize > ZipConstants.Zip64OffsetThreshold)
                {
                    ((ZipArchiveFile)Engine).SetZip64(true);
                }

                // Zip64 is forced once the existing plus added entry count passes 65534. This stays
                // under the 16-bit entry-count field, which tops out at 65535.
                if (Engine.entryCount + added > 65534)
                {
                    ((ZipArchiveFile)Engine).SetZip64(true);
                }

                State = 2;
                // NotifyPrompt can still skip a selected entry at write time. Appended entries get
                // an empty comment.
                for (int k = 0; k < Entries.GetCount(); k++)
                {
                    if (selected[k])
                    {
                        bool[] skip = new bool[1];
                        NotifyPrompt(k, skip);
                        if (skip[0])
                        {
                            continue;
                        }

                        TarHeader header = (TarHeader)Entries.GetItem(k);
                        int attributes = header.GetRecordType();
                        CreateEntry(header.GetName(), header.GetPath(), attributes, "", header.GetReader(), PathUtil.TicksToTime(header.GetSize()), (ArchiveOutput)(ZipArchiveFile)Engine, header.GetFileFormat(), header.GetOwnerGroup(), header.IsOpen(), header.GetMode(), header.ContributorUri(), header.GetRawHeader());
                        if (!IsAborted)
                        {
                            header.SetWritable(true);
                            NotifyPercent(k);
                        }
                    }
                }

                // An abort rolls back the partly written entry; otherwise Finish completes the
                // archive.
                if (IsAborted)
                {
                    ((ZipArchiveFile)Engine).RollbackEntry();
                }
                else
                {
                    ((ZipArchiveFile)Engine).Finish();
                }
            }

            // After a normal run the reader is closed and the list is reloaded from the updated
            // file, unless aborted. IsAborted is cleared either way.
            CloseReader();
            completed = true;
            State = 0;
            if (!IsAborted)
            {
                Initialize();
            }

            IsAborted = false;
        }
        catch (IOException ex)
        {
            FailWrapped(ex);
        }
        finally
        {
            // Initialize sets State to 1, so a successful reload keeps that state. Any other state
            // returns to idle.
            if (State != 1)
            {
                State = 0;
            }

            // If the try block did not finish, the reader is still closed. An IOException from
            // closing goes to FailWrapped.
            if (!completed)
            {
                try
                {
                    CloseReader();
                }
                catch (IOException ex3)
                {
                    FailWrapped(ex3);
                }
            }
        }
    }

    /// <summary>
    /// Reloads the entry list, then marks entries whose names match FileName but not Destination.
    /// Engine removes them, passing this object for callbacks, and the list is reloaded unless
    /// aborted.
    /// </summary>
    public void DeleteEntries(string FileName)
    {
        if (base.IsWindowsPlatform())
        {
            FailWithCode(125, "Component is busy.");
        }

        if (memoryArchive != null && memoryArchive.Length != 0)
        {
            FailWithCode(122, "Delete not supported for in-memory archives.");
        }

        try
        {
            Initialize();
            Engine.Reopen();
            State = 2;
            bool[] array = new bool[Entries.GetCount()];
            for (int k = 0; k < Entries.GetCount(); k++)
            {
                array[k] = (MatchesPattern(((TarHeader)Entries.GetItem(k)).GetName(), FileName, false) && !MatchesPattern(((TarHeader)Entries.GetItem(k)).GetName(), Destination, false));
            }

            Engine.DeleteEntries(array, this);
            State = 1;
            if (!IsAborted)
            {
                Initialize();
            }

            IsAborted = false;
        }
        catch (IOException ex)
        {
            FailWrapped(ex);
        }
    }

    /// <summary>
    /// Like DeleteEntries, but matching entries are rewritten from a snapshot taken before the
    /// reload. Changes the user made to list entries therefore survive Initialize replacing the
    /// list.
    /// </summary>
    public void UpdateEntries(string FileName)
    {
        if (base.IsWindowsPlatform())
        {
            FailWithCode(125, "Component is busy.");
        }

        if (memoryArchive != null && memoryArchive.Length != 0)
        {
            FailWithCode(122, "Delete not supported for in-memory archives.");
        }

        // settings.isHidden is set only by LoadEntries, so the archive must have been loaded
        // before updating, or the call fails with code 116.
        if (!settings.isHidden)
        {
            FailWithCode(116, "Please scan the archive first before updating.");
        }

        try
        {
            EntryList snapshot = new EntryList();
            for (int k = 0; k < Entries.GetCount(); k++)
            {
                try
                {
                    // If cloning throws, the snapshot holds the original object itself, which
                    // later changes to that entry can still affect.
                    snapshot.Add(((TarHeader)Entries.PeekItem(k)).Clone());
                }
                catch (Exception)
                {
                    snapshot.Add((TarHeader)Entries.PeekItem(k));
                }
            }

            Initialize();
            Engine.Reopen();
            State = 2;
            bool[] array = new bool[Entries.GetCount()];
            for (int k = 0; k < Entries.GetCount(); k++)
            {
                array[k] = (MatchesPattern(((TarHeader)Entries.GetItem(k)).GetName(), FileName, false) && !MatchesPattern(((TarHeader)Entries.GetItem(k)).GetName(), Destination, false));
            }

            Engine.UpdateEntries(array, snapshot, this);
            State = 1;
            if (!IsAborted)
            {
                Initialize();
            }

            IsAborted = false;
        }
        catch (IOException ex2)
        {
            FailWrapped(ex2);
        }
    }

    /// <summary>
    /// Stream source for Initialize, which takes priority over the in-memory and path sources.
    /// While it is set, Append refuses to run.
    /// </summary>
    public void SetStream(StreamAdapter value)
    {
        InputSource2 = value;
    }

    public StreamAdapter GetStream()
    {
        return InputSource2;
    }

    /// <summary>
    /// Destination stream for Validate. It is left open after writing unless
    /// CloseStreamAfterCompress is set.
    /// </summary>
    public void SetOutputStream(StreamAdapter value)
    {
        OutputStream = value;
    }

    /// <summary>
    /// Maps settings.depth to the codec. 1 uses the model order and SubAllocSize, 2 uses the block
    /// size, and 0 or any other value gives StoreCompressor.
    /// </summary>
    public CodecBase2 CreateCompressor()
    {
        return settings.depth switch
        {
            0 => new StoreCompressor(),
            1 => new PpmdEncoder2(GetThreadCulture(), GetSubAllocSize()),
            2 => new BlockEncoder2(settings.total),
            _ => new StoreCompressor(),
        };
    }

    /// <summary>
    /// Writes the listed entries to a new archive. In the idle phase it creates ActiveWriter. When
    /// CloseArchiveAfterCompress is off, the writer stays open and the phase becomes phaseOpen, so
    /// later calls skip setup and keep adding entries to the same writer.
    /// </summary>
    public override void Validate()
    {
        try
        {
            if (settings.index == phaseIdle)
            {
                // A false result from RunOperation ends the call before any output is created.
                if (!RunOperation())
                {
                    return;
                }

                State = 2;
                FileNode archiveFile = ((!ArchivePath.Equals("")) ? new FileNode(ArchivePath) : null);
                CodecBase2 compressor = CreateCompressor();
                // Writer choice by case: OutputStream with streaming reports progress through this
                // object. OutputStream without streaming passes no callback. Streaming with no
                // archive path uses a null stream. Streaming with a path writes a
                // FileOutputStream. Otherwise the file is opened "rw" with no callback.
                if (IsStreaming && OutputStream != null)
                {
                    ActiveWriter = new ZipOutputFacade(OutputStream, compressor, Encoding, this);
                }
                else if (OutputStream != null)
                {
                    ActiveWriter = new ZipOutputFacade(OutputStream, compressor, Encoding, (IArchive)null);
                }
                else if (IsStreaming && archiveFile == null)
                {
                    ActiveWriter = new ZipOutputFacade((StreamAdapter)null, compressor, Encoding, this);
                }
                else if (IsStreaming)
                {
                    StreamAdapter stream = new FileOutputStream(archiveFile);
                    ActiveWriter = new ZipOutputFacade(stream, compressor, Encoding, this);
                }
                else
                {
                    ActiveWriter = new ZipOutputFacade(new StreamFile(archiveFile, "rw"), compressor, Encoding);
                }

                ActiveWriter.SetOffset(IsMasterThreadEnabled());
                ActiveWriter.SetEncodingFlag(true);
                ActiveWriter.SetComment(Comment);
                if (TotalSize > ZipConstants.Zip64OffsetThreshold || forceZip64)
                {
                    ActiveWriter.SetZip64(true);
                }

                // Zip64 is also forced for 65534 or more entries, keeping below the 16-bit
                // entry-count field.
                if (Entries.GetCount() >= 65534)
                {
                    ActiveWriter.SetZip64(true);
                }

                if (!LastPath.Equals("") && (IsStreaming || OutputStream != null) && !StreamingEncryption)
                {
                    FailWithCode(106, "Streaming not supported while encrypting zip files.");
                }

                if (!ThrowPendingErrors())
                {
                    settings.index = phaseOpen;
                }
            }
            else
            {
                base.IsMasterThreadEnabled();
            }

            // Only entries whose SkipFlags value is true are written, and the loop skips the rest
            // once an abort is seen.
            for (int k = 0; k < Entries.GetCount(); k++)
            {
                if (SkipFlags[k] && !IsAborted)
                {
                    WriteEntry(k, ActiveWriter);
                }
            }

            // Finish is skipped after an abort. The writer is closed unless it wraps a caller's
            // OutputStream that should stay open.
            if (ThrowPendingErrors())
            {
                if (!IsAborted)
                {
                    ActiveWriter.Finish();
                }

                if (OutputStream == null || CloseStreamAfterCompress)
                {
                    ActiveWriter.Close();
                }

                ActiveWriter = null;
                settings.index = phaseIdle;
            }
        }
        catch (Exception ex)
        {
            // Any failure returns to the idle phase and closes the writer, ignoring close errors.
            // IOException goes to FailWrapped, OpmlException is rethrown as is, and any other type
            // becomes code 700 with its type name.
            settings.index = phaseIdle;
            try
            {
                if ((OutputStream == null || CloseStreamAfterCompress) && ActiveWriter != null)
                {
                    ActiveWriter.Close();
                }
            }
            catch (Exception)
            {
            }

            State = 0;
            if (ex is IOException)
            {
                FailWrapped(ex);
            }
            else
            {
                if (ex is OpmlException)
                {
                    throw;
                }

                string typeName = ex.GetType().Name;
                throw new OpmlException(700, "Unknown exception type (" + typeName + "): " + OpmlException.GetErrorText(ex));
            }
        }

        State = 0;
        // On abort the writer is closed and the file at ArchivePath is removed, ignoring errors
        // from either step, and Reset restores the defaults.
        if (IsAborted)
        {
            try
            {
                if (ActiveWriter != null && (OutputStream == null || CloseStreamAfterCompress))
                {
                    ActiveWriter.Close();
                }
            }
            catch (Exception)
            {
            }

            ActiveWriter = null;
            try
            {
                new FileNode(ArchivePath).TryRemove();
            }
            catch (Exception)
            {
            }

            Reset();
        }
    }

    /// <summary>
    /// Rebuilds the list from source, one entry per archive entry in order. The last-modified time
    /// is stored as ticks in the size field, which WriteEntry and Append convert back. Every entry
    /// gets LastPath as its owner group and is marked written.
    /// </summary>
    private void LoadEntries(ZipArchiveFile2 source)
    {
        Entries.Clear();
        for (int k = 0; k < source.entryCount; k++)
        {
            ZipEntry entry = source.GetEntry(k);
            AddNewEntry();
            ((TarHeader)Entries.GetItem(k)).SetSize(PathUtil.TimeToTicks(entry.GetLastModified()));
            ((TarHeader)Entries.GetItem(k)).SetName(ByteTransforms.DecodeString(GetEntryName(entry.GetFileName()), '\u00a0', 'á', 767, '˹'));
            ((TarHeader)Entries.GetItem(k)).SetPath(ByteTransforms.DecodeString(ToNativeSeparators(entry.GetFileName()), '\u00a0', 'á', 795, '̝'));
            ((TarHeader)Entries.GetItem(k)).SetDataOffset(entry.GetUncompressedSize());
            ((TarHeader)Entries.GetItem(k)).SetEffectiveSize(entry.GetCompressedSize());
            ((TarHeader)Entries.GetItem(k)).SetRecordType(entry.GetFlags());
            ((TarHeader)Entries.GetItem(k)).SetLinkTarget(entry.GetComment());
            ((TarHeader)Entries.GetItem(k)).SetOwnerGroup(LastPath);
            ((TarHeader)Entries.GetItem(k)).SetExtendedHeader(entry.GetUseCrc());
            ((TarHeader)Entries.GetItem(k)).SetHeaderOffset(entry.GetLocalHeaderOffset());
            ((TarHeader)Entries.GetItem(k)).SetFileFormat(entry.IsStrongEncryption() ? entry.GetAesStrength() : 0);
            ((TarHeader)Entries.GetItem(k)).SetWritable(true);
        }

        Comment = source.comment;
        // Marks the entries as loaded, which UpdateEntries requires.
        settings.isHidden = true;
    }

    /// <summary>
    /// Opens the archive source in priority order: stream, then non-empty byte array, then path. An
    /// empty path fails with code 119. Any earlier engine is closed first. After loading, a
    /// transaction is begun. On failure the list is cleared and the error is wrapped.
    /// </summary>
    public override void Initialize()
    {
        if (base.IsWindowsPlatform())
        {
            FailWithCode(125, "Component is busy.");
        }

        State = 1;
        try
        {
            if (Engine != null)
            {
                CloseReader();
            }

            if (InputSource2 != null)
            {
                Engine = new ZipArchiveFile2(InputSource2, Encoding, Progress, settings.isRoot);
            }
            else if (memoryArchive != null && memoryArchive.Length != 0)
            {
                Engine = new ZipArchiveFile2(memoryArchive, Encoding, Progress, settings.isRoot);
            }
            else
            {
                if (ArchivePath.Equals(""))
                {
                    FailWithCode(119, "A valid archive filename must be specified.");
                }

                Engine = new ZipArchiveFile2(ArchivePath, Encoding, Progress, settings.isRoot);
            }

            Engine.SetTimestampsFlag(settings.isComplete);
            LoadEntries(Engine);
            Engine.BeginTransaction();
        }
        catch (Exception X)
        {
            Entries.Clear();
            ((ArchiveEngine)this).AreEventsSynchronized();
            FailWrapped(X);
        }
    }

    /// <summary>
    /// Before an entry is processed, a non-empty owner group is turned into bytes and set as the
    /// engine's password.
    /// </summary>
    protected internal override void OnEntryStarting(int i)
    {
        string password = ((TarHeader)Entries.PeekItem(i)).GetOwnerGroup();
        if (!string.Equals(password, ""))
        {
            Engine.SetPassword(ToPasswordBytes(password));
        }
    }

    /// <summary>
    /// BeginOperation and EndOperation reopen the engine and then begin a new transaction, matching
    /// the state Initialize leaves behind.
    /// </summary>
    protected internal override void BeginOperation()
    {
        Engine.Reopen();
    }

    protected internal override void EndOperation()
    {
        Engine.BeginTransaction();
    }

    protected internal void CloseReader()
    {
        if (Engine != null)
        {
            Engine.CancelTransaction();
        }
    }

    /// <summary>
    /// Extracts entry i. For a directory entry (bit 16) it only creates the folder under BasePath
    /// when writing to files. Other entries go through ExtractFile, and their attributes are
    /// applied afterwards. Error 105 asks the callback for a password and retries.
    /// </summary>
    protected internal override void ProcessEntry(int i)
    {
        try
        {
            if ((Engine.GetEntry(i).GetFlags() & 16) != 0)
            {
                if (((TarHeader)Entries.GetItem(i)).GetPath().Length > 0 && WriteToFile)
                {
                    string directory = string.Concat(BasePath, ((TarHeader)Entries.GetItem(i)).GetPath());
                    // The directory must resolve inside BasePath; otherwise the call fails with
                    // code 113 before anything is created.
                    if (!IsWithinBase(BasePath, ((TarHeader)Entries.GetItem(i)).GetPath()))
                    {
                        FailWithCode(113, "Directory path in archive entry lies outside the extraction folder.");
                    }

                    if (!new FileNode(directory).IsAccessible() && !new FileNode(directory).EnsureDirectory())
                    {
                        FailWithCode(113, "Failed to create necessary directories.");
                    }
                }
            }
            else if (ExtractFile(((TarHeader)Entries.GetItem(i)).GetPath(), ((TarHeader)Entries.GetItem(i)).GetName(), Engine.OpenEntryStream(i), Engine.GetEntry(i).GetLastModified(), i) && !IsAborted && WriteToFile && !((TarHeader)Entries.GetItem(i)).GetPath().Equals(""))
            {
                SetFileFlags(new FileNode(string.Concat(BasePath, ((TarHeader)Entries.GetItem(i)).GetPath())), ((TarHeader)Entries.GetItem(i)).GetRecordType());
            }
        }
        catch (IOException ex)
        {
            FailWrapped(ex);
        }
        catch (OpmlException ex2)
        {
            // For code 105 the callback receives an empty name slot. An empty reply rethrows.
            // Otherwise the reply becomes the entry's password, is pushed to the engine and the
            // entry is retried, recursing for as long as 105 recurs.
            if (ex2.GetCode() == 105)
            {
                string[] array = new string[1]
                {
                    ""
                };
                RequestEntryName(i, array);
                if (array[0].Length == 0)
                {
                    throw;
                }

                ((TarHeader)Entries.PeekItem(i)).SetOwnerGroup(array[0]);
                OnEntryStarting(i);
                ProcessEntry(i);
            }
            else
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Resolves both paths to full form and compares them case-insensitively. A root from an empty
    /// base, or a base ending in a separator, gets a trailing separator. For example, base "/out/"
    /// with "a/b" gives "/out/a/b" (true), while "../x" gives "/x" (false). A path equal to the
    /// root itself also passes.
    /// </summary>
    private static bool IsWithinBase(string basePath, string relativePath)
    {
        string prefix = basePath ?? "";
        string root = Path.GetFullPath(prefix.Length == 0 ? "." : prefix);
        if (prefix.Length == 0 || prefix.EndsWith("\\") || prefix.EndsWith("/"))
        {
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
        }

        string full = Path.GetFullPath(string.Concat(prefix, relativePath));
        return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || (full + Path.DirectorySeparatorChar).Equals(root, StringComparison.OrdinalIgnoreCase);
    }

    protected internal override void ReleaseResources()
    {
        if (Engine != null)
        {
            CloseReader();
        }
    }

    /// <summary>
    /// Clears the archive password (also on every entry through SetDestination), the comment and
    /// text marking, the starting offset, the loaded flag, the platform flag and Zip64 forcing, and
    /// returns the write phase to idle.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        SetDestination("");
        SetArchiveComment("");
        SetMarkAsText(false);
        settings.ticks = 0L;
        settings.isHidden = false;
        settings.isComplete = false;
        forceZip64 = false;
        settings.index = phaseIdle;
    }

    /// <summary>
    /// The names array is both input and output. Without an IArchiveCallback2 callback it is left
    /// unchanged, so callers keep their original value.
    /// </summary>
    public void RequestEntryName(int index, string[] names)
    {
        if (Progress != null && Progress is IArchiveCallback2)
        {
            ((IArchiveCallback2)Progress).NotifyEntries(index, names);
        }
    }
}
}
