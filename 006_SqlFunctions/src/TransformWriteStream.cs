/*
 * Adapts a StreamWrapper to the Stream API for writing only: Write and WriteByte go to the
 * wrapper's WriteRange and Write, Flush goes to its Flush, and reading, seeking, length and
 * position throw NotSupportedException. Close and Dispose both close the wrapper and clear the
 * reference, so it is closed at most once through this object.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Exposes a StreamWrapper as a write-only Stream so that callers who
    /// expect a stream can use it.
    /// </summary>
	internal class TransformWriteStream : Stream
	{
		/// <summary>
		/// The wrapper that every write is sent to; it is null once this stream has closed it.
		/// </summary>
		internal StreamWrapper transformer;

        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override long Length
        {
            get
            {
                throw new NotSupportedException("Length property not supported.");
            }
        }

        public override long Position
        {
            get
            {
                throw new NotSupportedException("Position property not supported.");
            }
            set
            {
                throw new NotSupportedException("Length property not supported.");
            }
        }

        public override void Close()
        {
            // The null check keeps a second Close, or a Dispose after Close, from closing the
            // wrapper again.
            if (transformer != null)
            {
                transformer.Close();
				transformer = null;
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            if (transformer != null)
            {
                transformer.Close();
				transformer = null;
            }

            base.Dispose(disposing);
        }
        
        public override void Flush()
        {
            // Passes the flush on to the wrapper, which must still be open.
            transformer.Flush();
        }
        
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Reading not supported.");
        }
        
        public override int ReadByte()
        {
            throw new NotSupportedException("Reading not supported.");
        }
        
        public override long Seek(long offset, SeekOrigin origin)
        {
			throw new NotSupportedException("Seeking not supported.");
        }
        
        public override void SetLength(long len)
        {
            throw new NotSupportedException("SetLength not supported.");
        }
        
        public override void Write(byte[] buffer, int offset, int count)
        {
			// The range is passed to WriteRange with the same buffer, offset and count.
			transformer.WriteRange(buffer, offset, count);
        }
        
        public override void WriteByte(byte value)
        {
            // Sends the single byte on through the wrapper's Write.
            transformer.Write(value);
        }
	}
}
