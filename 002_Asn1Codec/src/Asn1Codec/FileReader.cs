/*
 * Reads bytes from one file, or, when the path holds a run of '?' after its first character, from
 * a numbered series of files read one after another as a single stream. OpenFile replaces the run
 * with the zero-padded rollover count, opens that file and advances the count. Available and
 * ReadByte call OpenFile again whenever the current file has no bytes left. The series ends at the
 * first later file that cannot be opened: the reader becomes null, pattern handling is switched
 * off, and ReadByte, Read and AtEnd then report the end.
 */
using System;
using System.IO;
using MelmeTro;


namespace Asn1Codec
{
	internal sealed class FileReader : OutputStream
    {
        private bool hasPattern;
        private int rolloverCount;
        private OutputStream reader;
        
		public FileReader(string path)
		{
			base.i = "";
			hasPattern = false;
			this.rolloverCount = 0;
			base.i = path;
            this.OpenFile(path);
		}

        /// <summary>
        /// Only the first file must exist. Index holds the count from before this call, so a
        /// missing or unopenable file at index 0 throws code 4. The same failure on a later file
        /// ends the series and undoes the count increment.
        /// </summary>
        private void OpenFile(string path)
        {
            try {
                if (reader != null)
                {
                    reader.Close();
				}
            } catch (System.IO.IOException) {
                throw new MimeCodecException(304, "Error closing file \"" + path + "\".");
            }
            int index = this.rolloverCount;
            if (path.IndexOf('?') > 0)
            {
                this.hasPattern = true;
                int start = path.IndexOf('?');
                int count = 0;
                for (int i = start; i < path.Length && path[i] == '?'; i++)
                {
                    count++;
                }
                // Pads the count to the width of the '?' run, so "log??.bin" with count 3 becomes
                // "log03.bin"; a count wider than the run is kept whole, giving "log123.bin" for
                // 123.
                string number = "" + this.rolloverCount;
                while (count > number.Length)
                {
                    number = "0" + number;
                }
                path = ByteConverter.Substring(path, 0, start) + number + ByteConverter.SubstringFrom(path, start + count);
				this.rolloverCount++;
            }
            bool exists = new FileItem(path).IsAccessible();
            if (index == 0 && !exists)
            {
                throw new MimeCodecException(4, "File \"" + path + "\" does not exist.");
            }
            try
            {
                reader = new LockHandle(path);
            }
            catch (System.IO.IOException)
            {
				if (index > 0)
				{
					reader = null;
					this.hasPattern = false;
					this.rolloverCount--;
				}
                else
                {
                    throw new MimeCodecException(4, "Cannot open file \"" + path + "\" for reading.");
                }
            }
		}
		
		public override int ReadByte()
        {
            if (this.hasPattern && Available() == 0)
            {
                this.OpenFile(base.i);
            }
            return reader == null ? -1 : reader.ReadByte();
        }
		
		public override int Read(byte[] buffer)
		{
			return Read(buffer, 0, buffer.Length);
		}
		
		public override int Read(byte[] buffer, int offset, int count)
		{
            if (buffer == null)
            {
                throw new System.NullReferenceException();
            }
            bool valid = offset >= 0 && offset <= buffer.Length && count >= 0 && offset + count <= buffer.Length && !(offset + count < 0);
            if (!valid)
            {
                throw new System.Exception();
            }
            if (count == 0)
            {
                return 0;
            }
            // A -1 for the very first byte is returned as -1, not 0, so callers can tell the end
            // of the data from an empty request.
            int value = this.ReadByte();
            if (value == -1)
            {
                return -1;
            }
            buffer[offset] = (byte)value;
            int read = 1;
            // Later bytes stop at the first -1, and an IOException in the loop is swallowed. A
            // request for 5 bytes with 3 left returns 3, and the next call returns -1.
            try
            {
                for (; read < count; read++)
                {
                    value = this.ReadByte();
                    if (value == -1)
                    {
                        break;
                    }
                    buffer[offset + read] = (byte)value;
                }
            }
            catch (System.IO.IOException)
            {
            }
            return read;
		}
		
		/// <summary>
		/// Seek and Available use the reader unchecked and throw once a series has ended and the
		/// reader is null; AtEnd then reports the end.
		/// </summary>
		public override long Seek(long position)
        {
            return this.reader.Seek(position);
		}
		
		public override int Available()
        {
            if (this.hasPattern && this.reader.Available() == 0)
            {
                this.OpenFile(base.i);
            }
            return this.reader == null ? 0 : this.reader.Available();
		}
		
		public override void Close()
		{
            if (this.reader != null)
            {
                this.reader.Close();
			}
		}
		
		public override bool AtEnd()
		{
			return this.reader == null || this.reader.AtEnd();
		}
		
		/// <summary>
		/// With log00 and log01 present, the count reaches 3 on the failed attempt at log02 and
		/// drops back to 2.
		/// </summary>
		public int GetRolloverCount()
		{
			return this.rolloverCount;
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ReaderState
		{
			internal bool endReached;
			internal int readCount;
			internal long startOffset;
			internal long endOffset;
			internal bool isBuffered;
			internal bool isValid;
		}
	}
}
