using System;
using System.Collections;
using System.IO;

namespace Asn1Codec {
  internal sealed class FileNode {
    private string rawPath = null;
    private FileInfo fileInfo = null;
    private FileNotFoundException notFound = null;

    internal FileNode(String path) {
      rawPath = path;
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(path, "", 249, 132) == true) {
        fileInfo = null;
      }
      else {
        try {
          fileInfo = new FileInfo(path);
        }
        catch (Exception) {
          fileInfo = null;
        }
      }

      notFound = new FileNotFoundException("File " + path + " not found.");
    }

    internal FileNode(String directory, String name)
      : this(FileNode.CombinePaths(directory, name)) {
    }

    private static string CombinePaths(String directory, String name) {
      String combined = null;

      if (MelmeTro.unauth_rst.StringsEqual<string, string>(directory, "", 486, 411) == true && MelmeTro.unauth_rst.StringsEqual<string, string>(name, "", 226, 159) == true) {
        combined = "";
      }
      else {
        combined = Path.Combine(directory, name);
      }

      return combined;
    }

    internal string GetFullName() {
      return fileInfo == null ? "" : MelmeTro.help.odata.pg_apisrvquery_rst.W<FileInfo>(fileInfo, 'ɮ', 612);
    }

    internal string GetFileName() {
      return (fileInfo == null ? "" : EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'ɓ', 632));
    }

    public string GetParentPath() {
      return EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'Ω', 901);
    }

    internal bool IsAccessible() {
      return fileInfo == null ? false : (MelmeTro.Formatters.SingleValueFormatter.CheckExists<FileSystemInfo>(fileInfo, 'Ɔ', 'Ǡ') || this.IsPathValid());
    }

    internal bool TryRemove() {
      try {
        if (this.IsPathValid()) {
          Block64Transform.DeleteDirectory<string>(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'ɿ', 595), 10, '(');
        }
        else {
          ExecutionContext.C<FileSystemInfo>(fileInfo, 329, 343);
        }

        return true;
      }
      catch (Exception) {
        return false;
      }
    }

    internal long Size {
      get {
        try {
          return AsteriskExpander.I<FileInfo>(fileInfo, 'ȡ', 'ȫ');
        }
        catch (Exception) {
          return 0;
        }
      }
    }

    internal long GetCreatedTicks() {
      DateTime time = FileTimeReader.GetLastWriteTime<FileSystemInfo>(fileInfo, '\n', 44);
      return PathUtil.TicksToTime(CommandBase.GetTicks(ref time, 978, 'ϕ'));
    }

    internal long GetAccessedTicks() {
      DateTime time = MelmeTro.help.odata.pg_serveriis6_rst.GetLastAccessTime<FileSystemInfo>(fileInfo, '͝', 808);
      return PathUtil.TicksToTime(CommandBase.GetTicks(ref time, 243, 'ô'));
    }

    internal long GetModifiedTicks() {
      DateTime time = CommonHelper.ReadCreationTime<FileSystemInfo>(fileInfo, 197, 159);
      return PathUtil.TicksToTime(CommandBase.GetTicks(ref time, 180, '³'));
    }

    internal bool TrySetCreated(long ticks) {
      try {
        if (this.IsPathValid()) {
          SecureChannel.SetFileTimes<FileSystemInfo>(new DirectoryInfo(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'ʙ', 693)), new DateTime(PathUtil.TimeToTicks(ticks)), 392, 428);
        }
        else {
          LastWriteTimeCalls.M<FileSystemInfo>(fileInfo, new DateTime(PathUtil.TimeToTicks(ticks)), 'ʐ', 'ʄ');
        }

        return true;
      }
      catch (System.IO.IOException) {
        return false;
      }
    }

    internal bool TrySetAccessed(long ticks) {
      try {
        if (this.IsPathValid()) {
          Bzip2Decoder.X<FileSystemInfo>(new DirectoryInfo(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, '¿', 147)), new DateTime(PathUtil.TimeToTicks(ticks)), 'Ɩ', 'Ɨ');
        }
        else {
          Bzip2Decoder.X<FileSystemInfo>(fileInfo, new DateTime(PathUtil.TimeToTicks(ticks)), 'Þ', 'Ü');
        }

        return true;
      }
      catch (System.IO.IOException) {
        return false;
      }
    }

    internal bool TrySetModified(long ticks) {
      try {
        if (this.IsPathValid()) {
          SecureChannel.SetFileTimes<FileSystemInfo>(new DirectoryInfo(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'Η', 955)), new DateTime(PathUtil.TimeToTicks(ticks)), 622, 587);
        }
        else {
          MelmeTro.help.odata.CalviLia_p_FirewallType_rst.SetCreationTime<FileSystemInfo>(fileInfo, new DateTime(PathUtil.TimeToTicks(ticks)), 14, '\u001A');
        }

        return true;
      }
      catch (System.IO.IOException) {
        return false;
      }
    }

    private static string CreateTempPath() {
      return MelmeTro.help.odata.pg_serverjbossmft_rst.CreateTempFilePath(111, 124);
    }

    internal static FileNode CreateFromArgs(string prefix, string suffix) {
      return new FileNode(CreateTempPath());
    }

    internal static FileNode JoinWithSeparator(string prefix, string suffix, FileNode directory) {
      String path = directory.GetPath();
      if (AuthenticatedAesStream.CheckSuffix<string, string>(path, new String(Path.DirectorySeparatorChar, 1), 171, 148) == false) {
        path = ColumnVisitor.ConcatToString<object, object>(path, Path.DirectorySeparatorChar, 867, 815);
      }

      path = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(path, GetSystemInfoName(), 761, 'ˀ');
      return new FileNode(path);
    }

    private static string GetSystemInfoName() {
      return CipherUtilityBase.BuildSystemInfo(451, 449);
    }

    internal static FileNode CreateDefault() {
      return new FileNode(CreateTempPath());
    }

    internal static FileNode FromDirectory(string directory) {
      String path = null;
      if (NameValidator.N<string>(directory, 413, 'Ƨ') == true) {
        path = MelmeTro.help.odata.pg_serverjbossmft_rst.CreateTempFilePath(295, 308);
      }
      else {
        path = Path.Combine(directory, CipherUtilityBase.BuildSystemInfo(200, 202));
      }

      return new FileNode(path);
    }

    public static string SeparatorText {
      get {
        return ColumnVisitor.ConcatToString<object, object>(String.Empty, Path.DirectorySeparatorChar, 936, 996);
      }
    }

    internal bool TryCreateFile() {
      if (MelmeTro.Formatters.SingleValueFormatter.CheckExists<FileSystemInfo>(fileInfo, 'ʚ', '˼') == true) {
        return false;
      }

      try {
        Stream stream = new System.IO.FileStream(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'I', 101), System.IO.FileMode.CreateNew);
        Guard.l<Stream>(stream as FileStream, 1004, 1014);
        return true;
      }
      catch (System.IO.IOException) {
        EvdeFen.Sql.SqlAlterTableStatement.U<FileSystemInfo>(fileInfo, 652, '˸');
        if (MelmeTro.Formatters.SingleValueFormatter.CheckExists<FileSystemInfo>(fileInfo, '²', 'Ô') == true) {
          return false;
        }

        throw;
      }
    }

    internal bool TryCopyTo(FileNode target) {
      try {
        ObjectIdentifiers2.i<string, FileInfo>(fileInfo, target.GetPath(), 'ɘ', 549);
      }
      catch (System.Exception) {
        return false;
      }

      return true;
    }

    internal String GetPath() {
      if (fileInfo == null) {
        throw notFound;
      }

      return EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'ȧ', 523);
    }

    internal FileNode Clone() {
      return new FileNode(this.GetPath());
    }

    internal string GetRawPath() {
      string path;
      if (fileInfo != null) {
        path = EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'Ë', 231);
      }
      else {
        path = rawPath;
      }

      return path;
    }

    internal bool IsPathValid() {
      return fileInfo == null ? false : NameValidator.N<string>(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, '̞', 818), 788, '̯');
    }

    internal bool IsReadable() {
      return fileInfo == null ? false : PathChecker.P<string>(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'ʽ', 657), 830, 855);
    }

    internal bool IsNameValid() {
      return fileInfo == null ? false : PrintTagHandler.ResolveFlag<string>(rawPath, 322, 293);
    }

    internal bool EnsureDirectory() {
      return this.TryEnsureDirectory(false);
    }

    internal bool TryEnsureDirectory(bool force) {
      try {
        if (force || NameValidator.N<string>(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'Þ', 242), 301, 'đ') == false) {
          Directory.CreateDirectory(Path.GetFullPath(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'Ρ', 909)));
        }
        else {
          MelmeTro.includes.header_rst.CreateDirectory<string>(EvdeFen.Sql.ReNameTableAction.t<string>(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, '\u0001', 45), 147, 208), 19, 3);
        }

        return true;
      }
      catch (Exception) {
        return false;
      }
    }

    internal string[] GetChildNames() {
      try {
        string[] entries = MelmeTro.src.listSchemaColumns_mirorel.ListEntries<string>(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, 'Ġ', 268), 872, 857);
        string[] names = new string[entries.Length];
        for (int index = 0; index < names.Length; index++) {
          names[index] = BufferHelper.U(entries[index]);
          int slash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(names[index], '/', 358, 346);
          names[index] = SyncStatusTable.SubstringFrom<string>(names[index], slash + 1, 66, 79);
          int backslash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(names[index], '\\', 887, 843);
          names[index] = SyncStatusTable.SubstringFrom<string>(names[index], backslash + 1, 924, 913);
        }

        return names;
      }
      catch (Exception) {
        return null;
      }
    }

    internal FileNode[] GetChildNodes() {
      string[] names = GetChildNames();
      FileNode[] nodes = new FileNode[names.Length];
      for (int index = 0; index < names.Length; index++) {
        nodes[index] = new FileNode(this.GetPath(), names[index]);
      }

      return nodes;
    }

    internal string[] GetFilteredChildNames(IFilterCheck filter) {
      try {
        string[] entries = MelmeTro.src.listSchemaColumns_mirorel.ListEntries<string>(EvdeFen.Sql.SqlSelectStatement.h<FileSystemInfo>(fileInfo, '͆', 874), 312, 265);
        ArrayList matches = new ArrayList();
        for (int index = 0; index < entries.Length; index++) {
          string name = BufferHelper.U(entries[index]);
          int slash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(name, '/', 920, 932);
          name = SyncStatusTable.SubstringFrom<string>(name, slash + 1, 231, 234);
          int backslash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(name, '\\', 320, 380);
          name = SyncStatusTable.SubstringFrom<string>(name, backslash + 1, 108, 97);
          if (filter.Matches(this, name) == true) {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(matches, name, 311, 'ġ');
          }
        }

        string[] result = new String[ColumnVisitor.CountItems<ArrayList>(matches, 'ř', 'Ķ')];
        for (int index = 0; index < result.Length; index++) {
          result[index] = (string)FileAttachment.GetListItem<ArrayList>(matches, index, 'Û', 190);
        }

        return result;
      }
      catch (Exception) {
        return null;
      }
    }

    internal static char SeparatorChar {
      get {
        return Path.DirectorySeparatorChar;
      }
    }

    internal static Stream OpenStream(string path, FileMode mode, FileAccess access, FileShare share) {
      return new FileStream(path, mode, access, share);
    }
  }
}
