/*
 * Writes bytes to a file and, when the name has a run of "?" after its first character and a
 * positive size limit is given, spreads the output over numbered part files. The constructor opens
 * the first part through InitWriteObjectsV1. Every Write overload ends in either the block writer
 * or the single-byte writer, and both count BytesWritten against MaxSize. When the limit is
 * reached, InitWriteObjectsV1 runs again with the unchanged name template, closing the current
 * part and opening the next index. Flush and Close act only on the part open at that moment.
 */
using System;
using System.IO;
using System.Data;

using MelmeTro;
using System.Text;

namespace WelviVel.DataSetLib.Openers
{
    internal sealed class ObjectOpener : StreamBase
    {

        public ObjectOpener(string cn, long maxSize, bool overwrite)
        {
            Stream_Structure1 = null;
            this.Overwrite = false;
            this.Filename = "";
            this.BytesWritten = 0;
            this.CurrentFilenameIndex = 0;
            // MaxSize stays 0, meaning no splitting, unless "?" appears after index 0, so a name
            // starting with "?" is written as one unsplit file.
            this.MaxSize = cn.IndexOf("?") > 0 ? maxSize : 0;
            // Filename keeps the raw template with its "?" run, so each rollover can put a fresh
            // index into it.
            this.Filename = cn;
            this.Overwrite = overwrite;
            InitWriteObjectsV1(cn);
        }

        /// <summary>
        /// Closes any open part, resets the byte count, builds the next part name from the template
        /// and CurrentFilenameIndex, then opens that part.
        /// </summary>
        private void InitWriteObjectsV1(string cn)
        {
            int idx;
            int idx2;
            string Suffix;

            //close the old file
            try
            {
                if (Stream_Structure1 != null)
                {
                    Stream_Structure1.Close();
                }
 
            }
            catch (IOException e)
            {
                throw new OpenerException(304, "Error closing file \"" + cn + "\".");
            }

            // Reset before the new part is opened so the size limit counts from zero in each part.
            this.BytesWritten = 0;

            //replace the "?" placeholders with the zero-padded file index
            if (MaxSize > 0)
            {
                if (cn.IndexOf("?") > 0)
                {
                    //parse off the extension or position for a filename index

                    idx = cn.IndexOf("?");
                    idx2 = 0;

                    // Counts only the unbroken "?" run that starts at the first "?"; any later "?"
                    // elsewhere in the name stays literal.
                    for (int i = idx; i < cn.Length; i++)
                    {
                        if (cn[i] == '?')
                        {
                            idx2 = idx2 + 1;
                        }
                        else
                        {
                            break;
                        }
                    }

                    Suffix = Convert.ToString(this.CurrentFilenameIndex);

                    // Left-pads with zeros to the width of the run; an index wider than the run is
                    // used whole, not cut. Example: "log??.bin" with index 3 gives "log03.bin",
                    // and with index 123 gives "log123.bin".
                    while (idx2 > Suffix.Length)
                    {
                        Suffix = "0" + Suffix;
                    }

                    cn = cn.Substring(0, idx) + Suffix + cn.Substring(idx + idx2);
                    
                    //Increment the file index for the next part
                    this.CurrentFilenameIndex = this.CurrentFilenameIndex + 1;
                }

            }

            //verify that the file doesn't exist
            bool file_exists = new FileInfo(cn).Exists;

            //don't overrite if its not allowed
            if ((Overwrite == false && file_exists))
            {
                // Checked for every part, so a rollover onto a file that already exists fails
                // partway through writing when overwriting is off.
                throw new OpenerException(8, "File \"" + cn + "\" exists and Overwrite is set to false.");
            }

            //try to open/create the file
            try
            {
                this.Stream_Structure1 = new BufferedOutputStream(new FileOutputStream(cn));
            }
            catch (IOException e)
            {
                throw new OpenerException(3, "Cannot create file \"" + cn + "\".");
            }

        }

        public override void Write(string st)
        {
            // Strings are encoded with StringUtils.DefaultEncoding and then go through the block
            // writer.
            this.Write(StringUtils.DefaultEncoding().GetBytes(st));
        }

        public override void Write(long st)
        {
            // Cast to Int32 and handed to the single-byte writer.
            this.Write((System.Int32)st);
        }

        public override void Write(char st)
        {
            this.Write((Int32)st);
        }

        public override void Write(byte[] buf)
        {
            this.Write(buf, 0, buf.Length);
        }

        public override void Write(byte[] buf, int off, int len)
        {

            if (buf == null)
            {
                throw new NullReferenceException();
            }

            if ((off < 0) || (off > buf.Length) || (len < 0) ||
                (off + len > buf.Length) || (off + len < 0))
            {
                throw new System.Exception();
            }
            else if (len == 0)
            {
                return;
            }

            // Splits the block so no part goes over MaxSize. Example: with MaxSize 100,
            // BytesWritten 90 and len 25, it writes 10 bytes, rolls over, then writes the other 15
            // into the next part.
            while (len > 0)
            {
                int l = len;

                if (this.MaxSize > 0)
                {
                    l = (int)Math.Min(len, this.MaxSize - this.BytesWritten);
                }

                this.Stream_Structure1.Write(buf, off, l);
                off += l;
                len -= l;
                this.BytesWritten += l;

                //if we've reached the file size, and MaxSize >0
                //create a new file...
                if (MaxSize > 0 && this.BytesWritten >= this.MaxSize)
                {
                    // Rollover happens as soon as the limit is hit, so a new part is opened even
                    // if no more bytes follow.
                    InitWriteObjectsV1(this.Filename);
                }
            }
        }

        public override void Flush()
        {
            Stream_Structure1.Flush();
        }

        public override void Close()
        {
            Stream_Structure1.Close();
        }

        public override void Write(int b)
        {
            // Unlike the block writer, this checks the limit before writing, so the next part is
            // opened only when another byte actually arrives.
            if ((MaxSize > 0 && this.BytesWritten >= MaxSize))
            {
                InitWriteObjectsV1(this.Filename);
            }

            try
            {
                Stream_Structure1.Write(b);
            }
            catch (IOException s)
            {
                throw new OpenerException(3, "Cannot create file \"" + this.Filename + "\".");
            }

            this.BytesWritten += 1;
        }

        /// <summary>
        /// Returns the next index to be used, which equals the number of numbered parts opened so
        /// far.
        /// </summary>
        public int GetIndex()
        {
            int idx = this.CurrentFilenameIndex;
            return idx;
        }

        internal StreamBase Stream_Structure1;

        private String Filename;

        private long MaxSize;

        private long BytesWritten;
        
        private int CurrentFilenameIndex;

        private bool Overwrite;

    }
}
