/*
 * Wraps a file-system path in a FileInfo and either reports on it or acts on it: existence, size,
 * modification time, creation, deletion, moving, and listing the names inside a directory. The
 * constructor resolves the path once. An empty path, or one the FileInfo constructor rejects,
 * leaves the wrapped file null. In that case the name, directory, presence and type queries return
 * empty text or false, and GetFullPath throws a prepared FileNotFoundException. Deleting, sizing,
 * moving, creating directories and listing catch exceptions and report failure as false, 0 or null
 * instead of throwing. Both listing methods strip everything up to the last forward or back slash,
 * so only bare entry names come back.
 */
using System;
using System.IO;

namespace SqlFunctions
{ 
internal class FileHandle {
  private FileInfo file = null;
  /// <summary>
  /// Built in the constructor so GetFullPath can throw a message that names the path the caller
  /// supplied, even when no FileInfo exists.
  /// </summary>
  private FileNotFoundException notFoundException = null;
  private string path;
  internal FileHandle(String path) {
    this.path = path;
    // An empty path never reaches FileInfo and leaves file null, just as a path the FileInfo
    // constructor rejects does in the catch below.
    if (path.Equals(""))     file = null; else     {
      try {
        file = new FileInfo(path);
      } catch (Exception) 
      {
        file = null;
      }
    }
    notFoundException = new FileNotFoundException(("File " + path + " not found."));
  }
  internal FileHandle(String directory, String name) : this(FileHandle.CombinePaths(directory, name)) {
  }
  /// <summary>
  /// Two empty parts give an empty path, so the main constructor leaves file null. Otherwise
  /// Path.Combine joins the parts: ("data", "a.txt") gives data, the platform separator, then
  /// a.txt, and ("", "a.txt") gives just a.txt.
  /// </summary>
  static private String CombinePaths(String directory, String name) {
    String combined;
    if (directory.Equals("") && name.Equals("")) {
      combined = "";
    } else {
      combined = Path.Combine(directory, name);
    }
    return combined;
  }
  internal String GetDirectory() {
    String directory = file == null?"":file.DirectoryName;
    return directory;
  }
  internal String GetName() {
    String name = file == null?"":file.Name;
    return name;
  }
  internal bool IsPresent() {
    // Directories count as present even though FileInfo.Exists is false for a directory.
    bool present = file == null?false:(file.Exists || this.IsDirectory());
    return present;
  }
  internal bool DeleteEntry() {
    bool deleted = false;
    try {
      // Directory.Delete without the recursive flag removes only an empty directory; a non-empty
      // one throws, and that is reported as false.
      if (this.IsDirectory())       Directory.Delete(file.FullName); else       file.Delete();
      deleted = true;
    } catch (Exception) 
    {
      deleted = false;
    }
    return deleted;
  }
  internal long GetSize() {
    try {
      // A directory reports 0 because FileInfo.Exists is false for it; any exception also yields
      // 0.
      return file.Exists?file.Length:0;
    } catch (Exception) 
    {
      return 0;
    }
  }
  internal long GetLastModified() {
    // UnixTime treats the last-write ticks as local time and converts them to milliseconds since
    // the Unix epoch.
    long modified = UnixTime.ToUnixMillis(file.LastWriteTime.Ticks);
    return modified;
  }
  static public String DirectorySeparator() {
    String separator = System.IO.Path.DirectorySeparatorChar+"";
    return separator;
  }
  internal bool CreateFile() {
    bool created = false;
    if (file.Exists) {
      created = false;
    } else {
      try {
        // FileMode.CreateNew throws an IOException if the file appeared after the Exists check.
        // The catch refreshes the FileInfo and returns false when the file now exists, and
        // rethrows any other IOException.
        System.IO.Stream stream = (System.IO.Stream)new FileStream(file.FullName, FileMode.CreateNew);
        stream.Close();
        created = true;
      } catch (IOException ex) 
      {
        file.Refresh();
        if (file.Exists)         created = false; else         throw ex;
      }
    }
    return created;
  }
  internal bool MoveTo(FileHandle target) {
    try {
      // target.GetFullPath throws when the target has no FileInfo; that exception, like any move
      // failure, is caught and reported as false.
      file.MoveTo(target.GetFullPath());
    } catch (Exception) 
    {
      return false;
    }
    return true;
  }
  internal String GetFullPath() {
    if (file == null)     throw notFoundException;
    String fullPath = file.FullName;
    return fullPath;
  }
  internal String GetPath() {
    // Falls back to the raw constructor text when no FileInfo could be built, so callers still get
    // back what they passed in.
    String result = file == null?path:file.FullName;
    return result;
  }
  internal bool IsDirectory() {
    bool isDirectory = file == null?false:Directory.Exists(file.FullName);
    return isDirectory;
  }
  internal bool IsFile() {
    bool isFile = file == null?false:File.Exists(file.FullName);
    return isFile;
  }
  internal bool CreateDirectory() {
    try {
      // Directory.CreateDirectory also creates missing parent directories and succeeds if the
      // directory already exists.
      Directory.CreateDirectory(System.IO.Path.GetFullPath(file.FullName));
    } catch (Exception) 
    {
      return false;
    }
    return true;
  }
  internal String[] ListEntryNames() {
    try {
      String[] names;
      String[] entries = Directory.GetFileSystemEntries(file.FullName);
      names = new String[entries.Length];
      for (int i = 0; i < names.Length; ++i) 
      {
        names[i] = StringUtil.g(entries[i]);
        // GetFileSystemEntries returns full paths. Cutting after the last '/' and then after the
        // last '\' leaves the bare name on either kind of separator, e.g. /data/sub/a.txt becomes
        // a.txt.
        int slash = names[i].LastIndexOf('/');
        names[i] = names[i].Substring((slash + 1));
        int backslash = names[i].LastIndexOf('\\');
        names[i] = names[i].Substring((backslash + 1));
      }
      return names;
    } catch (Exception) {
      // Any failure, including a missing directory, yields null rather than an empty array.
      return null;
    }
  }
  internal String[] ListFilteredNames(IEntryFilter filter) {
    try {
      String[] names;
      String[] entries = Directory.GetFileSystemEntries(file.FullName);
      ObjectList accepted = new ObjectList();
      for (int i = 0; i < entries.Length; ++i) 
      {
        String name = StringUtil.g(entries[i]);
        int slash = name.LastIndexOf('/');
        name = name.Substring((slash + 1));
        int backslash = name.LastIndexOf('\\');
        name = name.Substring((backslash + 1));
        // The filter receives this handle as the parent, together with the bare entry name.
        if (filter.Matches(this, name))         accepted.Add(name);
      }
      // Copied into an exact-size array, so the result holds only accepted names, in listing
      // order.
      names = new String[accepted.Count];
      for (int i = 0; i < names.Length; ++i) 
      {
        names[i] = (String)accepted[i];
      }
      return names;
    } catch (Exception) {
      return null;
    }
  }
  static internal System.IO.Stream OpenStream(String path, FileMode mode, FileAccess access, FileShare share) {
    // FileStream constructor exceptions propagate, and the caller owns the returned stream and
    // must close it.
    System.IO.Stream stream = (System.IO.Stream)new FileStream(path, mode, access, share);
    return stream;
  }
}
}
