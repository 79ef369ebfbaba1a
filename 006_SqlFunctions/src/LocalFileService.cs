using System;
using System.IO;

namespace SqlFunctions
{

/**
 * <p>This service is used to perform general file operations on the
 * current system.</p>
 */
internal sealed class LocalFileService : FileService2, FileService
{
    internal RequestContext Host;

    public LocalFileService(RequestContext bdg)
    {
        this.Host = bdg;
    }

    /**
     * <p>Opens the file identified by url according to the specified access
     * flags (r=read, w=write, +=append, f=create the parent directory).</p>
     *
     * @param url     A file
     * @param flags   A list of file access flags
     * @param delExist truncates the file when opened for writing
     * @return a stream bound to a file.
     */
    private Stream OpenFile(String url, String flags, bool delExist)
    {
        // Flags combine. "r" allows others to read as well; "w" creates the file if it is missing;
        // "+" switches the mode to append.
        FileAccess fa = 0;
        FileShare fs = FileShare.None;
        FileMode fm = FileMode.Open;
        if (flags.IndexOf('r') >= 0) {
            fa |= FileAccess.Read;
            fs |= FileShare.Read;
        }
        if (flags.IndexOf('w') >= 0) {
            fa |= FileAccess.Write;
            fm = FileMode.OpenOrCreate;
        }
        if (flags.IndexOf('+') >= 0){
            fm = FileMode.Append;
        }
        // "f" creates the parent directory first; CreateDirectory throws if that creation reports
        // failure.
        if (flags.IndexOf('f') >= 0){
            String parent = new FileHandle(ResolvePath(url)).GetDirectory();
            CreateDirectory(parent);
        }

        Stream fstream = File.Open(ResolvePath(url),fm,fa,fs);

        // Truncating happens only when writing. With append mode plus delExist, the file is
        // emptied and then written from the start.
        if (delExist && flags.IndexOf('w') >= 0) {
            fstream.SetLength(0);
        }

        return fstream;
    }

    /**
     * Moves a file, specified by url1, to the location of url2.
     *
     * @param url1 the file or directory to be moved.
     * @param url2 the destination of the file or directory
     */
    public void MoveFile(String url1, String url2)
    {
        FileHandle f = new FileHandle(ResolvePath(url1));
        bool success = f.MoveTo(new FileHandle(ResolvePath(url2)));

        if (!success) {
            throw new NamedException("file:FileService", "The specified file could not be moved.");
        }
    }

    /**
     * <p>Delete a file or directory specified by path.</p>
     *
     * @param url The file/directory that should be deleted
     */
    public void DeleteFile(String url)
    {
        FileHandle f = new FileHandle(ResolvePath(url));
        bool success = f.DeleteEntry();

        if (!success) {
            throw new NamedException("file:FileService", "The specified file could not be deleted.");
        }
    }

    /**
    *
    * <p>Creates a directory specified by the path.</p>
    *
    * @param url pathname of the directory to create
    */
    public void CreateDirectory(String url)
    {
        FileHandle f = new FileHandle(ResolvePath(url));
        bool success = f.CreateDirectory();

        if (!success) {
            throw new NamedException("file:FileService", "The specified directory could not be created.");
        }
    }

    public String GetFileName(String url)
    {
        FileHandle f = new FileHandle(ResolvePath(url));
        String path = f.GetName();

        return path;
    }

    /**
     * @throws NamedException if the file doesn't exist.
     */
    public Int64 GetFileSize(String url)
    {
        FileHandle f = new FileHandle(ResolvePath(url));
        if (!f.IsPresent()) {
            throw new NamedException("file:FileService", "The specified file does not exist.");
        }
        // The value returned is whatever GetLastModified gives back.
        Int64 size = f.GetLastModified();

        return size;
    }

    /**
     * <p>Copies the src file to the path specified by dst. If dst is an existing
     * directory the file is copied into it. If flags contains "f", an existing
     * file is overwritten.</p>
     *
     * @param url1 *required
     * @param url2 *required
     * @param flags Can contain "f" indicating that it should always overwrite.
     */
    public void CopyFile(String url1, String url2, String flags)
    {
        // Overwriting is allowed only when flags contains "f". The paths are resolved with
        // ResolvePath.
        url1 = ResolvePath(url1);
        url2 = ResolvePath(url2);
        bool overwrite = true;
        if (flags.IndexOf("f") < 0) {
            overwrite = false;
        }
        // When the destination is an existing directory, the source file name is added to it, so
        // "a\\x.txt" copied to "b" becomes "b\\x.txt".
        if (System.IO.Directory.Exists(url2)) {
            url2 = System.IO.Path.Combine(url2, System.IO.Path.GetFileName(url1));
        }
        File.Copy(url1, url2, overwrite);
    }

    public String ResolvePath(String url1)
    {
        String url2 = url1;
        bool failed = true;
        System.Uri u = null;
        // Only strings that parse as absolute URIs are turned into local paths; anything else is
        // passed on unchanged. A failed conversion keeps the original string.
        failed = System.Uri.TryCreate(url1, System.UriKind.Absolute, out u);
        if (failed) {
            try {
                UriWrapper u2 = new UriWrapper(url1);
                url2 = u2.GetLocalPath();
            } catch (Exception) {
                // not a valid local resource...
            }
        }
        // Relative results are resolved against the host context.
        return StringHelpers2.ResolvePath(this.Host, url2);
    }

    public Stream OpenRead(String url, String flags, bool delExist)
    {
        return this.OpenFile(url, flags, delExist);
    }

    public Stream OpenStream(String url, String flags, bool delExist)
    {
        return this.OpenFile(url, flags, delExist);
    }

