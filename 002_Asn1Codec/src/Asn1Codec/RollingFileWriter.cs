/*
 * Writes bytes to a file and, when the path holds a run of '?' after its first character and
 * maxLength is positive, splits the output into numbered files of at most maxLength bytes each.
 * The limit is kept in base.l, which the constructor sets to 0 when there is no pattern, turning
 * rollover off. Written counts the bytes in the current file, and s numbers the files. The
 * byte-array and single-value writes check the count against the limit and call OpenFile, which
 * closes the current file and creates the next one.
 */
using System;
using System.IO;
using System.Text;
using MelmeTro;


namespace Asn1Codec
{
	internal sealed partial class RollingFileWriter : OutputStream
    {
        private bool overwrite;
        private string fileName;
		private global::MelmeTro.unauth_rst.TickHolder written;
		/// <summary>The number the next rollover file gets.</summary>
		private int s;

		internal OutputStream Inner;
		public RollingFileWriter(string path, long maxLength, bool overwriteExisting)
        {
			this.written = new global::MelmeTro.unauth_rst.TickHolder();
			Inner = null;
			overwrite = false;
			fileName = "";
			base.l = 0L;
			long start = 0L;
			this.written.Ticks = start;
			s = 0;
			base.l = path.IndexOf('?') > 0 ? maxLength : 0L;
			fileName = path;
            overwrite = overwriteExisting;
            this.OpenFile(path);
		}

        /// <summary>
        /// The counter is reset before the new file is opened. An existing file is refused with
        /// code 8 unless overwriting was allowed, and a creation failure becomes code 3.
        /// </summary>
        private void OpenFile(string path)
        {
            try
            {
				if (Inner != null)
				{
					Inner.Close();
				}
			}
            catch (System.IO.IOException)
            {
                throw new MimeCodecException(304, "Error closing file \"" + path + "\".");
            }
            this.written.Ticks = 0L;
            if (base.l > 0L && path.IndexOf('?') > 0)
            {
                int start = path.IndexOf('?');
                int count = 0;
                for (int i = start; i < path.Length && path[i] == '?'; i++)
                {
                    count++;
                }
                string number = "" + s;
                while (count > number.Length)
                {
                    number = "0" + number;
                }
                path = ByteConverter.Substring(path, 0, start) + number + ByteConverter.SubstringFrom(path, start + count);
				s++;
            }
            bool exists = new FileItem(path).IsAccessible();
            if (!overwrite && exists)
            {
                throw new MimeCodecException(8, "File \"" + path + "\" exists and Overwrite is set to false.");
            }
            try
            {
                Inner = new FileAccessor(path);
            }
            catch (System.IO.IOException)
            {
                throw new MimeCodecException(3, "Cannot create file \"" + path + "\".");
            }
        }
		
		public override void Write(string value)
		{
            this.Write(PemEncodingHelper.GetDefaultEncoding().GetBytes(value));
		}
		
		/// <summary>
		/// The cast keeps only the low 32 bits before the value goes to Write(int).
		/// </summary>
		public override void Write(long value)
		{
            this.Write((int)value);
		}
		
		public override void Write(char value)
		{
            this.Write((int)value);
		}
		
		public override void Write(byte[] value)
		{
            Write(value, 0, value.Length);
		}
		
		public override void Write(byte[] buffer, int offset, int count)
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
            // Each chunk is capped by the room left. With a limit of 100, 90 bytes written and 25
            // requested, 10 bytes go to the current file, the next file opens, and the other 15 go
            // there. The next file opens as soon as the limit is reached, even when nothing
            // remains to write.
            while (count > 0)
            {
                int chunk = count;
                if (base.l > 0L)
                {
                    chunk = (int)Math.Min(count, base.l - this.written.Ticks);
                }
                Inner.Write(buffer, offset, chunk);
                offset += chunk;
                count -= chunk;
                this.written.Ticks = this.written.Ticks + chunk;
                if (base.l > 0L && this.written.Ticks >= base.l)
                {
                    this.OpenFile(this.fileName);
                }
            }
		}
		
		public override void Flush()
		{
			Inner.Flush();
		}
		
		public override void Close()
		{
			Inner.Close();
		}
		
		/// <summary>
		/// Single-value writes roll over before writing, so a full file is replaced only when
		/// another value arrives. Each call adds one to the counter.
		/// </summary>
		public override void Write(int value)
        {
            if (base.l > 0L && this.written.Ticks >= base.l)
            {
                this.OpenFile(this.fileName);
            }
            try
            {
                Inner.Write(value);
            }
            catch (System.IO.IOException)
            {
                throw new MimeCodecException(3, "Cannot create file \"" + this.fileName + "\".");
            }
            this.written.Ticks = this.written.Ticks + 1L;
		}
		
		public int GetFileIndex()
		{
			return s;
		}
	}
}
