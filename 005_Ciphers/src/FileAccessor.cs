using System;
using System.IO;

namespace Ciphers
{
    internal class FileAccessor
    {
        private System.IO.Stream stream;
        
        internal bool AtLineStart;
        
        /// <summary>
        /// Mode "r" opens for reading, "w" for writing, and "rw" opens or creates the file with
        /// shared read and write access. Any other mode throws an IOException, and an access denial
        /// is also reported as an IOException.
        /// </summary>
        private void Open(string path, string mode)
        {
            try
            {
                if (ObjectStack.AreStringsEqual<string, string>(mode, "r", 412, 482))
                {
                    this.stream = SmallBlockCipher.OpenFileStream<string>(path, 414, 393);
                }
                else if (ObjectStack.AreStringsEqual<string, string>(mode, "w", 936, 982))
                {
                    this.stream = NetworkHelpers.OpenFileForWriting<string>(path, 373, 'ŏ');
                }
                else if (ObjectStack.AreStringsEqual<string, string>(mode, "rw", 1019, 901))
                {
                    this.stream = SequenceEncoder2.OpenFile<string>(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 733, 736);
                }
                else
                {
                    throw new IOException("Invalid argument to RandomAccessFile constructor.");
                }
            }
            catch (System.UnauthorizedAccessException ex)
            {
                throw new IOException(ex.Message);
            }
        }
        
        internal FileAccessor()
        {
        }
        
        /// <summary>
        /// Constructs a random access file stream to read from, and optionally to
        /// write to, the given file.
        /// </summary>
        /// <param name="textFileURIPointer">The file to manipulate.</param>
        /// <param name="io">The mode in which to work the file (either "r", "rw", or "w".)</param>
        internal FileAccessor(Asn1Codec.FileItem textFileURIPointer, string io)
        {
            this.Open(textFileURIPointer.GetPath(), io);
        }
        
        internal FileAccessor(string textFileURIPointer, string io)
        {
            this.Open(textFileURIPointer, io);
        }
        
        public void FlushOutput()
        {
            MelmeTro.AppOps.Compile.CloseStream<System.IO.Stream>(this.stream, 438, 496);
        }
        
        /// <summary>
        /// Returns the current offset in this file.
        /// </summary>
        public long GetPosition()
        {
            long i0 = SubjectAltNameExtension.GetPosition<System.IO.Stream>(this.stream, 328, 381);
            return i0;
        }
        
        /// <summary>
        /// Returns the current size of the file.
        /// </summary>
        internal long Length
        {
            get
            {
                long i0 = StreamKeyTransform.GetStreamLength<System.IO.Stream>(this.stream, 'ã', 143);
                return i0;
            }
        }
        
        /// <summary>
        /// Reads a byte from the file.
        /// </summary>
        public int ReadByte()
        {
            int i0 = StreamByteReader.ReadStreamByte<System.IO.Stream>(this.stream, 1013, 913);
            return i0;
        }
        
        /// <summary>
        /// Reads up to b.length bytes of data from this file into an array of bytes.
        /// </summary>
        /// <param name="b">The buffer into which the data is read.</param>
        /// <returns>The number of bytes read.</returns>
        public int ReadBuffer(byte[] b)
        {
            int vs0 = this.Read(b, 0, b.Length);
            return vs0;
        }
        
        /// <summary>
        /// Reads up to len bytes of data from this file into an array of bytes.
        /// </summary>
        /// <param name="b">The buffer into which the data is read.</param>
        /// <param name="off">The start offset to begin writing at in b.</param>
        /// <param name="len">The number of bytes to read.</param>
        /// <returns>The number of bytes read, or -1 at the end of the file.</returns>
        public virtual int Read(byte[] b, int off, int len)
        {
            // A zero length returns 0 without touching the stream. A stream read of 0 bytes is
            // reported as -1 (end of file).
            int i0, i1; 
            bool b0 = !(len == 0);
            if (!b0)
            {
                i1 = 0;
            }
            else
            {
                i0 = RdnSequenceEncoder.ReadFromStream<System.IO.Stream>(this.stream, b, off, len, 155, 'º');
                i1 = i0 == 0 ? -1 : i0;
            }

            return i1;
        }
        
