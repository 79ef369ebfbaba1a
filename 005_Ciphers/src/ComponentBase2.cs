/*
 * Base class for archive components that keeps their shared settings and turns decoded data into
 * output files. Setters that change the input or output refuse to run while the component is busy.
 * ProcessArchive prepares the target archive path and its parent folders. ExtractEntry copies a
 * decoded stream block by block into a file, reports progress to the Listener, and finishes by
 * checking the CRC and setting the file date. Errors become CodecException unless SuppressErrors
 * or the Listener's answer through a one-element bool array lets them pass. Path helpers accept
 * both '\\' and '/' as separators.
 */
using ScriptSession = Asn1Codec.ExpectSession;
namespace Ciphers
{
    using System;
    using System.Collections;
    using System.IO;
    using MelmeTro;

    /// <summary>
    /// Subclasses supply ExecuteOperation, which ResetState and CheckInterrupt call to end work in
    /// progress before the state is cleared or the object is released.
    /// </summary>
    internal abstract class ComponentBase2 : ScriptSession
    {
        internal bool IsFinished;
        /// <summary>
        /// Values for State; IsBusy treats only 2 and 3 as busy, so the setters still work while
        /// State is 0 or 1.
        /// </summary>
        protected internal const int StateIdle2 = 0;
        protected internal const int StateOpening = 1;
        protected internal const int StateRunning2 = 2;
        protected internal const int StateFinishing = 3;
        protected internal const char PathSeparator = '/';

        public ComponentBase2(object owner) : base(owner)
        {
            this.SetRetryCount(0);
        }

        /// <summary>
        /// Its exceptions are ignored by both callers: ResetState ignores only IOException, and
        /// CheckInterrupt ignores any exception.
        /// </summary>
        protected internal abstract void ExecuteOperation();

        protected internal bool IsBusy()
        {
            bool busy = this.State == StateRunning2 || this.State == StateFinishing;
            return busy;
        }

        /// <summary>
        /// Passes isDirectoryKnown as true, so the caller's isDirectory is used and
        /// entry.IsDirectory is never queried.
        /// </summary>
        protected internal int ReadFileAttributesChecked(Asn1Codec.FileItem entry, bool isDirectory)
        {
            int num = this.BuildAttributeFlags(entry, isDirectory, true);
            return num;
        }

        /// <summary>
        /// Passes isDirectoryKnown as false, so the directory bit comes from entry.IsDirectory.
        /// </summary>
        protected internal int ReadFileAttributes(Asn1Codec.FileItem entry)
        {
            int num = this.BuildAttributeFlags(entry, false, false);
            return num;
        }

        /// <summary>
        /// Each bit it sets has the same value as the matching FileAttributes flag (ReadOnly 1,
        /// Hidden 2, System 4, Directory 0x10, Archive 0x20), so ApplyAttributes can cast the
        /// result straight back. For example, a hidden read-only directory gives 0x10 | 2 | 1 =
        /// 0x13.
        /// </summary>
        protected internal int BuildAttributeFlags(Asn1Codec.FileItem entry, bool isDirectory, bool isDirectoryKnown)
        {
            int num = 0;
            if (!isDirectoryKnown)
            {
                isDirectory = entry.IsDirectory();
            }
            if (isDirectory)
            {
                num |= 0x10;
            }
            // File.GetAttributes throws if the path does not exist; nothing here catches that.
            FileAttributes attributes = File.GetAttributes(entry.GetPath());
            if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
            {
                num |= 2;
            }
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                num |= 1;
            }
            if ((attributes & FileAttributes.Archive) == FileAttributes.Archive)
            {
                num |= 0x20;
            }
            if ((attributes & FileAttributes.System) == FileAttributes.System)
            {
                num |= 4;
            }
            int num2 = num;
            return num2;
        }

        /// <summary>
        /// A direct cast is enough because the int uses the same bit layout that
        /// BuildAttributeFlags produces.
        /// </summary>
        protected internal void ApplyAttributes(Asn1Codec.FileItem entry, int attributes)
        {
            File.SetAttributes(entry.GetPath(), (FileAttributes)attributes);
        }

        public bool GetWriteToFile()
        {
            bool underlyingField = this.WriteToFile;
            return underlyingField;
        }

        public void SetWriteToFile(bool flag)
        {
            this.WriteToFile = flag;
        }

