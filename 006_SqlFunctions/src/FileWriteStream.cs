/*
 * Opens a file for writing as the inner stream of a StreamWrapper, creating or truncating it, or
 * appending to it.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
    /// A StreamWrapper that writes to a file, either replacing it or
    /// appending to it.
    /// </summary>
    internal sealed class FileWriteStream : StreamWrapper
	{
        /// <summary>
        /// Defaults to creating or truncating the file, with no sharing.
        /// </summary>
        internal FileWriteStream(string path)
            : this(path, false)
        {
        }

        internal FileWriteStream(string path, bool openForAppend)
            : this(path, openForAppend, System.IO.FileShare.None)
        {
        }

        /// <summary>
        /// Any exception from opening is rethrown as an IOException with the same message and the
        /// original as its inner exception.
        /// </summary>
        internal FileWriteStream(string path, bool openForAppend, System.IO.FileShare share)
        {
			try
			{
				innerStream = FileHandle.OpenStream(path,	(openForAppend ? System.IO.FileMode.Append : System.IO.FileMode.Create),
								System.IO.FileAccess.Write, share);
			}
			catch (Exception e)
			{
                throw new System.IO.IOException(e.Message, e);
			}
		}
	}
}
