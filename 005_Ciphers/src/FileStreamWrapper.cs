using System;
using System.Xml.XPath;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Ciphers {
  #region FileStreamWrapper

  /// <summary>
  /// Every constructor ends in the (path, append, share) overload, so the default is to overwrite
  /// with no sharing: while this is open, no other handle can open the file.
  /// </summary>
  sealed class FileStreamWrapper : StreamWrapper {

    /// <returns>N/A</returns>
    /// <summary>Initializes a new instance of the <see cref="FileStreamWrapper" /> class.</summary>
    /// <param name="entry">The file entry representing the path of the file.</param>
    internal FileStreamWrapper(Asn1Codec.FileItem entry) : this(entry.GetPath(), false) {
    }

    /// <returns>N/A</returns>
    /// <summary>Initializes a new instance of the <see cref="FileStreamWrapper" /> class.</summary>
    /// <param name="entry">The file entry representing the path of the file.</param>
    /// <param name="append">if <c>true</c>, data is appended to any file at the specified path; otherwise that file is overwritten.</param>
    internal FileStreamWrapper(Asn1Codec.FileItem entry, bool append) : this(entry.GetPathOrDefault(), append) {
    }

    /// <returns>N/A</returns>
    /// <summary>Initializes a new instance of the <see cref="FileStreamWrapper" /> class.</summary>
    /// <param name="path">The path of the file.</param>
    internal FileStreamWrapper(string path) : this(path, false) {
    }

    /// <returns>N/A</returns>
    /// <summary>Initializes a new instance of the <see cref="FileStreamWrapper" /> class.</summary>
    /// <param name="path">The path of the file.</param>
    /// <param name="append">if <c>true</c>, data is appended to any file at the specified path; otherwise that file is overwritten.</param>
    internal FileStreamWrapper(string path, bool append) : this(path, append, FileShare.None) {
    }

    /// <returns>N/A</returns>
    /// <summary>Initializes a new instance of the <see cref="FileStreamWrapper" /> class.</summary>
    /// <param name="path">The path of the file.</param>
    /// <param name="append">if <c>true</c>, data is appended to any file at the specified path; otherwise that file is overwritten.</param>
    /// <param name="share">The file sharing mode to open the file with.</param>
    internal FileStreamWrapper(string path, bool append, FileShare share) {
      try {
        // FileMode.Append requires write-only access; it starts at the end and creates a missing
        // file. Create truncates an existing file to zero length.
        BaseStream = Asn1Codec.FileItem.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      } catch (Exception ex) {
        // Any open failure, including argument or access errors, surfaces as IOException with the
        // original kept as the inner exception.
        throw new IOException(Cipher64Algorithm.GetExceptionMessage<Exception>(ex, 'ˆ', 658), ex);
      }
    }

    #region Nested Types

    /// <summary>
    /// Auto layout lets the runtime reorder fields, so this struct cannot be marshaled to unmanaged
    /// code.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal struct WriteRecord {
      internal int Offset;
      internal byte[] Buffer;
      internal HuffmanTree2 Context;
    }

    #endregion
    internal sealed class I
    {
        internal HuffmanTree2 K;
        internal byte[] V;
        internal int b;
    }
  }

  #endregion
}
