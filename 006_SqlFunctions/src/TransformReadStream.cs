/*
 * Adapts a StreamWrapper to the Stream API for reading only: reads go to the wrapper's ReadRange
 * and ReadNextByte, while seeking, length, position and writing throw NotSupportedException. Close
 * and Dispose both close the wrapper and clear the reference, so the wrapper is closed at most
 * once through this object.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Exposes a StreamWrapper as a read-only Stream so that callers who
    /// expect a stream can use it.
    /// </summary>
	internal class TransformReadStream : Stream
	{
		/// <summary>
		/// The wrapper that every read is sent to; it is cleared after it has been closed.
		/// </summary>
		internal StreamWrapper transformer;

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reporting false here matches Seek, Length and Position all throwing.
        /// </summary>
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
                return false;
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
            if (transformer != null)
            {
                transformer.Close();
				transformer = null;
            }
        }
        
        /// <summary>
        /// Closes the wrapper if Close has not already done so, then lets Stream finish its own
        /// disposal.
        /// </summary>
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
            transformer.Flush();
        }
        
        public override int Read(byte[] buffer, int offset, int count)
        {
            // A -1 from ReadRange is returned as 0, the value Stream.Read uses for end of stream;
            // any other count passes through unchanged.
            int bytesLeft = transformer.ReadRange(buffer, offset, count);
			int v;

            if (bytesLeft == -1)
            {
                v = 0;
            }
            else
            {
                v = bytesLeft;
            }

            return v;
        }
        
        public override int ReadByte()
        {
            // The wrapper's result is returned as is, so its end-of-data value reaches the caller
            // unchanged.
            return transformer.ReadNextByte();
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
            throw new NotSupportedException("Write not supported.");
        }
        
        public override void WriteByte(byte value)
        {
			throw new NotSupportedException("Write not supported.");
        }
	}
}
