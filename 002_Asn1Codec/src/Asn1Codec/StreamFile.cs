/*
 * Wraps a System.IO.Stream with random-access style file operations. A mode string of r, w or rw
 * chooses how the file is opened, and reads return -1 at end of stream. holder keeps the open
 * stream. buffer and bufferOffset are not used by these methods; subclasses such as
 * DotStuffedFileReader keep their lookahead there.
 */
using System;
using System.IO;

namespace Asn1Codec
{
    internal class StreamFile
    {
        internal byte[] buffer;
        internal int bufferOffset;

        /// <summary>
        /// Modes are matched case-sensitively. r passes FileMode.Open, read access and
        /// FileShare.ReadWrite; w goes through OpenOutputFile; rw passes FileMode.OpenOrCreate with
        /// read-write access; any other mode throws IOException. UnauthorizedAccessException is
        /// turned into an IOException with the same message, so callers handle one exception type.
        /// </summary>
        private void Open
            (
                String f, // name
                String k  // mode
            )
        {
            object n;
            try
            {
                bool o;
                o = !(k.Equals("r"));
                if (!o)
                {
                    this.holder.Stream = (System.IO.Stream)CharClassifier.J<String>
                    (
                        f, System.IO.FileMode.Open,
                        System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite, 'ί', 988
                    );
                }
                else
                {
                    o = !(k.Equals("w"));
                    if (!o)
                    {
                        this.holder.Stream = (System.IO.Stream)MelmeTro.BeldeVio.DataServices.OpenOutputFile<String>(f, 'Ę', 325);
                    }
                    else
                    {
                        o = !(k.Equals("rw"));
                        if (!o)
                        {
                            this.holder.Stream = ContentBox.G<String>(f, FileMode.OpenOrCreate, FileAccess.ReadWrite, 'ʕ', 'ʣ') as System.IO.Stream;
                        }
                        else
                        {
                            throw new IOException("Invalid argument to RandomAccessFile constructor.");
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException p)
            {
                n = p;
                throw new IOException(((UnauthorizedAccessException)n).Message);
            }
        }

        /// <summary>
        /// Field initializers run before any constructor body, so holder already exists when Open
        /// assigns holder.Stream.
        /// </summary>
        private SymmetricCipherBase.StreamHolder holder = new SymmetricCipherBase.StreamHolder();

        /// <summary>
        /// Opens no file.
        /// </summary>
        internal StreamFile()
        {
        }

        internal
            StreamFile
            (
                        FileNode f, // name
                        String k  // mode
            )
        {
            Open(f.GetPath(), k);
        }

        internal
            StreamFile(
                    String f, // name
                    String k  // mode
            )
        {
            Open(f, k);
        }

        public void Close()
        {
            Guard.l<System.IO.Stream>(this.holder.Stream, 742, 764);
        }

        public void SetLength(long f)
        {
            holder.Stream.SetLength(f);
        }

        public long GetLength()
        {
            System.IO.Stream p;
            p = holder.Stream;
            return p.Length;
        }

        internal long Position
        {
            get
            {
                return this.holder.Stream.Position;
            }
        }

        public int ReadByteInt()
        {
            System.IO.Stream p;
            p = this.holder.Stream;
            return p.ReadByte();
        }

        public int Read(byte[] f)
        {
            return this.ReadInto(f, 0, f.Length);
        }

        /// <summary>
        /// A zero-length request returns 0 without reading; otherwise a Stream.Read result of 0
        /// becomes -1, so -1 means end of stream and 0 means only an empty request.
        /// </summary>
        public virtual int ReadInto(byte[] f, int k, int n)
        {
            System.IO.Stream p;
            p = this.holder.Stream;
            int r, s;

            bool t = (n == 0);
            if (t)
            {
                s = 0;
            }
            else
            {
                r = p.Read(f, k, n);
                s = r == 0 ? -1 : r;
            }
            return s;
        }

        /// <summary>
        /// Reads one byte at a time until LF, CR or end of stream, leaving the terminator out of
        /// the result. A CR followed by LF or by end of stream ends the line with both bytes
        /// consumed; after a CR followed by another byte, NullTag.TransformStream is called with
        /// one less than ExplicitElement.GetStreamLength's result. For example, ab CR LF cd returns
        /// ab and leaves cd to read.
        /// </summary>
        public virtual string ReadLine()
        {
            ByteBuilder f = new ByteBuilder();
            int k;
            while ((k = this.holder.Stream.ReadByte()) != -1)
            {
                bool o = !(k == 13);
                if (!o)
                {
                    int p = this.holder.Stream.ReadByte();
                    k = p;
                    o = p == 10 || k == -1;
                    if (!o)
                    {
                        System.IO.Stream s = this.holder.Stream;
                        NullTag.TransformStream<System.IO.Stream>(s, ExplicitElement.GetStreamLength<System.IO.Stream>(s, 771, 805) - 1L, 79, '>');
                    }
                    break;
                }
                o = !(k == 10);
                if (!o)
                {
                    break;
                }
                f.AppendByte((byte)k);
            }

            System.IComparable<string> n;
            n = BufferHelper.Us(f.ToArray());
            return n as String;
        }
        /// <summary>
        /// Unlike ReadByteInt, end of stream throws an IOException with the message EOF instead of
        /// returning -1.
        /// </summary>
        public byte ReadRequiredByte()
        {
            int f;
            f = this.holder.Stream.ReadByte();
            bool k = !(f == -1);
            if (!k)
            {
                throw new System.IO.IOException("EOF");
            }
            return (byte)f;
        }

        /// <summary>
        /// f is an absolute offset from the start of the stream.
        /// </summary>
        public void Seek(long f)
        {
            execmodel.ScalarSubQuery.SeekStream<System.IO.Stream>(this.holder.Stream, f, System.IO.SeekOrigin.Begin, 'w', 88);
        }

        /// <summary>
        /// If ColumnFinder.N throws, the exception is swallowed only when StreamHelper.x on the
        /// stream equals f; otherwise it is rethrown with its original stack.
        /// </summary>
        public void SetPosition(long f)
        {
            try
            {
                ColumnFinder.N<System.IO.Stream>(this.holder.Stream, f, 148, 140);
            }
            catch (System.Exception)
            {
                bool n = !(StreamHelper.x<System.IO.Stream>(this.holder.Stream, 66, 120) == f);
                if (!n)
                {
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Only the low 8 bits are written, so 0x141 is written as 0x41.
        /// </summary>
        public void WriteByte(int f)
        {
            this.holder.Stream.WriteByte((byte)f);
        }

        public void Write(byte[] f)
        {
            this.WriteRange(f, 0, f.Length);
        }

        public void WriteRange(byte[] f, int k, int n)
        {
            ChunkWriter.WriteChunks<System.IO.Stream>(this.holder.Stream, f, k, n, 475, 386);
        }

        /// <summary>
        /// Reads and discards up to f bytes and returns how many were consumed; f below 1 and end
        /// of stream both give 0, and with 10 bytes left, f = 100 returns at most 10.
        /// </summary>
        public int ReadAvailable(int f)
        {
            object k;
            int n, o;
            bool p = f >= 1;
            if (!p)
            {
                o = 0;
            }
            else
            {
                k = new byte[f];
                n = this.ReadInto((byte[])k, 0, f);
                o = n > 0 ? n : 0;
            }
            return o;
        }
    }
}
