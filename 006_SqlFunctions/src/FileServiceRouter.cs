/*
 * Dispatches each file operation to a file service chosen from the scheme of its URL, creating a
 * new service object on every call. ResolveService makes the choice; each public method resolves
 * from its first URL and forwards its arguments unchanged, so two-URL operations such as MoveFile
 * and CopyFile run on the source's service. Several methods cast the resolved service to
 * FileService2, which it must then implement.
 */
using System;
using System.IO;

namespace SqlFunctions
{

/**
 * <p>Routes file operations to the file system that handles the scheme of
 * the given URL.</p>
 */
internal sealed class FileServiceRouter : FileService2, FileService
{
    /// <summary>
    /// Request context handed to each LocalFileService created for local paths.
    /// </summary>
    private RequestContext ctx;

    public FileServiceRouter(RequestContext bdg)
    {
        this.ctx = bdg;
    }

    public Stream OpenRead(String url, String flags, bool delExist)
    {
        FileService fs = ResolveService(url);
        Stream strm =  fs.OpenRead(url, flags, delExist);

        return strm;
    }

    public Stream OpenStream(String url, String flags, bool delExist)
    {
        FileService fs = ResolveService(url);
        Stream strm =  fs.OpenStream(url, flags, delExist);

        return strm;
    }

    public void MoveFile(String url1, String url2)
    {
        FileService fs = ResolveService(url1);
        fs.MoveFile(url1, url2);
    }

    /// <summary>
    /// If the resolved service does not implement FileService2, the cast throws
    /// InvalidCastException before anything is moved.
    /// </summary>
    public void MoveFileTo(String url1, String url2, String flags)
    {
        FileService2 fs = (FileService2)ResolveService(url1);
        fs.MoveFileTo(url1, url2, flags);
    }

    public void DeleteFile(String url)
    {
        FileService fs = ResolveService(url);
        fs.DeleteFile(url);
    }

    /// <summary>
    /// The copy itself is carried out by the service resolved from url1.
    /// </summary>
    public void CopyFile(String url1, String url2, String flags)
    {
        FileService2 fs1 = (FileService2)ResolveService(url1);
        FileService2 fs2 = (FileService2)ResolveService(url2);
        fs1.CopyFile(url1, url2, flags);
    }

    public void DeleteItem(String url1, String url2)
    {
        FileService2 fs = (FileService2)ResolveService(url1);
        fs.DeleteItem(url1, url2);
    }

    public void CreateDirectory(String url)
    {
        FileService fs = ResolveService(url);
        fs.CreateDirectory(url);
    }

    public void CreateDirectoryChecked(String url1, String flags)
    {
        FileService2 fs = (FileService2)ResolveService(url1);
        fs.CreateDirectoryChecked(url1, flags);
    }

    public String GetFileName(String url)
    {
        FileService fs = ResolveService(url);
        String path = fs.GetFileName(url);

        return path;
    }

    public Int64 GetFileSize(String url)
    {
        FileService fs = ResolveService(url);
        Int64 size = fs.GetFileSize(url);

        return size;
    }

    private FileService ResolveService(String url)
    {
        System.Uri uri = null;
        // Strings that do not parse as a URI, relative references and file URIs all end in
        // LocalFileService, so plain paths and "file:" URLs are handled locally.
        if (System.Uri.TryCreate(url, System.UriKind.RelativeOrAbsolute, out uri)) {
            if (uri.IsAbsoluteUri && !uri.IsFile) {
                if (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps) {
                    return new HttpFileSystem();
                }
                else if (uri.Scheme == "mscs" || uri.Scheme == "mscss") {
                    return new AzureFileSystem();
                }
                else if (uri.Scheme == "s3" || uri.Scheme == "s3s") {
                    return new S3FileSystem();
                }
                else {
                    throw new System.NotSupportedException("URI scheme not supported by File Service");
                }
            } else {
                return new LocalFileService(this.ctx);
            }
        } else {
            return new LocalFileService(this.ctx);
        }
    }

    public FileEntry[] ListEntries(String url, String mask, String type)
    {
        FileService2 fs = (FileService2)ResolveService(url);
        FileEntry[] result = fs.ListEntries(url, mask, type);

        return result;
    }

    public bool FileExists(String url1, String flags)
    {
        FileService2 fs = (FileService2)ResolveService(url1);
        bool result = fs.FileExists(url1, flags);

        return result;
    }

    public String GetItemType(String url, String flags)
    {
        FileService2 fs = (FileService2)ResolveService(url);
        String type = fs.GetItemType(url, flags);

        return type;
    }

    public String GetParentPath(String url1)
    {
        FileService2 fs = (FileService2)ResolveService(url1);
        String url2 = fs.GetParentPath(url1);
        return url2;
    }
}
}