        /// <summary>
        /// Returns the same string as GetHashAlgorithm.
        /// </summary>
        public string IsMonoRuntime()
        {
            IEnumerable underlyingField = this.HashAlgorithmName;
            return (string)underlyingField;
        }

        public string GetHashAlgorithm()
        {
            return this.HashAlgorithmName;
        }

        public void SetHashAlgorithm(string s)
        {
            this.HashAlgorithmName = s;
        }

        /// <summary>
        /// Never returns normally, so code after a ThrowError call runs only if this throw is
        /// caught.
        /// </summary>
        protected internal void ThrowError(int errorCode, string message)
        {
            this.OnBeforeThrow();
            throw new CodecException(errorCode, message);
        }

        protected internal void ThrowUnspecifiedError()
        {
            this.OnBeforeThrow();
            throw new CodecException(0, "Unspecified error.");
        }

        /// <summary>
        /// A CodecException is rethrown unchanged; any other exception is wrapped in a new
        /// CodecException, so callers only ever see CodecException.
        /// </summary>
        protected internal void HandleException(Exception exception)
        {
            this.OnBeforeThrow();
            if (!(exception is CodecException))
            {
                throw new CodecException(exception);
            }
            throw (CodecException)exception;
        }

        protected internal void ReportError(string message, int errorCode, int step, string file)
        {
            this.ReportErrorWithResult(message, errorCode, step, file, false);
        }

        /// <summary>
        /// The one-element array is an in/out answer passed to the Listener. It starts true when
        /// SuppressErrors or useDefault is set, and the Listener may change it. If it is false
        /// afterwards, a CodecException is thrown. With no Listener and both inputs false, every
        /// call throws.
        /// </summary>
        protected internal void ReportErrorWithResult(string message, int errorCode, int step, string file, bool useDefault)
        {
            bool[] flagArray = new bool[] { (SuppressErrors) ? true : useDefault };
            this.RaiseError(message, errorCode, step, file, flagArray);
            if (!flagArray[0])
            {
                throw new CodecException(errorCode, message);
            }
        }

        private void OnBeforeThrow()
        {
        }

        /// <summary>
        /// Fails with code 0x7d while busy. Otherwise it ends any current operation, wraps the
        /// bytes as the input stream and clears ArchiveName.
        /// </summary>
        protected internal void SetInputData(byte[] data)
        {
            if (this.IsBusy())
            {
                this.ThrowError(0x7d, "Component is busy.");
            }
            this.ResetState();
            this.InputStream = new ByteArrayReadStream(data);
            this.ArchiveName = "";
        }

        /// <summary>
        /// ExecuteOperation runs only for a non-idle state; an IOException from it does not stop
        /// State from being set back to 0.
        /// </summary>
        protected internal void ResetState()
        {
            if (this.State != 0)
            {
                try
                {
                    this.ExecuteOperation();
                }
                catch (IOException)
                {
                }
            }
            this.State = 0;
        }

        /// <summary>
        /// When flag is true and the object is not yet disposed, it ends the operation and ignores
        /// any exception; base.Release runs in every case.
        /// </summary>
        public override void CheckInterrupt(bool flag)
        {
            if (flag && !this.disposed)
            {
                try
                {
                    this.ExecuteOperation();
                }
                catch (Exception)
                {
                }
            }
            base.Release(flag);
        }

        public int GetCompressionLevel()
        {
            int underlyingField = this.CompressionLevel;
            return underlyingField;
        }

        /// <summary>
        /// Clamps the value to the range 0 to 6: 9 is stored as 6 and -3 as 0.
        /// </summary>
        public virtual void SetCompressionLevel(int i)
        {
            this.CompressionLevel = i;
            if (this.CompressionLevel < 0)
            {
                this.CompressionLevel = 0;
            }
            if (this.CompressionLevel > 6)
            {
                this.CompressionLevel = 6;
            }
        }

        public bool GetSuppressErrors()
        {
            bool underlyingField = this.SuppressErrors;
            return underlyingField;
        }

        public void SetSuppressErrors(bool flag)
        {
            this.SuppressErrors = flag;
        }

        /// <summary>
        /// Streaming mode cannot change in the middle of a busy operation (code 0x7d).
        /// </summary>
        public void SetStreamingEnabled(bool flag)
        {
            if (this.IsBusy())
            {
                this.ThrowError(0x7d, "Component is busy.");
            }
            this.StreamingEnabled = flag;
        }

