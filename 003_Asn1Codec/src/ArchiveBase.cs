using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using NS = nsoftware.Sys.Internal.Public;

namespace Asn1Codec {
    internal abstract class ArchiveBase : ScriptSession {
        protected internal const int StateReady = 0;
        protected internal const int StateWorking = 1;
        protected internal const int StateFinishing = 2;
        protected internal const int StateCompleted = 3;
        protected internal const char SeparatorChar = '/';
        internal bool isOpen;
        internal StreamAdapter outputStream;
        internal string archiveName;
        internal bool isStreaming;
        internal GzipReader fileSource;

        protected internal abstract void ProcessPending();

        protected internal bool IsBusy() {
            bool busy = State == 2 || State == 3;
            return busy;
        }

        protected internal long BytesProcessed = 0L;
        protected internal int State = StateReady;
        protected internal string Encoding = "";
        protected internal bool Cancelled = false;
        protected internal bool DeleteOnAbort = true;
        protected internal bool CloseStreamAfterCompress = true;
        protected internal bool CloseStreamAfterExtract = true;
        protected internal bool WriteToFile = true;
        protected internal bool PreserveModifiedTime = true;
        protected internal StreamAdapter OutputTarget = null;
        protected internal StreamAdapter ArchiveData = null;
        protected internal bool CheckLength = false;
        protected internal string FileHashAlgorithm = "";
        internal IBatchWriter listener = null;
        protected internal bool DefaultOverwriteAnswer = true;
        protected internal bool SuppressPrompts = false;
        protected internal bool OverwriteReadOnlyFiles = false;
        protected internal int CompressionLevel = 4;
        protected internal bool Streaming = false;
        protected internal long lastOffset = 0L;
        protected internal long totalSize = 0L;
        protected internal string fileName = "";

        public ArchiveBase(object owner)
            : base(owner) {
            SetTimeoutValue(0);
        }

        protected internal int GetFileAttributesForced(FileNode file, bool isDirectory) {
            int flags = GetFileAttributeFlags(file, isDirectory, true);
            return flags;
        }

        protected internal int GetFileAttributes(FileNode file) {
            int flags = GetFileAttributeFlags(file, false, false);
            return flags;
        }

