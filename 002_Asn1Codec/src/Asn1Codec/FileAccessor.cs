using System;
using System.IO;

namespace Asn1Codec
{
    internal sealed class FileAccessor : OutputStream
    {
        /// <summary>
        /// Opens the item's path for writing, truncating any existing file instead of appending.
        /// </summary>
        internal FileAccessor(FileItem item) : this(item.GetPath(), false)
        {
        }

        internal FileAccessor(FileItem item, bool append) : this(item.GetPathOrDefault(), append)
        {
        }

        internal FileAccessor(string path) : this(path, false)
        {
        }

        /// <summary>
        /// Defaults to FileShare.None, so no other handle may open the file while this one is open.
        /// </summary>
        internal FileAccessor(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileAccessor(string path, bool append, FileShare share)
        {
            try
            {
                // With append, existing bytes stay and writes go to the end; otherwise Create
                // makes the file or truncates it to zero length.
                o = FileItem.OpenStream(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                Exception error;
                error = ex;
                // Any failure while opening, whatever its type, is rethrown as an IOException that
                // keeps the original as its inner exception.
                throw new IOException(OperationDispatcher.GetExceptionMessage<Exception>(error, '\u008D', 162), error);
            }
        }

        internal sealed class BufferState
        {
            internal uint[] FirstBuffer;
            internal uint[] SecondBuffer;

            internal BufferState()
            {
            }
        }
    }
}