    /**
     * Moves a file, specified by url1, to the location of url2.
     *
     * @param url1 the file or directory to be moved.
     * @param url2 the destination of the file or directory
     * @param flags
     */
    public void MoveFileTo(String url1, String url2, String flags)
    {
        FileHandle f1 = new FileHandle(ResolvePath(url1));
        FileHandle f2 = new FileHandle(ResolvePath(url2));
        bool success = f1.MoveTo(f2);

        if (!success) {
            throw new NamedException("file:FileService", "The specified file could not be moved.");
        }
    }

    /**
     * <p>Delete a file or directory specified by path.</p>
     */
    public void DeleteItem(String url1, String url2)
    {
        // Only url1 is deleted; url2 is not used.
        FileHandle f1 = new FileHandle(ResolvePath(url1));
        bool success = f1.DeleteEntry();

        if (!success) {
            throw new NamedException("file:FileService", "The specified file could not be deleted.");
        }
    }

    /**
    *
    * <p>Creates a directory specified by the path, unless it already exists.
    * The parent directory must exist unless flags contains "f".</p>
    *
    * @param url1 *required
    * @param flags *required
    */
    public void CreateDirectoryChecked(String url1, String flags)
    {
        FileHandle f = new FileHandle(ResolvePath(url1));
        // A directory that already exists counts as success, with no error.
        if (f.IsDirectory()) {
            return;
        }
        String parent = f.GetDirectory();
        bool parentExist = false;
        if (parent != (String)null) {
            parentExist = new FileHandle(parent).IsPresent();
        }
        bool overwrite = (flags.IndexOf("f") > -1 ? true : false);

        // A missing or null parent is allowed only when "f" is given; creation itself then goes
        // through CreateDirectory.
        if (!parentExist && !overwrite) {
            throw new NamedException("fileService: createDir", "The specified directory \"" + url1 + "\" could not be created.");
        }
        CreateDirectory(url1);
    }

    /**
     *
     * <p>Retrieves the children of this path. Type can be "file" to return only
     * files, "dir" to return only directories, "all" or "" to return both.</p>
     *
     * @param url1 *required
     * @param mask *required
     * @param type *required
     *
     * @return a list of entries for the contents of the directory.
     */
    public FileEntry[] ListEntries(String url1, String mask, String type)
    {
        FileHandle f = new FileHandle(ResolvePath(url1));
        String[] files = null;
        if (type.Equals("file")) {
            files = f.ListFilteredNames(new FileFilter(mask));
        }
        else if (type.Equals("dir")) {
            files = f.ListFilteredNames(new DirectoryFilter(mask));
        }
        else if (type.Equals("all") || type.Equals("")) {
            files = f.ListEntryNames();
        }
        // Returns null for an unknown type or when the listing fails, not an empty array.
        if (files == (String[])null) {
            return null;
        }
        FileEntry[] dors = new FileEntry[files.Length];
        for (int i = 0; i < files.Length; i++) {
            dors[i] = new FileEntry();
            dors[i].Name = files[i];
            FileHandle fd = new FileHandle(ResolvePath(url1), files[i]);
            // Size is taken from GetLastModified, while Length is the real size and is set only
            // for files.
            dors[i].Size = fd.GetLastModified();
            dors[i].FullPath = fd.GetFullPath();

            FileInfo fileInfo = new FileInfo(dors[i].FullPath);
            // Times use the sortable "s" format, for example "2001-02-03T04:05:06", in local time.
            dors[i].Created = fileInfo.CreationTime.ToString("s");
            dors[i].Accessed = fileInfo.LastAccessTime.ToString("s");
            dors[i].Modified = fileInfo.LastWriteTime.ToString("s");

            FileAttributes attributes = fileInfo.Attributes;
            bool isReadOnly = (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
            bool isHidden = (attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
            bool isArchive = (attributes & FileAttributes.Archive) == FileAttributes.Archive;
            bool isSystem = (attributes & FileAttributes.System) == FileAttributes.System;

            dors[i].Attributes = "IsReadOnly:" + isReadOnly + " IsHidden:" + isHidden + " IsArchive:" + isArchive + " IsSystem:" + isSystem;

            if (fd.IsFile()) {
                dors[i].Kind = "file";
                dors[i].Length = fd.GetSize();
            }
            else if (fd.IsDirectory()) {
                dors[i].Kind = "dir";
            }
            else {
                dors[i].Kind = "unknown";
            }
        }
        return dors;
    }

    /**
     * <p>Determines if the file or directory specified indeed does exist.</p>
     *
     * @return true if the file exists, false otherwise.
     */
    public bool FileExists(String url1, String flags)
    {
        bool exists = new FileHandle(ResolvePath(url1)).IsPresent();

        return exists;
    }

    /**
     * <p>This method determines if a url is a file or directory.</p>
     *
     * @param url *required
     * @param flags ignored
     *
     * @return "file", "dir", or "unknown".
     */
    public String GetItemType(String url, String flags)
    {
        FileHandle f = new FileHandle(ResolvePath(url));
        String type;
        if (f.IsFile()) {
            type = "file";
        }
        else if (f.IsDirectory()) {
            type = "dir";
        }
        else {
            type = "unknown";
        }
        return type;
    }

    /**
     * <p>Gets the full path of the parent directory of a file; other paths
     * are returned unchanged.</p>
     */
    public String GetParentPath(String url)
    {
        String orig = url;
        String resolved = ResolvePath(url);
        FileHandle f = new FileHandle(resolved);
        if (f.IsFile()) {
            // The parent is worked out from the resolved path.
            url = System.IO.Path.GetDirectoryName(resolved);
            url = System.IO.Path.GetFullPath(url);
        }
        return url;
    }
}
}
