/*
 * Opens a file for write-only streaming; every constructor chains to the last, which opens the
 * file and wraps failures.
 */
using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed class FileOutputStream : StreamAdapter
    {
		internal FileOutputStream(FileNode n) : this(n.GetPath())
		{
		}

		internal FileOutputStream(FileNode n, bool o) : this(n.GetRawPath(), o)
		{
		}

		internal FileOutputStream(string n) : this(n, false)
		{
		}

		internal FileOutputStream(string n, bool o) : this(n, o, FileShare.None)
		{
		}

		internal FileOutputStream(string n, bool o, FileShare v)
		{
			try
			{
				// True appends to an existing file; false uses Create, replacing any existing
				// contents.
				this.BaseStream = FileNode.OpenStream(n, o ? FileMode.Append : FileMode.Create, FileAccess.Write, v);
			}
			catch (Exception ex)
			{
				// Any failure surfaces as IOException, keeping the original as the inner
				// exception.
				throw new IOException(OperationDispatcher.GetExceptionMessage<Exception>(ex, 'Ń', 364), ex);
			}
		}
	}
}
