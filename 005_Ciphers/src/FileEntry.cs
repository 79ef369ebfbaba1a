#pragma warning disable 1718
namespace Ciphers { 
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;

internal partial class FileEntry
{
      private FileInfo fileInfo;
      private FileNotFoundException notFoundException = null;
      private HtmlResponseWriter.TagContext pathContext = new HtmlResponseWriter.TagContext();
      internal FileEntry(string path) {
            bool hasPath;
            pathContext.Text = path;
            hasPath = !ObjectStack.AreStringsEqual<string, string>(path, "", 748, 658);
            if (!hasPath) {
                  this.fileInfo = null;
            } else {
                  try {
                        this.fileInfo = new FileInfo(path);
                  } catch(Exception) {
                        this.fileInfo = null;
                  }
            }
            notFoundException = new FileNotFoundException(Pbkdf2.JoinStrings<string, string, string>("File ", path, " not found.", 'ɞ', 'ɖ'));      
      }
      internal FileEntry(string directory, string name):this(CombinePaths(directory, name)) {
      }
      private static string CombinePaths(string directory, string name) {
            bool combine = !ObjectStack.AreStringsEqual<string, string>(directory, "", 63, 65) || !ObjectStack.AreStringsEqual<string, string>(name, "", 753, 655);
            string result;
            if (!combine) {
                  result = "";
            } else {
                  result = Path.Combine(directory, name);
            }
            return result;
      }
      internal string DirectoryName() {
            string result = this.fileInfo == null ? "" : PatternFilter.GetDirectoryName<FileInfo>(this.fileInfo, 525, 634);
            return result;
      }
      internal string FullPath() {
            bool hasInfo = !(this.fileInfo == null);
            string result;
            if (!hasInfo) {
                  result = "";
            } else {
                  result = MelmeTro.BeldeVio.ListFeeds.GetFileName<FileSystemInfo>(this.fileInfo, 1011, 904);
            }
            return result;
      }
      internal string StoredValue() {
            string result = pathContext.Text;
            return result;
      }
      public string Name() {
            string result = TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, '̺', 781);
            return result;
      }
      internal bool Exists() {
            bool result;
            bool hasInfo = !(this.fileInfo == null);
            if (!hasInfo) {
                  result = false;
            } else {
                  result = SchemaDefinitions.PathExists<FileSystemInfo>(this.fileInfo, '̃', 827) || IsDirectory();
            }
            return result;
      }
      internal bool TryDelete() {
            bool deleted;
            try {
                  bool isFile = !IsDirectory();
                  if (!isFile) {
                        PatternFilter.WriteOrDeletePath<string>(TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, '͝', 874), 348, 292);
                  } else {
                        OaepParameters.DeleteFile<FileSystemInfo>(this.fileInfo, 301, 357);
                  }
                  deleted = true;
            } catch(Exception) {
                  deleted = false;
            }
            return deleted;
      }
      internal long Size {
            get {
                  try {
                        return SchemaDefinitions.PathExists<FileSystemInfo>(this.fileInfo, 'ϖ', 1006) ? ResponseHandler.GetFileLength<FileInfo>(this.fileInfo, 'Υ', 'Ϥ') : 0L;
                  } catch(Exception) {
                        return 0L;
                  }
            }
      }
      internal long LastWriteTicks() {
            long ticks;
            DateTime lastWrite = FrameDecoder.GetLastWriteTime<FileSystemInfo>(this.fileInfo, 475, 'Ư');
            ticks = TickConverter.ToStored(TimeAttributeValue.GetTicks(ref lastWrite, 526, 593));
            return ticks;
      }
      internal bool TrySetLastWriteTicks(long ticks) {
            bool updated;
            try {
                  bool isFile = !IsDirectory();
                  if (!isFile) {
                        BdcModelBuilder.SetLastWriteTime<FileSystemInfo>(new DirectoryInfo(TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, 'ϊ', 1021)), new DateTime(TickConverter.FromStored(ticks)), 825, 866);
                  } else {
                        UshortKeyEncryptor.StampLastWrite<FileSystemInfo>(this.fileInfo, new DateTime(TickConverter.FromStored(ticks)), 949, 959);
                  }
                  updated = true;
            } catch(IOException) {
                  updated = false;
            }
            return updated;
      }
      private static string GetTempPathName() {
            string result = RdnSequenceEncoder.GetTempIdentifier(920, 'λ');
            return result;
      }
      internal static FileEntry FromDirectory(string directory, string name) {
            FileEntry entry = new FileEntry(GetTempPathName());
            return entry;
      }
      internal static FileEntry CreateDefault() {
            FileEntry entry = new FileEntry(GetTempPathName());
            return entry;
      }
      internal static FileEntry FromPath(string directory) {
            string path = null;
            FileEntry entry;
            bool hasDirectory = !ResolvedMethod.IsBlank<string>(directory, 310, 283);
            if (!hasDirectory) {
                  path = RdnSequenceEncoder.GetTempIdentifier(406, 'Ƶ');
            } else {
                  path = Path.Combine(directory, StringUtil2.GetString(170, 252));
            }
            entry = new FileEntry(path);
            return entry;
      }
      public static string SeparatorText {
            get {
                  string result = Sha256Hash.ConcatPair<object, object>("", Path.DirectorySeparatorChar, 'ˎ', 'ʹ');
                  return result;
            }
      }
      internal bool TryCreateNew() {
            bool created;
            bool missing = !SchemaDefinitions.PathExists<FileSystemInfo>(this.fileInfo, 'Ļ', 259);
            if (!missing) {
                  created = false;
            } else {
                  try {
                        MelmeTro.AppOps.Compile.CloseStream<Stream>(new FileStream(TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, 'ͩ', 862), FileMode.CreateNew), 737, 679);
                        created = true;
                  } catch(IOException) {
                        Sha512Hash.RefreshInfo<FileSystemInfo>(this.fileInfo, 'Ĕ', 280);
                        missing = !SchemaDefinitions.PathExists<FileSystemInfo>(this.fileInfo, '\u008A', 178);
                        if (missing) {
                              throw;
                        }
                        created = false;
                  }
            }
            return created;
      }
      internal bool TryCopyTo(FileEntry target) {
            try {
                  ConfigPatternFilter.CopyFile<FileInfo, string>(this.fileInfo, target.FilePath(), 42, 60);
            } catch(Exception) {
                  return false;
            }
            return true;
      }
      internal string FilePath() {
            string result;
            bool hasInfo = !(this.fileInfo == null);
            if (!hasInfo) {
                  throw notFoundException;
            }
            result = TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, 'ˊ', 765);
            return result;
      }
      internal FileEntry Duplicate() {
            FileEntry entry = new FileEntry(this.FilePath());
            return entry;
      }
      internal string PathOrDefault() {
            string result;
            bool noInfo = this.fileInfo == null;
            if (!noInfo) {
                  result = TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, '˼', 715);
            } else {
                  result = pathContext.Text;
            }
            return result;
      }
      internal bool IsDirectory() {
            bool result;
            bool hasInfo = !(this.fileInfo == null);
            if (!hasInfo) {
                  result = false;
            } else {
                  result = NameSetCodec.DirectoryExists<string>(TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, 'Ζ', 929), 925, 'Ϸ');
            }
            return result;
      }
      internal bool HasExtension() {
            bool result;
            bool hasInfo = !(this.fileInfo == null);
            if (!hasInfo) {
                  result = false;
            } else {
                  result = StringUtil2.HasExtension<string>(TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, 'ϛ', 1004), 488, 'Ʒ');
            }
            return result;
      }
      internal bool HasDefaultValue() {
            bool result;
            bool hasInfo = !(this.fileInfo == null);
            if (!hasInfo) {
                  result = false;
            } else {
                  result = ExpressionException.HasPathShape<string>(pathContext.Text, 386, 408);
            }
            return result;
      }
      internal bool TryValidate() {
            try {
                  ConfigKeys.EnsureDirectory<string>(ChaCha20Algorithm.ResolvePath<string>(TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, 'Ŝ', 363), 553, 583), 436, 403);
            } catch(Exception) {
                  return false;
            }
            return true;
      }
      internal string[] GetNameParts() {
            string[] result;
            try {
                  string[] entries = MelmeTro.BeldeVio.WriteItem.ListEntries<string>(TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, 'υ', 1010), 226, '÷');
                  string[] names = new string[entries.Length];
                  for (int i = 0; i < names.Length; i++) {
                        names[i] = ByteConverter.EmptyIfNullString(entries[i]);
                        int slash = MelmeTro.MIRORELItemEventArgs.LastIndexOf<string>(names[i], '/', 'Ĩ', 365);
                        names[i] = NativeHelpers.SliceString<string>(names[i], slash + 1, 982, 957);
                        int backslash = MelmeTro.MIRORELItemEventArgs.LastIndexOf<string>(names[i], '\\', '\t', 76);
                        names[i] = NativeHelpers.SliceString<string>(names[i], backslash + 1, 840, 803);
                  }
                  result = names;
            } catch(Exception) {
                  result = null;
            }
            return result;
      }
      internal string[] GetFilteredNames(FilterBase filter) {
            string[] result;
            try {
                  string[] entries = MelmeTro.BeldeVio.WriteItem.ListEntries<string>(TextHelpers.GetFullName<FileSystemInfo>(this.fileInfo, 'ǈ', 511), 489, 'Ǽ');
                  ArrayList matches = new ArrayList();
                  for (int i = 0; i < entries.Length; i++) {
                        string name = ByteConverter.EmptyIfNullString(entries[i]);
                        int slash = MelmeTro.MIRORELItemEventArgs.LastIndexOf<string>(name, '/', '\u0081', 196);
                        name = NativeHelpers.SliceString<string>(name, slash + 1, 506, 401);
                        int backslash = MelmeTro.MIRORELItemEventArgs.LastIndexOf<string>(name, '\\', 'ʁ', 708);
                        name = NativeHelpers.SliceString<string>(name, backslash + 1, 185, 210);
                        bool matched = filter.Matches(this, name);
                        if (matched) {
                              FinallyElement.AppendItem<object, ArrayList>(matches, name, 547, 'ɦ');
                        }
                  }
                  string[] names = new string[Adler32.GetListCount<ArrayList>(matches, 993, 925)];
                  for (int i = 0; i < names.Length; i++) {
                        names[i] = (string)Pkcs12CertificateStore.ReadArrayListItem<ArrayList>(matches, i, 'Ȉ', 'Ɂ');
                  }
                  result = names;
            } catch(Exception) {
                  result = null;
            }
            return result;      
      }
      internal static char SeparatorChar {
            get {
                  char separator = Path.DirectorySeparatorChar;
                  return separator;
            }
      }
      internal static Stream OpenStream(string path, FileMode mode, FileAccess access, FileShare share) {
            Stream stream = new FileStream(path, mode, access, share);
            return stream;
      }

}
}
