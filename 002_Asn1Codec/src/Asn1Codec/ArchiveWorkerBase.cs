/*
 * Provides the shared file-handling layer for archive components: it turns file attributes into a
 * bit set and back, prepares output paths (parent folders, overwrite and read-only checks, a test
 * open), and copies one entry from a source stream into a file while raising progress events.
 * Errors go through ReportError or NotifyError, which let the attached Reporter mark them handled
 * before a MimeCodecException is thrown. Methods that change the archive target refuse to run
 * while ComponentState is 2 or 3. RunExtraction resets CurrentOffset and IsAborted, which
 * ExtractEntry then advances and checks during its copy loop.
 */
namespace Asn1Codec {
using System;
using System.IO;
internal abstract class ArchiveWorkerBase : ExpectSession {
    public ArchiveWorkerBase(object owner) : base(owner) { SetAttempts(0); }
    protected internal abstract void ReleaseResources();
    /// <summary>
    /// Passes the caller's directory flag through as already known, so the FileItem is not asked
    /// again.
    /// </summary>
    protected internal int ReadFileFlags(FileItem file, bool isDirectory) { int flags = ComputeFileFlags(file, isDirectory, true); return flags; }
    /// <summary>
    /// Leaves the directory test to ComputeFileFlags, which then asks the FileItem itself.
    /// </summary>
    protected internal int ReadFileFlagsDirect(FileItem file) { int flags = ComputeFileFlags(file, false, false); return flags; }
    /// <summary>
    /// Builds a bit set with 1 for read-only, 2 for hidden, 4 for system, 16 for directory and 32
    /// for archive. These match the .NET FileAttributes values, which is why ApplyFileAttributes
    /// can cast the int straight back. For example, a hidden read-only file gives 1 | 2 = 3, and a
    /// directory with the archive bit gives 48.
    /// </summary>
    protected internal int ComputeFileFlags(FileItem file, bool isDirectory, bool directoryKnown) {
        var flags = 0; var attributes = EvdeFen.Sql.SqlOperationExpression.GetAttributes<FileSystemInfo>(new FileInfo(file.GetPath()), '\u008B', 168);
        // The isDirectory argument is trusted only when directoryKnown is true; otherwise it is
        // replaced by the FileItem's own answer.
        if (!directoryKnown) { isDirectory = file.IsDirectory(); }
        if (isDirectory) { flags |= 16; }
        if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden) { flags |= 2; }
        if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) { flags |= 1; }
        if ((attributes & FileAttributes.Archive) == FileAttributes.Archive) { flags |= 32; }
        if ((attributes & FileAttributes.System) == FileAttributes.System) { flags |= 4; }
        var result = flags; return result;
    }
    /// <summary>
    /// Every bit in flags becomes a FileAttributes bit, because the int is cast without masking;
    /// values from ComputeFileFlags map back to the same attributes.
    /// </summary>
    protected internal void ApplyFileAttributes(FileItem file, int flags) { AssociationType.ApplyFileAttributes<FileSystemInfo>(new FileInfo(file.GetPath()), (FileAttributes)flags, 961, 900); }
    public bool GetWriteToFile() { var value = WriteToFile; return value; }
    public void SetWriteToFile(bool value) { WriteToFile = value; }
    public string GetThread() { object value = (object)HashAlgorithmName; return (string)value; }
    public void SetRecordFile(string value) { HashAlgorithmName = value; }
    /// <summary>
    /// Each throwing helper calls BeforeThrow first, giving one point that runs before any
    /// MimeCodecException leaves this class.
    /// </summary>
    protected internal void ThrowError(int code, string message) { BeforeThrow(); throw new MimeCodecException(code, message); }
    protected internal void GetTimeoutCounter() { BeforeThrow(); throw new MimeCodecException(0, "Unspecified error."); }
    /// <summary>
    /// An existing MimeCodecException is rethrown unchanged so its error code survives; any other
    /// exception is wrapped. Both branches throw, so callers never continue past this call.
    /// </summary>
    protected internal void ThrowWrapped(Exception error) { BeforeThrow(); if (error is MimeCodecException) { throw (MimeCodecException)error; } throw new MimeCodecException(error); }
    protected internal void ReportError(string message, int code, int index, string fileName) { ReportErrorChecked(message, code, index, fileName, false); }
    /// <summary>
    /// handled is a one-element array so the reporter can change it, and it starts true when
    /// SuppressErrors or ignore is set. If it is still false after NotifyError, a
    /// MimeCodecException with code is thrown, so the caller continues only when the error was
    /// handled. With no Reporter, the start value alone decides.
    /// </summary>
    protected internal void ReportErrorChecked(string message, int code, int index, string fileName, bool ignore) {
        var handled = new bool[1] { (SuppressErrors) || (ignore) };
        NotifyError(message, code, index, fileName, handled);
        if (!handled[0]) { throw new MimeCodecException(code, message); }
    }
    private void BeforeThrow() { }
    /// <summary>
    /// Switches the worker to an in-memory archive: the bytes become ArchiveStream and ArchivePath
    /// is cleared, so no file path is used afterwards.
    /// </summary>
    protected internal void OpenArchive(byte[] data) {
        if (GetSynchronizeEvents()) { ThrowError(125, "Component is busy."); }
        ResetState();
        ArchiveStream = new ByteArrayStream(data);
        ArchivePath = "";
    }
    protected internal void ResetState() {
        // Resources are released only when leaving a non-idle state. An IOException from the
        // release is swallowed so that the state still returns to idle.
        if (ComponentState != StateIdle) { try { ReleaseResources(); } catch (IOException) { } }
        ComponentState = StateIdle;
    }
    public override void CheckInterrupt(bool interrupt) {
        // Resources are released only on the first interrupt, while Interrupted is still false.
        // Any exception is dropped so the base call always runs.
        if (interrupt && !Interrupted) { try { ReleaseResources(); } catch (Exception) { } }
        base.CheckInterrupt(interrupt);
    }
    public int PopThread() { var value = CompressionLevel; return value; }
    /// <summary>
    /// Clamps the level to 0..6: a value of 9 becomes 6, and -2 becomes 0.
    /// </summary>
    public virtual void SetCompressionLevel(int level) {
        this.CompressionLevel = level;
        if (CompressionLevel < 0) { CompressionLevel = 0; }
        if (CompressionLevel > 6) { CompressionLevel = 6; }
    }
    public bool GetSuppressErrors() { var value = SuppressErrors; return value; }
    public void SetUseCustomAwtEventQueue(bool value) { SuppressErrors = value; }
    /// <summary>
    /// Changes StreamingEnabled, and refuses with code 125 while the worker is busy.
    /// </summary>
    public void SetAbsoluteTimeout(bool enabled) {
        if (GetSynchronizeEvents()) { ThrowError(125, "Component is busy."); }
        StreamingEnabled = enabled;
    }
    public bool GetAttempts() { var value = StreamingEnabled; return value; }
    protected internal void SetEncodingName(string name) { EncodingName = name; }
    public virtual void SetArchivePath(string path) {
        if (GetSynchronizeEvents()) { ThrowError(125, "Component is busy."); }
        ArchivePath = path;
    }
    /// <summary>
    /// States 2 and 3 count as busy; 0 and 1 do not. RunExtraction, OpenArchive and the target
    /// setters throw code 125 in a busy state.
    /// </summary>
    protected internal bool GetSynchronizeEvents() { var busy = ComponentState == 2 || ComponentState == 3; return busy; }
    public string GetArchivePath() {
        object path = (object)ArchivePath;
        return (string)path;
    }
    public virtual void Abort() { IsAborted = true; }
    /// <summary>
    /// path is a one-element in/out array so that NotifyExtracting can substitute another name. A
    /// missing file goes ahead. An existing one goes ahead if the reporter changed the name or
    /// overwrite stays true (it starts as OverwriteAllowed). A read-only target is made writable
    /// and removed when OverwriteReadonlyFiles is set. Otherwise error 112 is reported, and the
    /// method returns false if the reporter handled it. The return value tells whether writing may
    /// proceed.
    /// </summary>
    internal bool EnsureOutputFile(string[] path, int index, bool append) {
        bool proceed = false;
        string originalPath = path[0];
        object file = new FileItem(path[0]);
        if (!(file as FileItem).IsAccessible()) { proceed = true; }
        else { bool[] overwrite = new bool[1] { OverwriteAllowed }; NotifyExtracting(path, overwrite); proceed = !MelmeTro.unauth_rst.StringsEqual<string, string>(originalPath, path[0], 375, 266) || overwrite[0]; }
        file = new FileItem(path[0]);
        // Tests the final name again, since a substituted name may also point at an existing file.
        if ((bool)((FileItem)file).IsAccessible() && proceed) {
            var info = (object)new FileInfo(path[0]);
            if ((MelmeTro.help.odata.CalviLia_p_FirewallPort_rst.ReadAttributes<FileSystemInfo>((FileInfo)info, 898, 'ι') & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                if (OverwriteReadonlyFiles) {
                    FileInfo readOnlyFile = (FileInfo)info; FileAttributeWriter.SetAttributes<FileSystemInfo>(readOnlyFile, MelmeTro.help.odata.CalviLia_p_FirewallPort_rst.ReadAttributes<FileSystemInfo>(readOnlyFile, 397, 'ƶ') & (~FileAttributes.ReadOnly), 269, 361);
                    (file as FileItem).TryRemove();
                }
                else { proceed = false; this.ReportError(MessageFormatter.FormatMessage<string, string, string>("File ", path[0], " exists and is readonly.", '͡', 845), 112, index, path[0]); }
            }
        }
        // Same as proceed && !append. A test open and close confirms the file can be created; an
        // IOException reports code 112 and returns false. Append mode skips the probe.
        if ((!proceed || (append)) == false) { try {
                var probe = (object)new FileAccessor(path[0]);
                ((FileAccessor)probe).Close(); } catch (IOException error) {
                this.ReportError(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Unable to write file: ", MimeCodecException.GetExceptionText(error), 980, 'ϭ'), 112, index, path[0]); return false; } }
        return proceed;
    }
    /// <summary>
    /// Resets CurrentOffset and IsAborted, then handles the target. An empty ArchivePath is
    /// accepted only with an OutputArchive or with streaming, else code 119 is thrown. A non-empty
    /// one is resolved through EnsureOutputFile. Returns false when the target must not be written.
    /// </summary>
    protected internal virtual bool RunExtraction() { if (GetSynchronizeEvents()) { ThrowError(125, "Component is busy."); }
        CurrentOffset = 0; IsAborted = false;
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(ArchivePath, "", 959, 962)) { if (this.OutputArchive == null) { if (StreamingEnabled == false) { ThrowError(119, "No output would be produced. Specify an archive or enable streaming."); } } return true; }
        // EnsureOutputFile may rename the path, so ArchivePath is updated before the parent
        // folders are created.
        // The folders are made before EnsureOutputFile's test open, which fails in a folder not made yet.
        try { object paths = new string[1] { ArchivePath }; CreateParentDirectories(ArchivePath); var proceed = EnsureOutputFile(paths as string[], 0, false); ArchivePath = ((string[])paths)[0]; if (proceed) { CreateParentDirectories(ArchivePath); } return proceed; } catch (IOException error) {
            // IOExceptions become MimeCodecException; the return statement is not reached, since
            // ThrowWrapped always throws.
            ThrowWrapped(error); return false; } }
    /// <summary>
    /// An empty directory part, as for a bare file name, needs no folder. Failure to create the
    /// folder throws code 113.
    /// </summary>
    protected internal void CreateParentDirectories(string path) { object directory = GetDirectoryName(path);
        if ((object)directory is string && (((string)directory).Length != 0)) { var folder = new FileItem((string)directory); if (!folder.IsAccessible()) { bool created = TryCreateDirectories((string)directory); if (!created) { ThrowError(113, "Failed to create necessary directories."); } } } }
    private bool TryCreateDirectories(string path) { try { object fullPath = new FileItem(path).GetPath();
        MelmeTro.includes.header_rst.CreateDirectory<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>((object)fullPath as string, 461, 'Ƭ'), 937, 953); }
        catch (Exception) { return false; } return true; }
    protected internal virtual bool UsesSeekableSource() { bool result = false; return result; }
    /// <summary>
    /// Size of the copy buffer in ExtractEntry; each read moves at most this many bytes.
    /// </summary>
    protected internal static int BufferSize = 4096;
    protected internal const char PathSeparatorChar = '/'; protected internal static char AltSeparatorChar = FileItem.SeparatorChar;
    /// <summary>
    /// True when the platform separator taken from FileItem is already '/'.
    /// </summary>
    protected internal static bool IsSlashSeparator = '/' == AltSeparatorChar;
    protected internal const int StateIdle = 0; protected internal const int StateActive = 1; protected internal const int StatePaused = 2; protected internal const int StateCompleted = 3;
    protected internal long Position = 0; protected internal int ComponentState = StateIdle; protected internal string EncodingName = ""; protected internal bool IsAborted = false; protected internal bool DeleteOnAbort = true; protected internal bool CloseStreamAfterCompress = true;
    /// <summary>
    /// When ArchivePath is empty, RunExtraction requires OutputArchive to be set or
    /// StreamingEnabled to be true.
    /// </summary>
    protected internal bool CloseStreamAfterExtract = true; protected internal bool WriteToFile = true; protected internal bool PreserveModifiedTime = true; protected internal OutputStream OutputArchive = null;
    protected internal OutputStream ArchiveStream = null; protected internal bool CheckTotalSize = false; protected internal string HashAlgorithmName = ""; internal ArchiveOptions Reporter = null; protected internal bool OverwriteAllowed = true;
    /// <summary>
    /// With TotalSize at zero, WriteChunk reports 0 percent and ExtractEntry sends one final 100
    /// percent event.
    /// </summary>
    protected internal bool SuppressErrors = false; protected internal bool OverwriteReadonlyFiles = false; protected internal int CompressionLevel = 4; protected internal bool StreamingEnabled = false; protected internal long CurrentOffset = 0;
    protected internal long TotalSize = 0; protected internal string ArchivePath = "";
    /// <summary>
    /// Copies one entry from source to fileName, or only into progress events when fileName is
    /// empty. An empty name is allowed only with streaming, else the method returns false. It also
    /// returns false when EnsureOutputFile declines the target, and true after a finished copy.
    /// </summary>
    internal bool ExtractEntry(string fileName, string entryName, OutputStream source, long modifiedTicks, int index, bool append) {
        if (((MelmeTro.unauth_rst.StringsEqual<string, string>(fileName, "", 333, 304)) ? StreamingEnabled : true) == false) { return false; }
        object output = null;
        if (!MelmeTro.unauth_rst.StringsEqual<string, string>(fileName, "", 9, 116) && WriteToFile) {
            // Refuses to write over the archive being read, comparing the full FileItem paths.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(ArchivePath, "", 596, 553) == false) { if (MelmeTro.unauth_rst.StringsEqual<string, string>(new FileItem(fileName).GetPath(), new FileItem(ArchivePath).GetPath(), 32, 93)) { throw new IOException("Archive may not be overwritten when decompressing."); } }
            var paths = new string[1] { fileName }; if (EnsureOutputFile(paths, index, append) == false) { return false; }
            fileName = paths[0]; output = new FileAccessor(fileName, append);
        }
        // Any failure inside the copy closes the output file, ignoring errors from the close, and
        // rethrows as MimeCodecException.
        try {
            object buffer = new byte[BufferSize]; int count;
            // expected is taken from Available before any read. After the loop, a difference
            // between bytes read and expected raises error 156 unless the reporter handles it or
            // the entry was aborted.
            int total = 0; int expected = 0; if (CheckTotalSize) { expected = source.Available(); } while ((count = source.Read(buffer as byte[], 0, (buffer as byte[]).Length)) > 0) {
                // After Abort the loop keeps reading to drain the source, but it skips progress
                // and writing.
                if (IsAborted) { continue; }
                // For an IReadableStream, unless UsesSeekableSource returns true, the offset comes
                // from the stream's input position. Otherwise offsets grow by the bytes read:
                // reads of 4096 and 100 bytes give 4196.
                if ((object)source is IReadableStream && !UsesSeekableSource()) { CurrentOffset = ((IReadableStream)(object)source).GetInputPosition(); } else { CurrentOffset += count; }
                // Without streaming, progress events carry no data, only the offset.
                if (StreamingEnabled) { WriteChunk((byte[])buffer, count, entryName, CurrentOffset); } else { WriteChunk(null, 0, entryName, CurrentOffset); }
                total += count;
                if (output as OutputStream != null) { (output as OutputStream).Write(buffer as byte[], 0, count); } WaitFor(0);
            } if (TotalSize == 0) { OnProgress(EmptyByteArrays.Empty, entryName, 0, 100); } if (CheckTotalSize && total != expected && (IsAborted == false)) { string message = "Unexpected EOF in archive."; bool[] handled = new bool[1]; NotifyError(message, 156, index, fileName, handled); if (handled[0] == false) { ThrowError(156, message); } }
        }
        catch (Exception error) { try { if ((OutputStream)output != null) { ((OutputStream)output).Close(); } } catch (Exception) { } ThrowWrapped(error); }
        // The source is closed only when it is neither a GzipReader nor a WriteStream. A
        // MimeCodecException with code 127 while closing becomes a reported CRC error, which is
        // skipped after an abort; other codes are rethrown after the output is closed.
        try { if (!((object)source is GzipReader) && !((object)source is WriteStream)) { source.Close(); } } catch (MimeCodecException error) { try { if ((OutputStream)output != null) { ((OutputStream)output).Close(); } } catch (Exception) { }
            if (error.GetErrorCode() == 127) { if (IsAborted == false) { this.ReportError("The CRC checksum is incorrect.", 127, index, fileName); } } else { throw error; } }
        // Only a written file is finalized. It is deleted after an abort when DeleteOnAbort is
        // set; otherwise it is stamped with modifiedTicks when PreserveModifiedTime is set. A
        // failed stamp reports code 128.
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(fileName, "", 280, 357) == false && WriteToFile) {
            (output as OutputStream).Close();
            if (IsAborted && DeleteOnAbort) {
                try { new FileItem(fileName).TryRemove(); } catch (Exception) { }
            }
            else { if (PreserveModifiedTime) { try { bool updated = new FileItem(fileName).SetLastWriteTicks(modifiedTicks); if (!updated) { this.ReportError("Unable to set file date.", 128, index, fileName); } }
                    catch (Exception) { this.ReportError("Unable to set file date.", 128, index, fileName); } } }
        }
        return true; }
    /// <summary>
    /// Each known option name either answers a query with the current value as a string, or sets
    /// the value and returns an empty string. Unknown names go to the base class.
    /// </summary>
    protected internal override string ApplyOption(ConnectionOptions7 option) {
        if (option.IsNamed("encoding")) {
            if (option.IsQuery()) { return EncodingName; }
            SetEncodingName(option.GetValue()); return "";
        }
        if (option.IsNamed("overwritereadonlyfiles")) {
            if (option.IsQuery()) { return ColumnVisitor.ConcatToString<object, object>("", (object)OverwriteReadonlyFiles, 731, 663); }
            OverwriteReadonlyFiles = option.GetBoolValue();
            return "";
        }
        if (option.IsNamed("DeleteOnAbort")) {
            if (option.IsQuery()) { return ColumnVisitor.ConcatToString<object, object>("", (object)DeleteOnAbort, 446, 498); }
            DeleteOnAbort = option.GetBoolValue();
            return "";
        }
        if (option.IsNamed("CloseStreamAfterCompress")) {
            if (option.IsQuery()) { return ColumnVisitor.ConcatToString<object, object>("", (object)CloseStreamAfterCompress, 227, 175); }
            CloseStreamAfterCompress = option.GetBoolValue();
            return "";
        }
        if (option.IsNamed("CloseStreamAfterExtract")) {
            if (option.IsQuery()) { return ColumnVisitor.ConcatToString<object, object>("", (object)CloseStreamAfterExtract, 446, 498); }
            CloseStreamAfterExtract = option.GetBoolValue();
            return "";
        }
        if (option.IsNamed("WriteToFile")) {
            if (option.IsQuery()) { return ColumnVisitor.ConcatToString<object, object>("", (object)WriteToFile, 831, 883); }
            WriteToFile = option.GetBoolValue();
            return "";
        }
        if (option.IsNamed("PreserveModifiedTime")) {
            if (option.IsQuery()) { return ColumnVisitor.ConcatToString<object, object>("", (object)PreserveModifiedTime, 535, 603); }
            PreserveModifiedTime = option.GetBoolValue();
            return "";
        }
        if (option.IsNamed("fileHashAlgorithm")) {
            if (option.IsQuery()) { return "" +
HashAlgorithmName;
            }
            HashAlgorithmName = option.GetStringValue();
            return "";
        }
        return (string)base.ApplyOption(option); }
    /// <summary>
    /// percent is 100 * offset / TotalSize, so an offset of 512 in 2048 bytes gives 25; with a
    /// TotalSize of 0 it stays 0. A partly filled buffer is copied to an array of exactly count
    /// bytes, so handlers see only the bytes read. A full buffer, or a count of 0, is passed as is.
    /// The count test comes first, so the null data sent by ExtractEntry never reaches data.Length.
    /// </summary>
    public void WriteChunk(byte[] data, int count, string entryName, long offset) {
        long percent = 0;
        if (TotalSize != 0) { percent = 100 * offset / TotalSize; }
        if (count != 0 && count < data.Length) { object chunk = new byte[count];
            Clock.Copy(data, 0, chunk as byte[], 0, count); OnProgress((byte[])chunk, entryName, offset, (int)percent); }
        else { OnProgress(data, entryName, offset, (int)percent); }
    }
    protected internal virtual void OnProgress(byte[] data, string entryName, long offset, int percent) {
        if (Reporter != null) { Reporter.OnProgress(data, entryName, offset, percent); }
    }
    /// <summary>
    /// The Notify methods forward to Reporter when one is set; with none, arrays such as overwrite
    /// and handled keep their start values.
    /// </summary>
    public void NotifyExtracting(string[] fileName, bool[] overwrite) {
        if (Reporter != null) { Reporter.OnExtracting(fileName, overwrite); }
    }
    public void NotifyError(string message, int code, int index, string fileName, bool[] handled) { if (Reporter != null) { Reporter.OnError(message, code, index, fileName, handled); } }
    public void NotifyStatus(int status, bool[] result) { if (Reporter != null) { Reporter.OnStatus(status, result); } }
    public void NotifyPercent(int percent) { if (Reporter != null) { Reporter.OnPercent(percent); } }
    protected internal string NormalizeSeparators(string path) { object normalized = ByteTransforms.DecodeString<string>(path, '/', AltSeparatorChar, 419, 'ƥ');
        return (string)normalized; }
    /// <summary>
    /// If LastIndexOfChar finds a ':', only the text after it is kept. DecodeString is then called
    /// with the two separators in the order opposite to NormalizeSeparators.
    /// </summary>
    protected internal string NormalizeRelativePath(string path) { var colon = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, ':', 705, 765); if (colon != -1) { path = ByteConverter.SubstringFrom(path, colon + 1); } object normalized = ByteTransforms.DecodeString<string>(path, AltSeparatorChar, '/', 651, 'ʍ'); return (string)normalized; }
    /// <summary>
    /// Cases by separator position: 0 gives the first character ("/x" gives "/"); -1 gives "". A
    /// separator right after ':' is kept ("C:\f" gives "C:\"); otherwise the text before it is
    /// returned ("a/b/c.txt" gives "a/b").
    /// </summary>
    protected internal string GetDirectoryName(string path) { var separator = FindLastSeparator(path); object directory;
        if (separator == 0) { directory = ByteConverter.Substring(path, 0, 1); }
        else {
            if (separator == -1) { directory = ""; }
            else { if (separator > 1 && (ColumnVisitor.ReadCharAt<string>(path, separator - 1, 'Ϩ', '·') == ':')) { directory = ByteConverter.Substring(path, 0, separator + 1); }
                else { directory = ByteConverter.Substring(path, 0, separator); } } }
        return (string)directory; }
    /// <summary>
    /// Returns the text after the last separator ("a/b/c.txt" gives "c.txt"), or the whole path
    /// when there is none.
    /// </summary>
    protected internal string GetFileName(string path) { var separator = FindLastSeparator(path); object name;
        if (separator == -1) { name = path; }
        else { name = ByteConverter.SubstringFrom(path, separator + 1); }
        return (string)name; }
    /// <summary>
    /// Takes whichever of '\\' and '/' occurs later, so mixed separators work, and -1 when neither
    /// occurs. For "a\\b/c" it returns 3.
    /// </summary>
    protected internal int FindLastSeparator(string path) { var backslash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '\\', 281, 293); var slash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '/', 892, 832); if (backslash > slash) { slash = backslash; } return slash; }
    }
}