        /// <summary>
        /// Reads a line of text from the file.
        /// </summary>
        /// <returns>The next line of text from the file.</returns>
        public virtual string ReadLine()
        {
            // A line ends at LF, at CR LF, at a lone CR, or at end of file. The terminator is not
            // part of the returned string. At end of file this returns an empty string rather than
            // null.
            AsymmetricKeyGetter bytes = new AsymmetricKeyGetter();
            int ib0 = -1;
            
            System.IO.Stream s0;
            while (!((ib0 = StreamByteReader.ReadStreamByte<System.IO.Stream>(this.stream, 636, 536)) == -1))
            {
                bool bo0 = !(ib0 == 13);
                if (!bo0)
                {
                    int i0 = StreamByteReader.ReadStreamByte<System.IO.Stream>(this.stream, 88, 60);
                    ib0 = i0;
                    bo0 = i0 == 10 || ib0 == -1;
                    if (!bo0)
                    {
                        // A CR not followed by LF steps the position back one byte, so that byte
                        // starts the next line. This needs a seekable stream.
                        s0 = this.stream;
                        AzureFileService.SetStreamPosition<System.IO.Stream>(s0, SubjectAltNameExtension.GetPosition<System.IO.Stream>(s0, 162, 151) - 1L, 'ƒ', 'ǃ');
                    }
                    break;
                }
                
                bo0 = !(ib0 == 10);
                if (!bo0)
                {
                    break;
                }
                
                bytes.F((byte)ib0);
            }
            
            object as0 = ByteConverter.DecodeDefault((byte[])bytes.x());
                
            return as0 as string;
        }
        
        /// <summary>
        /// Reads a byte of data from this file.
        /// </summary>
        /// <returns>The byte read.</returns>
        public byte ReadRequiredByte()
        {
            int i0 = StreamByteReader.ReadStreamByte<System.IO.Stream>(this.stream, 718, 682);
            byte by0;
            bool bo0 = !(i0 == -1);
            if (!bo0)
            {
                throw new IOException("EOF");
            }
            else
            {
                by0 = (byte)i0;                
            }            
            return by0;
        }
        
        /// <summary>
        /// Sets the file-pointer offset, measured from the beginning of this file, at which the next read or write occurs.
        /// </summary>
        /// <param name="p">The offset position, measured in bytes from the beginning of the file, at which to set the file pointer.</param>
        public void Seek(long p)
        {
            PatternFilter.SeekStream<System.IO.Stream>(this.stream, p, System.IO.SeekOrigin.Begin, 621, 538);
        }
        
        /// <summary>
        /// New length of the file. If this file is larger than this value, it will be truncated. If this file is smaller than this value, it will attempt to grow and content will be undefined to that length.
        /// </summary>
        /// <param name="l">The new length, in bytes.</param>
        public void SetLength(long l)
        {
            ResultCode.k<System.IO.Stream>(this.stream, l, 109, 's');
        }
        
        /// <summary>
        /// Writes the byte to this file.
        /// </summary>
        /// <param name="p">The byte to write to the file.</param>
        public void WriteByte(int p)
        {
            ByteWriter.H<System.IO.Stream>(this.stream, (byte)p, 720, 'ʕ');
        }
        
        /// <summary>
        /// Writes b.length bytes from the specified byte array to this file.
        /// </summary>
        /// <param name="b">The data.</param>
        public void Write(byte[] b)
        {
            this.WriteRange(b, 0, b.Length);
        }
        
        /// <summary>
        /// Writes len bytes from the specified byte array starting at offset off to this file.
        /// </summary>
        /// <param name="b">The data.</param>
        /// <param name="off">Start offset in the data.</param>
        /// <param name="len">Number of bytes to write.</param>
        public void WriteRange(byte[] b, int off, int len)
        {
            SequenceState.WriteChunk<System.IO.Stream>(this.stream, b, off, len, 634, 547);
        }
        
        /// <summary>
        /// Reads up to len bytes of data from this file
        /// </summary>
        /// <param name="len">max length to read</param>
        /// <returns>The number of bytes read.</returns>
        public int ReadBytes(int len)
        {
            System.Array al0;
            int i0, i1;
            bool b0 = len >= 1;
            if (!b0)
            {
                i1 = 0;
            }
            else
            {
                al0 = new byte[len];
                i0 = Read(al0 as byte[], 0, len);
                i1 = i0 > 0 ? i0 : 0;
            }
            
            return i1;
        }
        
        public void ResetStream()
        {
            MelmeTro.AppOps.Compile.CloseStream<System.IO.Stream>(this.stream, 781, 842);
        }

        internal static string GetQueryString<T0>(T0 uri, short key1, short key2) where T0 : System.Uri
        {
            return uri.Query;
        }
    }
}