        protected internal int GetFileAttributeFlags(FileNode file, bool isDirectory, bool directoryKnown) {
            int flags = 0;
            FileAttributes attributes;
            if (!directoryKnown) {
                isDirectory = file.xp();
            }
            if (isDirectory) {
                flags |= 16;
            }
            attributes = OpcPackage.GetFileAttributes<FileSystemInfo>(new FileInfo(file.xy()), 206, 152);
            if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden) {
                flags |= 2;
            }
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                flags |= 1;
            }
            if ((attributes & FileAttributes.Archive) == FileAttributes.Archive) {
                flags |= 32;
            }
            if ((attributes & FileAttributes.System) == FileAttributes.System) {
                flags |= 4;
            }
            return flags;
        }

        protected internal void SetFileAttributes(FileNode file, int flags) {
            StringList.M<FileSystemInfo>(new FileInfo(file.xy()), (FileAttributes) flags, SessionBase.t, 265);
        }

        public bool GetAlgorithm() {
            bool value = WriteToFile;
            return value;
        }

        public void SetVerifying(bool value) {
            WriteToFile = value;
        }

        public string GetFileHashAlgorithm() {
            object value = FileHashAlgorithm;
            return (string) value;
        }

        public void SetFileHashAlgorithm(string value) {
            FileHashAlgorithm = value;
        }

        protected internal void ThrowError(int code, string message) {
            throw new OpmlException(code, message);
        }

        protected internal void ThrowUnspecifiedError() {
            throw new OpmlException(0, "Unspecified error.");
        }

        protected internal void ThrowWrapped(Exception error) {
            if (error is OpmlException) {
                throw (OpmlException) error;
            }
            throw new OpmlException(error);
        }

        protected internal void ConfirmAction(string message, int code, int index, string file) {
            ConfirmActionWithDefault(message, code, index, file, false);
        }

        protected internal void ConfirmActionWithDefault(string message, int code, int index, string file, bool defaultAnswer) {
            bool[] answer = new bool[1];
            bool proceed;
            if (!SuppressPrompts) {
                proceed = defaultAnswer;
            } else {
                proceed = true;
            }
            answer[0] = proceed;
            NotifyConfirm(message, code, index, file, answer);
            if (!answer[0]) {
                throw new OpmlException(code, message);
            }
        }

        protected internal void SetArchiveData(byte[] data) {
            if (IsBusy()) {
                ThrowError(125, "Component is busy.");
            }
            GetCompressionId();
            ArchiveData = new ByteStream2(data);
            fileName = "";
        }

        protected internal void GetCompressionId() {
            if (State != StateReady) {
                try {
                    ProcessPending();
                } catch (IOException) {
                }
            }
            State = 0;
        }

        public override void OnOpenChanged(bool open) {
            if (open && !aqe) {
                try {
                    ProcessPending();
                } catch (Exception) {
                }
            }
            base.OnOpenChanged(open);
        }

        public int GetCompressionLevel() {
            int level = CompressionLevel;
            return level;
        }

        public virtual void SetCompressionLevel(int level) {
            CompressionLevel = level;
            if (CompressionLevel < 0) {
                CompressionLevel = 0;
            }
            if (CompressionLevel > 6) {
                CompressionLevel = 6;
            }
        }

        public bool GetSignerCertificate() {
            bool value = SuppressPrompts;
            return value;
        }

        public void SetSuppressPrompts(bool value) {
            SuppressPrompts = value;
        }

        public void SetStreaming(bool value) {
            if (IsBusy()) {
                ThrowError(125, "Component is busy.");
            }
            Streaming = value;
        }

        public bool IsFlagSet() {
            bool value = Streaming;
            return value;
        }

        protected internal void SetInputString(string value) {
            Encoding = value;
        }

        public virtual void SetFileName(string value) {
            if (IsBusy()) {
                ThrowError(125, "Component is busy.");
            }
            fileName = value;
        }

        public string GetFileName() {
            System.IEquatable<string> value = fileName;
            return (object) value as string;
        }

        public virtual void Cancel() {
            Cancelled = true;
        }

        internal bool ValidateOutputFile(string[] path, int index, bool append) {
            bool proceed = false;
            string original = path[0];
            FileNode file = new FileNode(path[0]);
            if (!file.b()) {
                proceed = true;
            } else {
                bool[] answer = new bool[1];
                answer[0] = DefaultOverwriteAnswer;
                NotifyFileConfirm(path, answer);
                proceed = !XmlName.AreEqual<string, string>(original, path[0], 875, 796) || answer[0];
            }
            file = new FileNode(path[0]);
            if (file.b() && proceed) {
                FileInfo info = new FileInfo(path[0]);
                if ((FileAttributeReader.q<FileSystemInfo>(info, 532, 'ȯ') & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                    if (OverwriteReadOnlyFiles) {
                        TextPayload.ApplyAttributes<FileSystemInfo>(info, FileAttributeReader.q<FileSystemInfo>(info, 374, 'ō') & ~FileAttributes.ReadOnly, 922, 1006);
                        file.V();
                    } else {
                        proceed = false;
                        ConfirmAction(MessageBuilder.Format<string, string, string>("File ", path[0], " exists and is readonly.", 711, 'ʦ'), 112, index, path[0]);
                    }
                }
            }
            if (proceed && !append) {
                try {
                    StreamAdapter probe = new FileOutputStream(path[0]);
                    probe.Close();
                } catch (IOException error) {
                    ConfirmAction(AtomFeed.ConcatValues<string, string>("Unable to write file: ", OpmlException.GetErrorText(error), 749, 724), 112, index, path[0]);
                    return false;
                }
            }
            return proceed;
        }

        protected internal virtual bool ExecuteOperation() {
            if (IsBusy()) {
                ThrowError(125, "Component is busy.");
            }
            lastOffset = 0L;
            Cancelled = false;
            if (XmlName.AreEqual<string, string>(fileName, "", 928, 983)) {
                if (OutputTarget == null && !Streaming) {
                    ThrowError(119, "No output would be produced. Specify an archive or enable streaming.");
                }
                return true;
            }
            try {
                string[] path = new string[1];
                path[0] = fileName;
                // The folders are made before the test open, which fails in a folder not made yet.
                EnsureDirectory(fileName);
                bool proceed = ValidateOutputFile(path, 0, false);
                fileName = path[0];
                if (proceed) {
                    EnsureDirectory(fileName);
                }
                return proceed;
            } catch (IOException error) {
                ThrowWrapped(error);
                return false;
            }
        }

        protected internal void EnsureDirectory(string path) {
            string directory = GetDirectoryName(path);
            if (directory != null && StringLengthHelper.LengthOf<string>(directory, 638, 605) != 0) {
                if (!new FileNode(directory).b()) {
                    if (!CreateDirectories(directory)) {
                        ThrowError(113, "Failed to create necessary directories.");
                    }
                }
            }
        }

        private bool CreateDirectories(string directory) {
            try {
                string fullPath = new FileNode(directory).xy();
                SignatureNormalizer.CreateDirectoryInfo<string>(DialupConnection.NormalizeValue<string>(fullPath, 449, 489), 'Ζ', 951);
            } catch (Exception) {
                return false;
            }
            return true;
        }

        internal bool ExtractEntry(string path, string entryName, StreamAdapter input, long modified, int index, bool append) {
            StreamAdapter output = null;
            if (XmlName.AreEqual<string, string>(path, "", 314, 333) && !Streaming) {
                return false;
            }
            if (!XmlName.AreEqual<string, string>(path, "", 431, 472) && WriteToFile) {
                if (!XmlName.AreEqual<string, string>(fileName, "", 909, 1018)) {
                    if (XmlName.AreEqual<string, string>(new FileNode(path).xy(), new FileNode(fileName).xy(), 954, 973)) {
                        throw new IOException("Archive may not be overwritten when decompressing.");
                    }
                }
                string[] target = new string[1];
                target[0] = path;
                if (!ValidateOutputFile(target, index, append)) {
                    return false;
                }
                path = target[0];
                output = (StreamAdapter) (Stream) new OutputStreamAdapter((Stream) new FileOutputStream(path, append));
            }
            try {
                byte[] buffer = new byte[BufferSize];
                int written = 0;
                int expected = 0;
                int read;
                if (CheckLength) {
                    expected = input.GetLength();
                }
                while ((read = input.ReadRange(buffer, 0, buffer.Length)) > 0) {
                    if (!Cancelled) {
                        if (input is ILongSource && !IsDataStreamed()) {
                            lastOffset = ((ILongSource) input).GetTotalIn();
                        } else {
                            lastOffset += read;
                        }
                        if (Streaming) {
                            ReportProgress(buffer, read, entryName, lastOffset);
                        } else {
                            ReportProgress((byte[]) null, 0, entryName, lastOffset);
                        }
                        written += read;
                        if (output != null) {
                            output.WriteRange(buffer, 0, read);
                        }
                        WaitForMilliseconds(0);
                    }
                }
                if (totalSize == 0L) {
                    OnData(SessionBase.v, entryName, 0L, 100);
                }
                if (CheckLength && written != expected && !Cancelled) {
                    bool[] answer = new bool[1];
                    string message = "Unexpected EOF in archive.";
                    NotifyConfirm(message, 156, index, path, answer);
                    if (!answer[0]) {
                        ThrowError(156, message);
                    }
                }
            } catch (Exception error) {
                try {
                    if (output != null) {
                        output.Close();
                    }
                } catch (Exception) {
                }
                ThrowWrapped(error);
            }
            try {
                if (!(input is GzipReader) && !(input is PendingBuffer)) {
                    input.Close();
                }
            } catch (OpmlException error) {
                try {
                    if (output != null) {
                        output.Close();
                    }
                } catch (Exception) {
                }
                if (error.GetCode() == 127) {
                    if (!Cancelled) {
                        ConfirmAction("The CRC checksum is incorrect.", 127, index, path);
                    }
                } else {
                    throw;
                }
            }
            if (!XmlName.AreEqual<string, string>(path, "", 14, 121) && WriteToFile) {
                output.Close();
                if (Cancelled && DeleteOnAbort) {
                    try {
                        new FileNode(path).V();
                    } catch (Exception) {
                    }
                } else if (PreserveModifiedTime) {
                    try {
                        bool dateSet = new FileNode(path).N(modified);
                        if (!dateSet) {
                            ConfirmAction("Unable to set file date.", 128, index, path);
                        }
                    } catch (Exception) {
                        ConfirmAction("Unable to set file date.", 128, index, path);
                    }
                }
            }
            return true;
        }

        protected internal override string ApplySetting(IConfigReader setting) {
            System.IEquatable<string> result;
            if (setting.X("encoding")) {
                if (!setting.t()) {
                    result = Encoding;
                } else {
                    SetInputString(setting.W());
                    result = "";
                }
            } else if (setting.X("overwritereadonlyfiles")) {
                if (!setting.t()) {
                    result = NumberBlock.JoinPair<object, object>("", (object) OverwriteReadOnlyFiles, 792, 861);
                } else {
                    OverwriteReadOnlyFiles = setting.u();
                    result = "";
                }
            } else if (setting.X("DeleteOnAbort")) {
                if (!setting.t()) {
                    result = NumberBlock.JoinPair<object, object>("", (object) DeleteOnAbort, 554, 623);
                } else {
                    DeleteOnAbort = setting.u();
                    result = "";
                }
            } else if (setting.X("CloseStreamAfterCompress")) {
                if (!setting.t()) {
                    result = NumberBlock.JoinPair<object, object>("", (object) CloseStreamAfterCompress, 119, 50);
                } else {
                    CloseStreamAfterCompress = setting.u();
                    result = "";
                }
            } else if (setting.X("CloseStreamAfterExtract")) {
                if (!setting.t()) {
                    result = NumberBlock.JoinPair<object, object>("", (object) CloseStreamAfterExtract, 352, 293);
                } else {
                    CloseStreamAfterExtract = setting.u();
                    result = "";
                }
            } else if (setting.X("WriteToFile")) {
                if (!setting.t()) {
                    result = NumberBlock.JoinPair<object, object>("", (object) WriteToFile, 128, 197);
                } else {
                    WriteToFile = setting.u();
                    result = "";
                }
            } else if (setting.X("PreserveModifiedTime")) {
                if (!setting.t()) {
                    result = NumberBlock.JoinPair<object, object>("", (object) PreserveModifiedTime, 383, 314);
                } else {
                    PreserveModifiedTime = setting.u();
                    result = "";
                }
            } else if (setting.X("fileHashAlgorithm")) {
                if (!setting.t()) {
                    result = string.Concat("", FileHashAlgorithm);
                } else {
                    FileHashAlgorithm = setting.b();
                    result = "";
                }
            } else {
                result = base.ApplySetting(setting);
            }
            return (object) result as string;
        }

        public void ReportProgress(byte[] data, int length, string entryName, long offset) {
            long percent = 0L;
            if (totalSize != 0L) {
                percent = 100L * offset / totalSize;
            }
            if (length != 0 && length < data.Length) {
                byte[] chunk = new byte[length];
                ArrayCopier.F(data, 0, chunk, 0, length);
                OnData(chunk, entryName, offset, (int) percent);
            } else {
                OnData(data, entryName, offset, (int) percent);
            }
        }

        protected internal virtual void OnData(byte[] data, string entryName, long offset, int percent) {
            if (listener != null) {
                listener.OnChunk(data, entryName, offset, percent);
            }
        }

        public void NotifyFileConfirm(string[] path, bool[] answer) {
            if (listener != null) {
                listener.OnNames(path, answer);
            }
        }

        public void NotifyConfirm(string message, int code, int index, string file, bool[] answer) {
            if (listener != null) {
                listener.OnEntry(message, code, index, file, answer);
            }
        }

        public void NotifyPassword(int index, bool[] answer) {
            if (listener != null) {
                listener.OnCount(index, answer);
            }
        }

        public void NotifyPercentDone(int percent) {
            if (listener != null) {
                listener.OnIndex(percent);
            }
        }

        protected internal string GetRelativePath(string path) {
            System.Collections.Generic.IEnumerable<char> result = AlgorithmIdentifierCodec.ReplaceInText<string>(path, '/', AltSeparatorChar, 687, 725);
            return (object) result as string;
        }

        protected internal string GetFileNameOnly(string path) {
            int colon = CipherBlock128.LastIndexOfChar<string>(path, ':', 473, 'Ƃ');
            if (colon != -1) {
                path = PemEncodingHelper.SubstringFrom(path, colon + 1);
            }
            IEnumerable result = AlgorithmIdentifierCodec.ReplaceInText<string>(path, AltSeparatorChar, '/', 464, 426);
            return (object) result as string;
        }

        protected internal string GetDirectoryName(string path) {
            int separator = FindLastSeparatorIndex(path);
            ICloneable result;
            if (separator == 0) {
                result = PemEncodingHelper.SubstringRange(path, 0, 1);
            } else if (separator == -1) {
                result = "";
            } else if (separator > 1 && TripleDesCore.GetCharAt<string>(path, separator - 1, 356, 335) == ':') {
                result = PemEncodingHelper.SubstringRange(path, 0, separator + 1);
            } else {
                result = PemEncodingHelper.SubstringRange(path, 0, separator);
            }
            return (object) result as string;
        }

        protected internal string GetFileNameFromPath(string path) {
            int separator = FindLastSeparatorIndex(path);
            IConvertible result;
            if (separator == -1) {
                result = path;
            } else {
                result = PemEncodingHelper.SubstringFrom(path, separator + 1);
            }
            return (string) (object) result;
        }

        protected internal int FindLastSeparatorIndex(string path) {
            int backslash = CipherBlock128.LastIndexOfChar<string>(path, '\\', 462, 'ƕ');
            int slash = CipherBlock128.LastIndexOfChar<string>(path, '/', 947, 'Ϩ');
            if (backslash > slash) {
                slash = backslash;
            }
            return slash;
        }

        protected internal virtual bool IsDataStreamed() {
            bool streamed = false;
            return streamed;
        }

        protected internal static int BufferSize = 4096;
        protected internal static char AltSeparatorChar = FileNode.M;
        protected internal static bool IsSlashSeparator = '/' == AltSeparatorChar;
    }
}
