/*
 * Streams data through a block encoder into an archive, and reads entries back out of an archive
 * one at a time. ArchiveCompressor keeps both paths in one object. Compress copies a source
 * stream, or the file named by entry.Name, into an EncodingStream. Extraction opens a
 * PendingBuffer reader, reads each header, then writes each entry out under a name built from
 * entry.Issuer, entry.Name and fileName. Its State field and the shared entry record tie the steps
 * together, so each header read must come before its extract. The file also holds a content-type
 * record, a zlib wrapper that works in chunks, and a growable memory stream.
 */
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    using System;
    using System.IO;

    /// <summary>
    /// Uses State as a phase marker: 2 while Compress runs, 3 while ExtractNext runs, 1 after
    /// either finishes, and 0 from PrepareArchive when more entries remain.
    /// </summary>
    internal sealed class ArchiveCompressor : ArchiveBase, IByteSink
    {
        /// <summary>
        /// Block size passed to every EncodingStream. It starts at 9, GetAlgorithm resets it to 9,
        /// and the BlockSize setting reads or changes it.
        /// </summary>
        private int blockSize;

        /// <summary>
        /// Source for Compress. When it is null, Compress opens the file named by entry.Name
        /// instead.
        /// </summary>
        private StreamAdapter inputStream;

        /// <summary>
        /// Keeps the last array given to LoadBuffer so that GetHeaders can return it.
        /// </summary>
        private byte[] inputData;
        /// <summary>
        /// Shared record for both paths. Name is the file to compress and the base name for
        /// extraction, Issuer is the extraction directory prefix, Index counts entries, IsValid
        /// marks a header as read, IsRevoked holds MergeExtractedData, and Info is the open archive
        /// reader.
        /// </summary>
        private CertificateHolder.CertificateRecord entry;

        public ArchiveCompressor(object comp, object parent) : base(parent)
        {
            {
                entry.Index = 0;
                this.blockSize = 9;
                entry.IsValid = false;
                entry.IsRevoked = false;
                entry.Name = "";
                entry.Issuer = "";
                this.inputStream = null;
                entry.Info = null;
                this.inputData = new byte[0];
            }

            // A listener is stored only when comp is an ArchiveSinkBase. For any other object the
            // base class keeps whatever listener it already has.
            if (!(comp is ArchiveSinkBase))
            {
                return;
            }

            this.listener = (ArchiveSinkBase)comp;
        }

        /// <summary>
        /// Handles three setting names here and passes every other name to the base class. A query
        /// returns the current value through NumberBlock.JoinPair, and a set returns an empty
        /// string.
        /// </summary>
        protected internal override string ApplySetting(IConfigReader setting)
        {
            if (setting.Matches("writetoprogressevent"))
            {
                if (setting.IsQuery())
                {
                    return (string)NumberBlock.JoinPair<object, object>("", base.IsFlagSet(), 558, 619);
                }

                SetStreaming(setting.GetBoolValue());
                return "";
            }

            if (setting.Matches("BlockSize"))
            {
                if (setting.IsQuery())
                {
                    return (string)NumberBlock.JoinPair<object, object>("", this.blockSize, 26, 95);
                }

                this.blockSize = setting.GetIntValue();
                return "";
            }

            if (setting.Matches("MergeExtractedData"))
            {
                if (setting.IsQuery())
                {
                    return (string)NumberBlock.JoinPair<object, object>("", entry.IsRevoked, 770, 839);
                }

                entry.IsRevoked = setting.GetBoolValue();
                return "";
            }

            return base.ApplySetting(setting);
        }

        public string GetBuffer()
        {
            return entry.Name;
        }

        /// <summary>
        /// Rejected while State is 2, so the source name cannot change in the middle of Compress.
        /// The value is stored after GetRelativePath converts it.
        /// </summary>
        public void SetEntryName(string value)
        {
            if (this.State == 2)
            {
                this.ThrowError(125, "Component is busy.");
            }

            this.entry.Name = this.GetRelativePath(value);
        }

        public void SetInputStream(StreamAdapter value)
        {
            this.inputStream = value;
        }

        /// <summary>
        /// Closing any open reader here makes the next extraction reopen the archive from the new
        /// file name.
        /// </summary>
        public override void SetFileName(string value)
        {
            base.SetFileName(value);
            this.ProcessPending();
        }

        /// <summary>
        /// Runs the base class GetCompressionId, hands the bytes to SetArchiveData, and then clears
        /// fileName.
        /// </summary>
        public void CompressBuffer(byte[] value)
        {
            if (this.IsBusy())
            {
                this.ThrowError(125, "Component is busy.");
            }

            base.GetCompressionId();
            this.SetArchiveData(value);
            this.fileName = "";
        }

        /// <summary>
        /// Wraps the bytes in a ByteStream2 and installs it as inputStream, so the next Compress
        /// reads from memory instead of the entry.Name file.
        /// </summary>
        public void LoadBuffer(byte[] value)
        {
            ByteStream2 stream;
            if (this.IsBusy())
            {
                this.ThrowError(125, "Component is busy.");
            }

            base.GetCompressionId();
            stream = new ByteStream2(value);
            this.inputData = value;
            this.SetInputStream(stream);
        }

        /// <summary>
        /// Returns the array last given to LoadBuffer, or an empty array when inputData is null. No
        /// copy is made.
        /// </summary>
        public byte[] GetHeaders(
        )
        {
            byte[] result;
            if (this.inputData == null)
            {
                result = new byte[0];
            }
            else
            {
                result = this.inputData;
            }

            return result;
        }

        /// <summary>
        /// Drops any open reader so the next read builds a PendingBuffer over this stream.
        /// </summary>
        public void SetArchiveStream(StreamAdapter value)
        {
            this.archiveStream = value;
            this.ProcessPending();
        }

        /// <summary>
        /// When this is a StreamAdapter, Compress writes into it instead of opening fileName, and
        /// CloseStreamAfterCompress decides whether it is closed afterwards.
        /// </summary>
        public void SetOutputStream(StreamAdapter value)
        {
            this.destinationStream = value;
        }

        public string IsIndenting()
        {
            return entry.Issuer;
        }

        /// <summary>
        /// Sets the directory prefix that BuildEntryName puts in front of extracted names. A
        /// separator is added when the given value lacks one, so "out" becomes "out" followed by
        /// AltSeparatorChar.
        /// </summary>
        public void SetFileHashAlgorithm(string value)
        {
            this.entry.Issuer = this.GetRelativePath(value);
            // An empty value gets no separator, so clearing the prefix leaves Issuer empty and
            // BuildEntryName then uses entry.Name as it stands.
            if (!("" == (value)) && !(this.EndsWithSeparator(value)))
            {
                this.entry.Issuer = this.entry.Issuer + ArchiveBase.AltSeparatorChar;
            }

        }

        /// <summary>
        /// Compresses with append set to false, so CheckOutputFile validates the output name and
        /// the output file is opened without appending.
        /// </summary>
        public void StopCompression(
        )
        {
            if (this.IsBusy())
            {
                this.ThrowError(125, "Component is busy.");
            }

            this.Cancelled = false;
            this.Compress(false);
        }

        /// <summary>
        /// Same as StopCompression except that append is true, which skips ValidateOutputFile and
        /// opens the output file for appending.
        /// </summary>
        public void GetCompressionId(
        )
        {
            if (this.IsBusy())
            {
                this.ThrowError(125, "Component is busy.");
            }

            this.Cancelled = false;
            this.Compress(true);
        }

        /// <summary>
        /// Extracts every entry in the archive. Each loop pass reads a header and then extracts one
        /// entry through PrepareArchive. PrepareArchive calls ReadOutputBytes too, but IsValid is
        /// already true by then, so that second call does nothing.
        /// </summary>
        public void GetFileHashAlgorithm(
        )
        {
            ((SessionBase)this).IsFlagSet();
            this.EnsureReader();
            ((SessionBase)this).IsFlagSet();
            this.Cancelled = false;
            // The loop stops when no entries remain, or when PrepareArchive sets State to 1 after
            // the last entry and has already closed the reader.
            while (this.IsFlagSet())
            {
                this.ReadOutputBytes();
                this.PrepareArchive();
                if (this.State == 1)
                {
                    break;
                }
            }

            // Closes a reader that is still open when the loop ends, such as one opened on an
            // archive with no entries. Close failures are ignored.
            try
            {
                if (entry.Info != null)
                {
                    entry.Info.Close();
                }

            }
            catch (Exception )
            {

            }

        }

        /// <summary>
        /// Extracts exactly one entry per call. It reads the header if that is still pending, then
        /// extracts the entry, then sets State by whether more entries follow.
        /// </summary>
        public void PrepareArchive(
        )
        {
            if (this.IsBusy())
            {
                this.ThrowError(125, "Component is busy.");
            }

            this.Cancelled = false;
            this.ReadOutputBytes();
            this.ExtractNext();
            // While more entries remain, state goes back to 0 and the reader stays open for the
            // next call. After the last entry the reader is closed and dropped, so a later call
            // opens the archive again.
            if (this.IsFlagSet())
            {
                this.State = 0;
                return;
            }

            this.State = 1;
            if (entry.Info != null)
            {
                entry.Info.Close();
                entry.Info = null;
            }

        }

        /// <summary>
        /// Resets the component to its defaults. SetFileName("") also closes any open reader
        /// through ProcessPending. entry.IsRevoked is not changed here.
        /// </summary>
        public void GetAlgorithm(
        )
        {
            this.SetFileName("");
            base.SetSuppressPrompts(false);
            this.SetStreaming(false);
            this.SetFileHashAlgorithm("");
            this.SetInputString("");
            this.Cancelled = false;
            entry.IsValid = false;
            entry.Index = 0;
            this.inputStream = null;
            entry.Name = "";
            this.blockSize = 9;
            this.inputData = new byte[0];
        }

        /// <summary>
        /// Closes and drops the reader. The finally block sets Info to null even when Close fails,
        /// and that failure is rethrown as an OpmlException.
        /// </summary>
        protected internal override void ProcessPending(
        )
        {
            if (entry.Info != null)
            {
                try
                {
                    entry.Info.Close();
                }
                catch (Exception exception1)
                {
                    throw new OpmlException(exception1);
                }
                finally
                {
                    entry.Info = null;
                }
            }

        }

        /// <summary>
        /// Opening the reader is attempted here as a side effect. An OpmlException from that
        /// attempt is swallowed, so a missing or unreadable archive just reports no more entries.
        /// </summary>
        public bool IsFlagSet(
        )
        {
            try
            {
                this.EnsureReader();
            }
            catch (OpmlException)
            {
            }

            return entry.Info != null ? entry.Info.HasNextEntry() : false;
        }

        /// <summary>
        /// Reads the next entry header once and marks it with IsValid. ExtractNext clears IsValid
        /// at its end, so the next call moves on to the following header.
        /// </summary>
        public void ReadOutputBytes(
        )
        {
            if (this.IsBusy())
            {
                this.ThrowError(125, "Component is busy.");
            }

            // Either a caller-supplied archive stream or a non-empty file name is required.
            // Otherwise error 119 is raised.
            if (!(this.archiveStream != null) && "" == (this.fileName))
            {
                this.ThrowError(119, "A valid archive filename must be specified.");
            }

            if (!(entry.IsValid))
            {
                try
                {
                    this.EnsureReader();
                    if (this.IsFlagSet())
                    {
                        entry.Info.ReadNextHeader();
                    }

                    entry.IsValid = true;
                }
                catch (OpmlException exception1)
                {
                    // On failure the reader is always dropped. Its underlying file is closed only
                    // when this object opened it, meaning there is no caller-supplied
                    // archiveStream.
                    if (entry.Info != null)
                    {
                        if (this.archiveStream == null)
                        {
                            entry.Info.Close();
                        }

                        entry.Info = null;
                    }

                    throw exception1;
                }

            }

        }

        /// <summary>
        /// Called by EncodingStream when Streaming is on. It passes the data and its length to
        /// ReportProgress together with the running input offset.
        /// </summary>
        public void WriteSafely(byte[] Data, int Position, int Length)
        {
            this.ReportProgress(Data, Length, this.fileName, this.lastOffset);
        }

        /// <summary>
        /// Runs one compression pass. The pass checks the callback, validates the output, opens the
        /// source and sink as needed, and encodes the data in BufferSize chunks. State is 2 during
        /// the pass and is set back to 1 in the finally block on every exit.
        /// </summary>
        private void Compress(bool append)
        {
            this.lastOffset = 0;
            StreamAdapter source = this.inputStream;
            object target = this.destinationStream;
            EncodingStream encoder = null;
            try
            {
                try
                {
                    bool[] skip = new bool[1];
                    // The callback gets entry index 0 and can set skip[0]. A skip returns before
                    // anything is opened, and State still returns to 1.
                    this.NotifyPassword(0, skip);
                    if (skip[0])
                    {
                        return;
                    }

                    this.CheckOutputFile(append);
                    if (source == null)
                    {
                        source = new FileStreamReader(entry.Name);
                    }

                    this.totalSize = source.GetLength();
                    this.State = 2;
                    // Without a caller-supplied StreamAdapter, the output is a FileOutputStream on
                    // fileName. When fileName is empty, the output is null.
                    if (target as StreamAdapter == null)
                    {
                        FileOutputStream sink;
                        if (!("" == (this.fileName)))
                        {
                            sink = new FileOutputStream(this.fileName, append);
                        }
                        else
                        {
                            sink = null;
                        }

                        target = sink;
                    }

                    StreamAdapter output = target as StreamAdapter;
                    IByteSink progressSink;
                    // With Streaming on, the encoder reports the encoded bytes through
                    // WriteSafely. With it off, ReportProgress is called here once per input
                    // chunk, with no data attached.
                    if (this.Streaming)
                    {
                        progressSink = this;
                    }
                    else
                    {
                        progressSink = null;
                    }

                    encoder = new EncodingStream(output, this.blockSize, progressSink);
                    byte[] buffer = new byte[ArchiveBase.BufferSize];
                    int count;
                    // lastOffset counts input bytes read, so reads of 100 and then 40 bytes report
                    // offsets 100 and then 140. Setting Cancelled stops the loop before the next
                    // chunk is written.
                    while ((count = source.ReadRange(buffer, 0, ArchiveBase.BufferSize)) > 0 && !(this.Cancelled))
                    {
                        this.lastOffset = this.lastOffset + count;
                        if (!(this.Streaming))
                        {
                            this.ReportProgress(null, 0, this.fileName, this.lastOffset);
                        }

                        encoder.WriteBlock(buffer, 0, count);
                        this.WaitForData(0);
                    }

                    source.Close();
                    encoder.Finish();
                    // A caller-supplied destination is left open only when
                    // CloseStreamAfterCompress is false. An output stream opened here is always
                    // closed.
                    if (!(this.destinationStream != null && !(this.CloseStreamAfterCompress)))
                    {
                        if (target as StreamAdapter != null)
                        {
                            (target as StreamAdapter).Close();
                        }

                    }

                    // When the pass is cancelled and DeleteOnAbort is set, the partial output file
                    // is deleted and Cancelled is cleared.
                    if (this.Cancelled && this.DeleteOnAbort)
                    {
                        new FileNode(this.fileName).Delete();
                        this.Cancelled = false;
                    }

                    this.NotifyPercentDone(0);
                    this.WaitForData(0);
                }
                catch (Exception exception)
                {
                    // Closes the source, closes the target and finishes the encoder, ignoring any
                    // failure in these steps, so the exception that is rethrown is the first one.
                    try
                    {
                        if (source != null)
                        {
                            source.Close();
                        }

                        if (target as StreamAdapter != null)
                        {
                            (target as StreamAdapter).Close();
                        }

                        if (encoder != null)
                        {
                            encoder.Finish();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    base.ThrowWrapped(exception);
                }
            }
            finally
            {
                this.State = 1;
            }
        }

        /// <summary>
        /// Extracts the entry under the current header into a file named by BuildEntryName.
        /// Afterwards it restores entry.Name, sets State to 1 and clears IsValid, so the next
        /// ReadOutputBytes moves to the next header.
        /// </summary>
        private void ExtractNext(
        )
        {
            if (this.archiveStream == null && "" == (this.fileName))
            {
                this.ThrowError(119, "A valid archive stream or filename must be specified.");
            }

            // entry.Name is swapped for the built name while the callback runs and is restored in
            // the finally block. The caller's value therefore survives every entry.
            string previousName = entry.Name;
            string entryName = this.BuildEntryName();
            entry.Name = entryName;
            try
            {
                try
                {
                    this.lastOffset = 0;
                    this.EnsureReader();
                    this.totalSize = entry.Info.GetSize();
                    if (this.IsFlagSet())
                    {
                        entry.Info.SetExpectHeader(false);
                    }

                    this.State = 3;
                    bool[] skip = new bool[1];
                    string nameBefore = entry.Name;
                    this.NotifyPassword(entry.Index, skip);
                    // If the callback changed entry.Name, ignoring case, the output name is
                    // rebuilt from the new value.
                    if (!(PemEncodingHelper.EqualsIgnoreCase(entry.Name, nameBefore)))
                    {
                        entryName = this.BuildEntryName();
                    }

                    // A skipped entry, or one that ExtractEntry declines, is drained byte by byte
                    // so the reader ends up at the next entry.
                    if (skip[0])
                    {
                        this.SkipRemaining();
                    }
                    else
                    {
                        DateTime now = TokenBuffer.CurrentTimestamp(396, 455);
                        long modified = TimeConverter.FromTicks(Block16CipherTransform.ComputeTickValue(ref now, 884, '\u0320'));
                        // The last argument is true only for entries after the first, and only
                        // when MergeExtractedData (entry.IsRevoked) is set. In that case
                        // BuildEntryName also leaves out the index prefix.
                        if (!(this.ExtractEntry(entryName, entryName, entry.Info, modified, 0, entry.Index != 0 && entry.IsRevoked)))
                        {
                            this.SkipRemaining();
                        }

                    }

                    if (!(this.Cancelled) && !(skip[0]))
                    {
                        this.NotifyPercentDone(entry.Index);
                        this.WaitForData(0);
                    }

                    // Index advances even for skipped entries, and it feeds the numeric prefix in
                    // BuildEntryName.
                    entry.Index = entry.Index + 1;
                }
                catch (Exception exception10)
                {
                    // Drops the reader before rethrowing, so a failed entry means the next call
                    // reopens the archive from the start.
                    try
                    {
                        if (entry.Info != null)
                        {
                            entry.Info.Close();
                        }

                        entry.Info = null;
                    }
                    catch (Exception)
                    {
                    }

                    this.ThrowWrapped(exception10);
                }
            }
            finally
            {
                entry.Name = previousName;
                this.State = 1;
                entry.IsValid = false;
            }

        }

        /// <summary>
        /// Returns true for a name ending in '/' or '\\', and false for an empty string.
        /// </summary>
        private bool EndsWithSeparator(string s)
        {
            if (!("" == (s)))
            {
                char last = s[s.Length - 1];
                return last == '/' || last == '\\';
            }

            return false;
        }

        /// <summary>
        /// Validates the output only when fileName is non-empty. ValidateOutputFile works through a
        /// one-element array, so it may replace the name. Writing onto the source file raises error
        /// 112.
        /// </summary>
        private void CheckOutputFile(bool append)
        {
            if (!("" == (this.fileName)))
            {
                if (!(append))
                {
                    string[] names = new string[1];
                    names[0] = this.fileName;
                    this.ValidateOutputFile(names, 0, false);
                    this.fileName = names[0];
                }

                string targetPath = new FileNode(this.fileName).GetCanonicalPath();
                // The self-compression check applies only when the source is the entry.Name file.
                // An in-memory or stream source compares against an empty string.
                string sourcePath = null == this.inputStream ? new FileNode(entry.Name).GetCanonicalPath() : "";
                if (targetPath == sourcePath)
                {
                    this.ThrowError(112, "File cannot be compressed to itself.");
                }

            }

        }

        private void SkipRemaining(
        )
        {
            if (entry.Info != null)
            {
                while (entry.Info.ReadByte() != -1)
                {
                }
            }

        }

        /// <summary>
        /// Opens the reader at most once, from archiveStream when it is set and otherwise from
        /// fileName. With neither set, Info stays null. An IOException closes any reader that was
        /// partly made and is rethrown as an OpmlException.
        /// </summary>
        private void EnsureReader(
        )
        {
            if (entry.Info == null)
            {
                try
                {
                    if (this.archiveStream != null)
                    {
                        entry.Info = new PendingBuffer(this.archiveStream);
                        // CloseStreamAfterExtract decides whether closing the reader also closes
                        // the caller's stream.
                        entry.Info.SetCloseBaseStream(this.CloseStreamAfterExtract);
                    }
                    else if (0 < this.fileName.Length)
                    {
                        FileNode file = new FileNode(this.fileName);
                        FileStreamReader stream = new FileStreamReader(this.fileName);
                        entry.Info = new PendingBuffer(stream, file.Length);
                    }

                }
                catch (IOException exception39)
                {
                    try
                    {
                        if (entry.Info != null)
                        {
                            entry.Info.Close();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    throw new OpmlException(exception39);
                }

                // Each time the reader is created, the entry count restarts at 0 and the header is
                // marked unread.
                entry.Index = 0;
                entry.IsValid = false;
            }

        }

        /// <summary>
        /// Builds the output path. With no Issuer, entry.Name is used as given. Otherwise the name
        /// is the Issuer, then an optional "N_" index prefix, then a base name with any ".bz2"
        /// removed. For example, Issuer "out/", no entry name, fileName "data.txt.bz2" and Index 2
        /// give "out/2_data.txt".
        /// </summary>
        private string BuildEntryName()
        {
            if (0 == (entry.Issuer.Length) && 0 == (entry.Name.Length))
            {
                return "";
            }

            string name = "";
            if (!(0 >= (entry.Issuer.Length)))
            {
                // EnsureDirectory runs for the Issuer prefix before any name is built on it.
                this.EnsureDirectory(entry.Issuer);
                name = entry.Issuer;
            }

            string directory = this.GetDirectoryName(entry.Name);
            if (0 == (entry.Issuer.Length) && 0 < (entry.Name.Length))
            {
                name = name + entry.Name;
            }
            else
            {
                bool useEntryName = 0 == (directory.Length) && 0 < (entry.Name.Length);
                // The base name comes from entry.Name when GetDirectoryName returns an empty
                // string for it and entry.Name is non-empty. In every other case it comes from the
                // archive file name.
                string baseName = this.GetFileNameFromPath(useEntryName ? entry.Name : this.fileName);
                // The check uses lowercase, so ".BZ2" is removed as well.
                if (baseName.ToLower().EndsWith(".bz2", StringComparison.Ordinal))
                {
                    baseName = baseName.Substring(0, baseName.Length - 4);
                }

                // The first entry never gets a prefix. Later entries get one only when the base
                // name comes from fileName and MergeExtractedData is off.
                if (0 < entry.Index && !(useEntryName) && !(entry.IsRevoked))
                {
                    name = name + "" + entry.Index + "_";
                }

                name = name + baseName;
            }

            if (0 == (name.Length))
            {
                name = "noname";
            }

            return name;
        }
    }

    /// <summary>
    /// Holds one content-type row: whether it is an override, the part name or extension, and the
    /// content type.
    /// </summary>
    internal sealed class ContentTypeEntry
    {

        public bool OverrideFlag;

        public string PartOrExtension;

        public string ContentType;

        public ContentTypeEntry(
        )
        {
        }

        /// <summary>
        /// An element whose local name is "Override" sets OverrideFlag. Attributes are read from
        /// NamespaceDeclarations. Extension and PartName share one field, so if both appear, the
        /// later one wins.
        /// </summary>
        public ContentTypeEntry(XmlElement o)
        {
            int index;
            QualifiedName attribute;
            if ("Override" == (o.GetLocalName()))
            {
                this.OverrideFlag = true;
            }

            index = 0;
            while (index < o.NamespaceDeclarations.ItemCount())
            {
                attribute = (QualifiedName) o.NamespaceDeclarations.GetItemAt(index);
                if ("Extension" == (attribute.localName) || "PartName" == (attribute.localName))
                {
                    this.PartOrExtension = attribute.GetValue();
                }
                else if ("ContentType" == (attribute.localName))
                {
                    this.ContentType = attribute.GetValue();
                }

                index++;
            }

        }

        public bool IsOverride(
        )
        {
            return this.OverrideFlag;
        }

        public void SetOverride(bool value)
        {
            this.OverrideFlag = value;
        }

        public string GetPartOrExtension()
        {
            return this.PartOrExtension;
        }

        public void SetPartOrExtension(string value)
        {
            this.PartOrExtension = value;
        }

        public string GetContentType()
        {
            return this.ContentType;
        }

        public void SetContentType(string value)
        {
            this.ContentType = value;
        }

        /// <summary>
        /// Builds a new entry with the same three values. The strings are shared, not copied.
        /// </summary>
        public object Clone()
        {
            ContentTypeEntry o;
            o = new ContentTypeEntry();
            o.SetOverride(this.OverrideFlag);
            o.SetPartOrExtension(this.PartOrExtension);
            o.SetContentType(this.ContentType);
            return o;
        }

        internal sealed class BitTable
        {

            internal int Bits;

            internal int[] Codes;

            internal int[] Counts;

            internal int Offset;

            internal BitTable()
            {
            }
        }
    }

    /// <summary>
    /// Wraps a zlib writer for chunked compression and a raw decompressing reader. The two sides
    /// are independent, and each is created on its first use.
    /// </summary>
    internal sealed class DeflateWrapper
    {

        private MemoryBufferStream inputBuffer;

        private ZlibWriter writer;

        private FlushingStream reader;

        /// <summary>
        /// Compression level, 4 by default. It is applied only when CompressRange creates the
        /// writer, so changing it afterwards has no effect on that writer.
        /// </summary>
        private int level;

        /// <summary>
        /// Holds the MemoryStream that collects compressed output. It stays null until the first
        /// CompressRange call.
        /// </summary>
        private FileEntry.StreamHolder output;

        public DeflateWrapper(
        )
        {
            this.output = new FileEntry.StreamHolder();
            output.stream = null;
            this.inputBuffer = null;
            this.writer = null;
            this.reader = null;
            this.level = 4;
        }

        public byte[] Compress(byte[] Buffer)
        {
            return this.CompressRange(Buffer, 0, Buffer.Length);
        }

        /// <summary>
        /// Each call writes and flushes the chunk, takes the bytes buffered so far, and then passes
        /// the stream to ResizeStream with length 0, so the next call starts from an empty buffer.
        /// IOException is rethrown as OpmlException.
        /// </summary>
        public byte[] CompressRange(byte[] Buffer, int Position, int Length)
        {
            byte[] result;
            try
            {
                if (output.stream == null)
                {
                    output.stream = new MemoryStream();
                    this.writer = new ZlibWriter((StreamAdapter)output.stream);
                    this.writer.SetHeaderEnabled(true);
                    this.writer.SetLevel(this.level);
                }

                this.writer.WriteRange(Buffer, Position, Length);
                this.writer.Flush();
                result = ZipFileWriter.ToBytes<MemoryStream>(output.stream, '\u020a', 636);
                DotUnstuffingStream.ResizeStream<Stream>(output.stream, 0L, 797, 891);
            }
            catch (IOException exception)
            {
                throw new OpmlException(exception);
            }

            return result;
        }

        /// <summary>
        /// Closing the writer ends the zlib data, and the bytes still buffered are returned. The
        /// writer and output are created only by CompressRange, so that method must run first.
        /// </summary>
        public byte[] Finish(
        )
        {
            try
            {
                this.writer.Close();
            }
            catch (IOException exception29)
            {
                throw new OpmlException(exception29);
            }

            return ZipFileWriter.ToBytes<MemoryStream>(output.stream, '(', 94);
        }

        /// <summary>
        /// Adds the input and then reads 2000 bytes at a time until ReadOutput returns zero or
        /// less, joining the pieces into one array.
        /// </summary>
        public byte[] Decompress(byte[] Buffer, int Position, int Length)
        {
            this.SetInput(Buffer, Position, Length);
            byte[] chunk;
            chunk = new byte[2000];
            ByteBuffer3 result;
            result = new ByteBuffer3();
            int count;
            while ((count = this.ReadOutput(chunk, 0, chunk.Length)) > 0)
            {
                result.Append(chunk, 0, count);
            }

            return result.ToArray();
        }

        /// <summary>
        /// The first call copies the segment into a new MemoryBufferStream with a raw-mode
        /// decompressing reader on top of it. Later calls append to that buffer, so compressed
        /// input can arrive in pieces.
        /// </summary>
        public void SetInput(byte[] Buffer, int Position, int Length)
        {
            try
            {
                if (this.inputBuffer == null)
                {
                    this.inputBuffer = new MemoryBufferStream(PemEncodingHelper.CopySegment(Buffer, Position, Length));
                    this.reader = new FlushingStream(this.inputBuffer);
                    this.reader.SetDecompressing(true);
                    this.reader.SetRawMode(true);
                }
                else
                {
                    this.inputBuffer.WriteRange(Buffer, Position, Length);
                }

            }
            catch (IOException exception)
            {
                throw new OpmlException(exception);
            }

        }

        public int ReadOutput(byte[] Buffer, int Position, int Length)
        {
            try
            {
                return this.reader.ReadRange(Buffer, Position, Length);
            }
            catch (IOException exception2)
            {
                throw new OpmlException(exception2);
            }

        }

        /// <summary>
        /// Closes whichever of the writer and reader exist. IOException is rethrown as
        /// OpmlException.
        /// </summary>
        public void CloseStreams(
        )
        {
            try
            {
                if (this.writer != null)
                {
                    this.writer.Close();
                }

                if (this.reader != null)
                {
                    this.reader.Close();
                }

            }
            catch (IOException exception)
            {
                throw new OpmlException(exception);
            }

        }

        public void SetLevel(int value)
        {
            this.level = value;
        }

        internal sealed class Holder
        {

            internal ByteStream2 Payload;

            internal Holder()
            {
            }
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct ResourcePair
        {

            internal EntryList Header;

            internal IStreamHandlerB Trailer;
        }
    }

    /// <summary>
    /// Byte-array stream where writes append at the end and reads advance a position. Bytes already
    /// read are discarded only when ReadByte compacts the array.
    /// </summary>
    internal sealed class MemoryBufferStream : StreamAdapter
    {

        /// <summary>
        /// Next byte to read. It always lies between 0 and buffer.Length, and ReadByte resets it to
        /// 0 when it compacts.
        /// </summary>
        internal int position = 0;
        internal byte[] buffer = null;

        public MemoryBufferStream(byte[] data
        )
        {
            this.buffer = data;
        }

        /// <summary>
        /// Returns the live array, not a copy. It can still hold bytes already read that have not
        /// been compacted away.
        /// </summary>
        public byte[] ToArray2(
        )
        {
            return this.buffer;
        }

        public override void Write(byte[] x)
        {
            this.WriteRange(x, 0, x.Length);
        }

        public override void WriteRange(byte[] data, int offset, int count)
        {
            byte[] previous;
            // Grows to exactly the stored length + count, so with 10 stored bytes a 5-byte write
            // makes 15 bytes. The old contents are kept at the same offsets.
            int end = this.buffer.Length;
            if (!(count + end <= this.buffer.Length))
            {
                previous = new byte[this.buffer.Length];
                ArrayCopier.Copy(this.buffer, 0, previous, 0, this.buffer.Length);
                this.buffer = new byte[count + end];
                ArrayCopier.Copy(previous, 0, this.buffer, 0, previous.Length);
            }

            // The data is copied after the last stored byte and position is not advanced, so unread
            // bytes are kept.
            ArrayCopier.Copy(data, offset, this.buffer, end, count);
        }

        public override int ReadByte(
        )
        {
            byte[] remaining;
            // Once more than 65536 bytes have been read, the unread tail moves to a new array. For
            // example, a 70000-byte buffer at position 65537 shrinks to 4463 bytes with position
            // 0.
            if (this.position > 65536)
            {
                remaining = new byte[this.buffer.Length - this.position];
                ArrayCopier.Copy(this.buffer, this.position, remaining, 0, this.buffer.Length - this.position);
                this.buffer = remaining;
                this.position = 0;
            }

            int result;
            if (this.position < this.buffer.Length)
            {
                // Masking with 255 returns values from 0 to 255, so a stored byte can never be
                // mistaken for the -1 end marker.
                result = this.buffer[this.position++] & 255;
            }
            else
            {
                result = -1;
            }

            return result;
        }

        public override int Read(byte[] t)
        {
            return this.ReadRange(t, 0, t.Length);
        }

        /// <summary>
        /// Reads byte by byte until count is reached or the data runs out. At the end it returns 0,
        /// not -1.
        /// </summary>
        public override int ReadRange(byte[] data, int offset, int count)
        {
            int read;
            int value;
            read = 0;
            while (read < count)
            {
                value = this.ReadByte();
                if (value == -1)
                {
                    break;
                }

                // With a null destination, the bytes are still consumed and counted, so this also
                // works as a skip.
                if (!(data == null))
                {
                    data[offset + read] = (byte) value;
                }

                read++;
            }

            return read;
        }

        internal sealed class TextFields
        {

            internal string FirstText;

            internal string SecondText;

            internal string ThirdText;

            internal string FourthText;

            internal TextFields()
            {
            }
        }

        internal sealed class EntryRecord
        {

            internal string Label;

            internal KeyHeader Info;

            internal EntryRecord()
            {
            }
        }
    }
}
