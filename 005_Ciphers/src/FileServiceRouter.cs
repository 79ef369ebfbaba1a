using System;
using System.IO;

namespace Ciphers {

  // Hands each file operation to the file service that handles the path's URI scheme.
  internal sealed class FileServiceRouter : IFileService, MelmeTro.MIRORELFileService {
    public const char ModeRead = 'r';
    public const char ModeWrite = 'w';
    public const char ModeAppend = '+';
    public const char ModeFormat = 'f';

    private FeedContext _connection;

    public FileServiceRouter(FeedContext connection) {
      _connection = connection;
    }

    /// <summary>
    /// The Open.
    /// </summary>
    /// <param name="pathString">The path.</param>
    /// <param name="mode">The mode.</param>
    /// <param name="flag">The flag.</param>
    /// <returns>The Stream.</returns>
    public Stream Open(string pathString, string mode, bool flag) {
      Stream fio = implementation(pathString).Open(pathString, mode, flag);
      return fio;
    }

    /// <summary>
    /// The OpenWrite.
    /// </summary>
    /// <param name="pathString">The path.</param>
    /// <param name="mode">The mode.</param>
    /// <param name="flag">The flag.</param>
    /// <returns>The Stream.</returns>
    public Stream OpenWrite(string pathString, string mode, bool flag) {
      return implementation(pathString).OpenWrite(pathString, mode, flag);
    }

    /// <summary>
    /// The Move.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    /// <param name="destPath">The destPath.</param>
    public void Move(string fullPath, string destPath) {
      implementation(fullPath).Move(fullPath, destPath);
    }

    /// <summary>
    /// The CopyFile.
    /// </summary>
    /// <param name="path">The source path.</param>
    /// <param name="direction">The second argument.</param>
    /// <param name="destPath">The third argument.</param>
    public void CopyFile(string path, string direction, string destPath) {
      ((IFileService)implementation(path)).CopyFile(path, direction, destPath);
    }

    /// <summary>
    /// The Delete.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    public void Delete(string fullPath) {
      implementation(fullPath).Delete(fullPath);
    }

    /// <summary>
    /// The CopyAcross.
    /// </summary>
    /// <param name="sourcepath">The sourcePath.</param>
    /// <param name="destPath">The destPath.</param>
    /// <param name="option">The third argument.</param>
    public void CopyAcross(string sourcepath, string destPath, string option) {
      IFileService source = (IFileService)implementation(sourcepath);
      // The destination scheme is resolved only so that an unsupported scheme throws before the
      // copy starts; the copy itself is always run by the source's service.
      implementation(destPath);
      source.CopyAcross(sourcepath, destPath, option);
    }

    /// <summary>
    /// The SetFileTime.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    /// <param name="value">The value.</param>
    public void SetFileTime(string fullPath, string value) {
      ((IFileService)implementation(fullPath)).SetFileTime(fullPath, value);
    }

    /// <summary>
    /// The CreateDir.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    public void CreateDir(string fullPath) {
      implementation(fullPath).CreateDir(fullPath);
    }

    /// <summary>
    /// The ChangeOwner.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    /// <param name="value">The value.</param>
    public void ChangeOwner(string fullPath, string value) {
      ((IFileService)implementation(fullPath)).ChangeOwner(fullPath, value);
    }

    /// <summary>
    /// The GetFileName.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    /// <returns>The string.</returns>
    public string GetFileName(string fullPath) {
      return implementation(fullPath).GetFileName(fullPath);
    }

    /// <summary>
    /// The GetLastModified.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    /// <returns>The long.</returns>
    public long GetLastModified(string fullPath) {
      return implementation(fullPath).GetLastModified(fullPath);
    }

    /// <summary>
    /// The implementation.
    /// </summary>
    /// <param name="pathName">The pathName.</param>
    /// <returns>The MIRORELFileService.</returns>
    private MelmeTro.MIRORELFileService implementation(string pathName) {
      Uri uri;
      // A path that does not parse as a URI is treated as a local file path.
      if (!Uri.TryCreate(pathName, UriKind.RelativeOrAbsolute, out uri)) {
        return new FileSystemService(_connection);
      }
      // Relative paths and file: URIs have no scheme here, so they go to the local file service.
      string scheme = uri.IsAbsoluteUri && !uri.IsFile ? uri.Scheme : null;
      if (scheme == null) {
        return new FileSystemService(_connection);
      } else if (scheme.Equals(Uri.UriSchemeHttp) || scheme.Equals(Uri.UriSchemeHttps)) {
        // http
        return new HttpFileService();
      } else if (scheme.Equals("mscs") || scheme.Equals("mscss")) {
        return new AzureFileService();
      } else if (scheme == "s3" || scheme == "s3s") {
        // s3
        return new StreamFileService();
      } else {
        // An unknown scheme throws rather than falling back to the local file system.
        throw new NotSupportedException("URI scheme not supported by File Service");
      }
    }

    /// <summary>
    /// The ListItems.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    /// <param name="wColumn">The second argument.</param>
    /// <param name="lColumn">The third argument.</param>
    /// <returns>The records.</returns>
    public CertificateRecord[] ListItems(string fullPath, string wColumn, string lColumn) {
      return ((IFileService)implementation(fullPath)).ListItems(fullPath, wColumn, lColumn);
    }

    /// <summary>
    /// The CanAccess.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    /// <param name="containerName">The containerName.</param>
    /// <returns>The bool.</returns>
    public bool CanAccess(string fullPath, string containerName) {
      return ((IFileService)implementation(fullPath)).CanAccess(fullPath, containerName);
    }

    /// <summary>
    /// The GetProperty.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    /// <param name="name">The name.</param>
    /// <returns>The string.</returns>
    public string GetProperty(string fullPath, string name) {
      return ((IFileService)implementation(fullPath)).GetProperty(fullPath, name);
    }

    /// <summary>
    /// The ReadAllText.
    /// </summary>
    /// <param name="fullPath">The fullPath.</param>
    /// <returns>The string.</returns>
    public string ReadAllText(string fullPath) {
      return ((IFileService)implementation(fullPath)).ReadAllText(fullPath);
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct ByteBuffer {
      internal byte[] data;
    }
  }
}