        public bool GetStreamingEnabled()
        {
            bool underlyingField = this.StreamingEnabled;
            return underlyingField;
        }

        protected internal void SetEncodingName(string s)
        {
            this.EncodingName = s;
        }

        /// <summary>
        /// Same busy guard as SetStreamingEnabled, so the target cannot change under a running
        /// operation.
        /// </summary>
        public virtual void SetArchiveName(string s)
        {
            if (this.IsBusy())
            {
                this.ThrowError(0x7d, "Component is busy.");
            }
            this.ArchiveName = s;
        }

        public string GetArchiveName()
        {
            string underlyingValue = this.ArchiveName;
            return underlyingValue;
        }

        /// <summary>
        /// Only sets the flag. ExtractEntry checks it for each block and afterwards decides whether
        /// to delete the partial file.
        /// </summary>
        public virtual void Abort()
        {
            this.Aborted = true;
        }

        /// <summary>
        /// fileNames is a one-element in/out array that the Listener may rename. The result says
        /// whether the file at the final name should be written. A missing file is written without
        /// asking. An existing one is written only if the Listener renames it or confirms, starting
        /// from ConfirmOverwrite.
        /// </summary>
        internal bool PrepareOutputFile(string[] fileNames, int step, bool flag)
        {
            bool flag2 = false;
            string originalName = fileNames[0];
            if (!new Asn1Codec.FileItem(fileNames[0]).IsAccessible())
            {
                flag2 = true;
            }
            else
            {
                bool[] flagArray = new bool[] { this.ConfirmOverwrite };
                this.RequestConfirmation(fileNames, flagArray);
                // A rename counts as consent even if the flag came back false.
                flag2 = originalName != fileNames[0] || flagArray[0];
            }
            // Checks the possibly renamed path, which may itself exist and be read-only.
            if (new Asn1Codec.FileItem(fileNames[0]).IsAccessible() && flag2)
            {
                FileSystemInfo fileSysInfo = new FileInfo(fileNames[0]);
                if ((fileSysInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // The read-only bit is cleared before TryRemove so the removal is not blocked.
                    // Without OverwriteReadOnlyFiles, the file is skipped and error 0x70 is
                    // reported, which throws unless suppressed.
                    if (this.OverwriteReadOnlyFiles)
                    {
                        FileInfo fileInfo = (FileInfo)fileSysInfo;
                        fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                        new Asn1Codec.FileItem(fileNames[0]).TryRemove();
                    }
                    else
                    {
                        flag2 = false;
                        this.ReportError("File " + fileNames[0] + " exists and is readonly.", 0x70, step, fileNames[0]);
                    }
                }
            }
            // When flag is false, the target is opened and flushed once as a write test. An
            // IOException reports 0x70 and returns false.
            if (flag2 && !flag)
            {
                try
                {
                    new FileStreamWrapper(fileNames[0]).Flush();
                }
                catch (IOException ex)
                {
                    this.ReportError("Unable to write file: " + CodecException.GetMessage(ex), 0x70, step, fileNames[0]);
                    return false;
                }
            }
            return flag2;
        }

        /// <summary>
        /// Fails with 0x7d while busy, then resets ProcessedBytes and Aborted. With no ArchiveName
        /// it needs an OutputStream or streaming, or it throws 0x77; otherwise it returns true
        /// without touching the file system.
        /// </summary>
        protected internal virtual bool ProcessArchive()
        {
            if (this.IsBusy())
            {
                this.ThrowError(0x7d, "Component is busy.");
            }
            this.ProcessedBytes = 0L;
            this.Aborted = false;
            bool flag5 = this.ArchiveName == "";
            if (flag5)
            {
                flag5 = this.OutputStream == null;
                if (flag5)
                {
                    flag5 = !this.StreamingEnabled;
                    if (flag5)
                    {
                        this.ThrowError(0x77, "No output would be produced. Specify an archive or enable streaming.");
                    }
                }
                // Reached only when an output stream or streaming is present, because ThrowError
                // never returns.
                return true;
            }
            try
            {
                string[] strArray = new string[] { this.ArchiveName };
                // The folders are made before the test open, which fails in a folder not made yet.
                this.CreateParentDirectories(this.ArchiveName);
                bool flag = this.PrepareOutputFile(strArray, 0, false);
                // Stores the name the Listener may have chosen in PrepareOutputFile.
                this.ArchiveName = strArray[0];
                if (flag)
                {
                    // A renamed target may sit in a different folder, so the parent folders are
                    // ensured again.
                    this.CreateParentDirectories(this.ArchiveName);
                }
                return flag;
            }
            catch (IOException ex)
            {
                this.HandleException(ex);
                // Not reached at run time, because HandleException always throws.
                return false;
            }
        }

        /// <summary>
        /// For "out/a/b.zip" it ensures "out/a". A bare file name gives an empty directory name,
        /// and nothing is done. If the folder can't be created, it throws 0x71.
        /// </summary>
        protected internal void CreateParentDirectories(string path)
        {
            IEnumerable outputDir = this.GetDirectoryName(path);
            if (!(outputDir is string) || ((string)outputDir).Length == 0)
            {
                return;
            }
            bool flag = new Asn1Codec.FileItem((string)outputDir).IsAccessible();
            if (!flag)
            {
                bool flag2 = this.TryCreateDirectory(outputDir as string);
                flag = (flag2 ? flag2 : false);
                if (!flag)
                {
                    this.ThrowError(0x71, "Failed to create necessary directories.");
                }
            }
        }

        /// <summary>
        /// Any exception while resolving or creating the path gives false, which the caller turns
        /// into error 0x71.
        /// </summary>
        private bool TryCreateDirectory(string s)
        {
            try
            {
                string fullPath = new Asn1Codec.FileItem(s).GetPath();
                ConfigKeys.EnsureDirectory<string>(ChaCha20Algorithm.ResolvePath<string>(fullPath, 732, 690), 747, 716);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false without reading when fileName is empty and streaming is off, or when
        /// PrepareOutputFile declines. With an empty fileName the data goes only to the Listener.
        /// When WriteToFile is false no file is opened, but the stream is still read and reported.
        /// </summary>
        internal bool ExtractEntry(string fileName, string entryName, StreamWrapper stream, long lastWriteTicks, int step, bool flag)
        {
            bool flag2 = false;
            if (fileName == "")
            {
                flag2 = this.StreamingEnabled;
            }
            else
            {
                flag2 = true;
            }
            if (!flag2)
            {
                return false;
            }
            StreamWrapper stream1 = null;
            if (fileName != "" && this.WriteToFile)
            {
                // Full paths are compared so that a relative and an absolute spelling of the
                // archive path are both caught.
                if (this.ArchiveName != "" && new Asn1Codec.FileItem(fileName).GetPath() == new Asn1Codec.FileItem(this.ArchiveName).GetPath())
                {
                    throw new IOException("Archive may not be overwritten when decompressing.");
                }
                string[] strArray = new string[] { fileName };
                if (!this.PrepareOutputFile(strArray, step, flag))
                {
                    return false;
                }
                // Uses the name that PrepareOutputFile may have changed.
                fileName = strArray[0];
                stream1 = new FileStreamWrapper(fileName, flag);
            }
            try
            {
                byte[] buffer = new byte[BufferSize];
                int num;
                int total = 0;
                int num1 = 0;
                // In solid mode Available() taken before reading is the expected length; it is
                // compared with the bytes actually read after the loop.
                if (this.IsSolid)
                {
                    num1 = stream.Available();
                }
                // The loop keeps reading after Abort so the input is drained, but aborted blocks
                // are not counted, reported or written.
                while ((num = stream.ReadBlock(buffer, 0, buffer.Length)) > 0)
                {
                    if (!this.Aborted)
                    {
                        // Under the default ShouldTrackPosition (false), an IDecoder stream sets
                        // ProcessedBytes from its z() value. Any other stream, or an override
                        // returning true, adds the block length instead.
                        bool countBytes = (stream is IDecoder) ? this.ShouldTrackPosition() : true;
                        if (!countBytes)
                        {
                            this.ProcessedBytes = ((IDecoder)stream).z();
                        }
                        else
                        {
                            this.ProcessedBytes = this.ProcessedBytes + num;
                        }
                        // The data bytes go to the Listener only in streaming mode; otherwise it
                        // gets progress with no data.
                        if (this.StreamingEnabled)
                        {
                            this.ReportProgress(buffer, num, entryName, this.ProcessedBytes);
                        }
                        else
                        {
                            this.ReportProgress(null, 0, entryName, this.ProcessedBytes);
                        }
                        total = total + num;
                        if (stream1 != null)
                        {
                            stream1.WriteRange(buffer, 0, num);
                        }
                        this.WaitMilliseconds(0);
                    }
                }
                // With TotalBytes 0 every percentage was computed as 0, so one final call with
                // empty bytes reports 100.
                if (this.TotalBytes == 0L)
                {
                    this.NotifyProgress(Asn1Codec.SessionBase.EmptyBytes, entryName, 0L, 100);
                }
                // Error 0x9c may be allowed by the Listener. Otherwise ThrowError's exception is
                // caught by the handler below and rethrown as the same CodecException.
                if (this.IsSolid && total != num1 && !this.Aborted)
                {
                    string string1 = "Unexpected EOF in archive.";
                    bool[] flagArray = new bool[] { false };
                    this.RaiseError(string1, 0x9c, step, fileName, flagArray);
                    if (!flagArray[0])
                    {
                        this.ThrowError(0x9c, string1);
                    }
                }
            }
            catch (Exception ex)
            {
                // The output file is flushed, ignoring failures, before HandleException rethrows,
                // so this method does not return after an exception here.
                try
                {
                    if (stream1 != null)
                    {
                        stream1.Flush();
                    }
                }
                catch (Exception)
                {
                }
                this.HandleException(ex);
            }
            try
            {
                // The input is flushed except for GzipInputStream and Bzip2DecoderStream. A CodecException 0x7f
                // from this flush is treated as a checksum mismatch, and any other code is
                // rethrown.
                if (!(stream is GzipInputStream) && !(stream is Bzip2DecoderStream))
                {
                    stream.Flush();
                }
            }
            catch (CodecException ex1)
            {
                try
                {
                    if (stream1 != null)
                    {
                        stream1.Flush();
                    }
                }
                catch (Exception)
                {
                }
                // Only code 0x7f is treated as a CRC failure. It is reported through ReportError,
                // which throws unless suppressed, and is not reported at all after an abort.
                if (ex1.GetCode() != 0x7f)
                {
                    throw ex1;
                }
                else if (!this.Aborted)
                {
                    this.ReportError("The CRC checksum is incorrect.", 0x7f, step, fileName);
                }
            }
            // Matches the condition under which stream1 was opened, so stream1 is set here.
            if (fileName != "" && this.WriteToFile)
            {
                stream1.Flush();
                // A partial file left by an abort is removed when DeleteOnAbort is set; removal
                // failures are ignored, and the file date is not set.
                if (this.Aborted && this.DeleteOnAbort)
                {
                    try
                    {
                        new Asn1Codec.FileItem(fileName).TryRemove();
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (this.PreserveModifiedTime)
                {
                    try
                    {
                        // A false result or an exception both report error 0x80, which throws
                        // unless suppressed.
                        bool flag3 = new Asn1Codec.FileItem(fileName).SetLastWriteTicks(lastWriteTicks);
                        if (!flag3)
                        {
                            this.ReportError("Unable to set file date.", 0x80, step, fileName);
                        }
                    }
                    catch (Exception)
                    {
                        this.ReportError("Unable to set file date.", 0x80, step, fileName);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each known key either sets the value and returns "", or, given as a bare key, returns
        /// the current value. Booleans come back as "True" or "False". Any other key is passed to
        /// base.ResolveConfigValue.
        /// </summary>
        protected internal override string ApplyOption(Asn1Codec.ConnectionOptions7 nextArg)
        {
            object obj;
            if (nextArg.KeyMatches("encoding"))
            {
                if (!nextArg.IsBareKey())
                {
                    this.SetEncodingName(nextArg.GetRawValue());
                    obj = "";
                }
                else
                {
                    obj = this.EncodingName;
                }
                return (string)obj;
            }
            if (nextArg.KeyMatches("overwritereadonlyfiles"))
            {
                if (!nextArg.IsBareKey())
                {
                    this.OverwriteReadOnlyFiles = nextArg.ParseBool();
                    obj = "";
                }
                else
                {
                    obj = "" + this.OverwriteReadOnlyFiles;
                }
                return (string)obj;
            }
            if (nextArg.KeyMatches("DeleteOnAbort"))
            {
                if (!nextArg.IsBareKey())
                {
                    this.DeleteOnAbort = nextArg.ParseBool();
                    obj = "";
                }
                else
                {
                    obj = "" + this.DeleteOnAbort;
                }
                return (string)obj;
            }
            if (nextArg.KeyMatches("CloseStreamAfterCompress"))
            {
                if (!nextArg.IsBareKey())
                {
                    this.CloseStreamAfterCompress = nextArg.ParseBool();
                    obj = "";
                }
                else
                {
                    obj = "" + this.CloseStreamAfterCompress;
                }
                return (string)obj;
            }
            if (nextArg.KeyMatches("CloseStreamAfterExtract"))
            {
                if (!nextArg.IsBareKey())
                {
                    this.CloseStreamAfterExtract = nextArg.ParseBool();
                    obj = "";
                }
                else
                {
                    obj = "" + this.CloseStreamAfterExtract;
                }
                return (string)obj;
            }
            if (nextArg.KeyMatches("WriteToFile"))
            {
                if (!nextArg.IsBareKey())
                {
                    this.WriteToFile = nextArg.ParseBool();
                    obj = "";
                }
                else
                {
                    obj = "" + this.WriteToFile;
                }
                return (string)obj;
            }
            if (nextArg.KeyMatches("PreserveModifiedTime"))
            {
                if (!nextArg.IsBareKey())
                {
                    this.PreserveModifiedTime = nextArg.ParseBool();
                    obj = "";
                }
                else
                {
                    obj = "" + this.PreserveModifiedTime;
                }
                return (string)obj;
            }
            // Unlike "encoding", this key reads its value with GetRawValueText.
            if (nextArg.KeyMatches("fileHashAlgorithm"))
            {
                if (!nextArg.IsBareKey())
                {
                    this.HashAlgorithmName = nextArg.GetRawValueText();
                    obj = "";
                }
                else
                {
                    obj = string.Concat("", this.HashAlgorithmName);
                }
                return (string)obj;
            }
            return base.ResolveConfigValue(nextArg);
        }

        /// <summary>
        /// Percent is integer math: position 512 of TotalBytes 2048 gives 100 * 512 / 2048 = 25. It
        /// is 0 when TotalBytes is 0.
        /// </summary>
        public void ReportProgress(byte[] output, int outputSize, string path, long position)
        {
            long num = 0L;
            if (this.TotalBytes != 0L)
            {
                num = 100L * position / this.TotalBytes;
            }
            // When fewer bytes than the buffer holds are valid, the Listener gets a copy of
            // exactly outputSize bytes; a 4096-byte buffer with 1000 read yields a 1000-byte
            // array. A zero size skips the check, so a null buffer is passed through.
            if (outputSize != 0 && outputSize < (int)output.Length)
            {
                byte[] arr = new byte[outputSize - 1 + 1];
                ArrayUtil.m(output, 0, arr, 0, outputSize);
                this.NotifyProgress(arr, path, position, (int)num);
            }
            else
            {
                this.NotifyProgress(output, path, position, (int)num);
            }
        }

        /// <summary>
        /// This and the other Listener calls below do nothing without a Listener, so any in/out
        /// flag array keeps its starting value.
        /// </summary>
        protected internal virtual void NotifyProgress(byte[] output, string outputPath, long outputPos, int percentComplete)
        {
            if (this.Listener != null)
            {
                this.Listener.WriteRecord(output, outputPath, outputPos, percentComplete);
            }
        }

        public void RequestConfirmation(string[] names, bool[] flags)
        {
            if (this.Listener != null)
            {
                this.Listener.ApplyFlags(names, flags);
            }
        }

        public void RaiseError(string message, int errorCode, int step, string file, bool[] flags)
        {
            if (this.Listener != null)
            {
                this.Listener.SendCommand(message, errorCode, step, file, flags);
            }
        }

        public void RequestChoice(int maxStep, bool[] retryFlag)
        {
            if (this.Listener != null)
            {
                this.Listener.SetOptions(maxStep, retryFlag);
            }
        }

        public void NotifyStep(int mc)
        {
            if (this.Listener != null)
            {
                this.Listener.SetIndex(mc);
            }
        }

        /// <summary>
        /// For example, "a/b" becomes "a\\b" where the platform separator is '\\'.
        /// </summary>
        protected internal string NormalizeSeparators(string s)
        {
            return s.Replace('/', PlatformSeparator);
        }

        /// <summary>
        /// Everything up to the last ':' is dropped: on Windows "C:\\dir\\f.txt" becomes
        /// "\\dir\\f.txt" and then "/dir/f.txt".
        /// </summary>
        protected internal string StripDrivePrefix(string s)
        {
            int num = s.LastIndexOf(':');
            if (num != -1)
            {
                s = s.Substring(num + 1);
            }
            return s.Replace(PlatformSeparator, '/');
        }

        /// <summary>
        /// "/f" gives "/", "f" gives "", "C:\\f" keeps the separator as "C:\\", and "a/b/c" gives
        /// "a/b".
        /// </summary>
        protected internal string GetDirectoryName(string s)
        {
            int num = this.FindLastSeparator(s);
            if (num == 0)
            {
                return s.Substring(0, 1);
            }
            if (num == -1)
            {
                return "";
            }
            if (num > 1 && s[num - 1] == ':')
            {
                return s.Substring(0, num + 1);
            }
            return s.Substring(0, num);
        }

        /// <summary>
        /// "a/b/c.txt" gives "c.txt"; a trailing separator gives "".
        /// </summary>
        protected internal string GetFileName(string s)
        {
            int num = this.FindLastSeparator(s);
            if (num == -1)
            {
                return s;
            }
            return s.Substring(num + 1);
        }

        /// <summary>
        /// Uses whichever separator comes later, so "a\\b/c" gives 3. Returns -1 when the path has
        /// neither separator.
        /// </summary>
        protected internal int FindLastSeparator(string path)
        {
            int num = path.LastIndexOf('\\');
            int num1 = path.LastIndexOf('/');
            if (num > num1)
            {
                num1 = num;
            }
            return num1;
        }

        /// <summary>
        /// With false, ExtractEntry takes an IDecoder stream's progress from z() rather than from
        /// summed block lengths.
        /// </summary>
        protected internal virtual bool ShouldTrackPosition()
        {
            return false;
        }

        protected internal long Position = 0L;
        /// <summary>
        /// Starts at StateIdle2; only 2 and 3 count as busy.
        /// </summary>
        protected internal int State = 0;
        protected internal string EncodingName = "";
        protected internal bool Aborted = false;
        protected internal bool DeleteOnAbort = true;
        protected internal bool CloseStreamAfterCompress = true;
        protected internal bool CloseStreamAfterExtract = true;
        protected internal bool WriteToFile = true;
        protected internal bool PreserveModifiedTime = true;
        protected internal StreamWrapper OutputStream = null;
        protected internal StreamWrapper InputStream = null;
        protected internal bool IsSolid = false;
        protected internal string HashAlgorithmName = "";
        /// <summary>
        /// With no Listener, progress and prompts are skipped and flag arrays keep their defaults.
        /// </summary>
        internal IRecordWriter Listener = null;
        /// <summary>
        /// Starting answer when PrepareOutputFile asks whether an existing file may be overwritten.
        /// </summary>
        protected internal bool ConfirmOverwrite = true;
        protected internal bool SuppressErrors = false;
        protected internal bool OverwriteReadOnlyFiles = false;
        /// <summary>
        /// The default of 4 lies inside the 0 to 6 range that SetCompressionLevel enforces.
        /// </summary>
        protected internal int CompressionLevel = 4;
        protected internal bool StreamingEnabled = false;
        protected internal long ProcessedBytes = 0L;
        /// <summary>
        /// Divisor for progress percentages; 0 means the total is unknown.
        /// </summary>
        protected internal long TotalBytes = 0L;
        protected internal string ArchiveName = "";
        /// <summary>
        /// Static, so changing it changes the read block size for every instance.
        /// </summary>
        protected internal static int BufferSize = 4096;
        protected internal static char PlatformSeparator = Asn1Codec.FileItem.SeparatorChar;
        /// <summary>
        /// True when the platform separator is '/', which makes NormalizeSeparators leave strings
        /// unchanged.
        /// </summary>
        protected internal static bool IsSlashSeparator = '/' == PlatformSeparator;
    }
}
