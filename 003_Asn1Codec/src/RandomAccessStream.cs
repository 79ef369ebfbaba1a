/*
 * Gives file-style access over one .NET Stream kept in holder: opening by mode, byte, block and
 * line reads, writes, seeking and resizing. Block reads report end of data as -1 instead of 0.
 * ReadBlock is virtual, so Read and SkipBytes go through a subclass override. ReadByte, ReadLine
 * and ReadRequiredByte read holder's stream directly. The static methods at the end are one-line
 * wrappers.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class RandomAccessStream
    {
        /// <summary>
        /// Not used within this class. A subclass such as DotUnstuffingStream keeps its buffer
        /// position and line-start flag here.
        /// </summary>
        internal int Offset;
        internal bool AtLineStart;

        private QualifiedHost.StreamHolder holder = new QualifiedHost.StreamHolder();

        /// <summary>
        /// Mode "r" opens an existing file for reading while others may still read and write it.
        /// Mode "rw" opens or creates the file for reading and writing, and "w" goes through
        /// InflaterStream.OpenWriteStream. Any other mode throws IOException. An
        /// UnauthorizedAccessException is rethrown as an IOException with the same message, so
        /// callers need to catch only IOException.
        /// </summary>
        private void Open(string path, string mode)
        {
            try
            {
                if (XmlName.AreEqual<string, string>(mode, "r", 114, 5))
                {
                    this.holder.Stream = FileStreamCodec.OpenFileStream<string>(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 758, 692) as Stream;
                }
                else if (XmlName.AreEqual<string, string>(mode, "w", 63, 72))
                {
                    this.holder.Stream = (Stream)InflaterStream.OpenWriteStream<string>(path, 714, 730);
                }
                else if (XmlName.AreEqual<string, string>(mode, "rw", 628, 515))
                {
                    this.holder.Stream = AlgorithmIdentifierCodec.OpenFileOrNull<string>(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, 475, 417) as Stream;
                }
                else
                {
                    throw new IOException("Invalid argument to RandomAccessFile constructor.");
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new IOException(ex.Message);
            }
        }

        internal RandomAccessStream()
        {
        }

        internal RandomAccessStream(FileNode source, string mode)
        {
            this.Open(source.xy(), mode);
        }

        internal RandomAccessStream(string path, string mode)
        {
            this.Open(path, mode);
        }

        public void Close()
        {
            SecondaryForwarder.CloseStream<Stream>(this.holder.Stream, 'ν', 'ξ');
        }

        public long GetPosition()
        {
            return ReadPosition<Stream>(this.holder.Stream, 464, 'ƅ');
        }

        internal long Length
        {
            get
            {
                return SessionKeyPacket.GetStreamLength<Stream>(this.holder.Stream, 341, 324);
            }
        }

        public int ReadByte()
        {
            return BagObjectId.ReadStreamByte<Stream>(this.holder.Stream, 459, 'ƴ');
        }

        public int Read(byte[] buffer)
        {
            return this.ReadBlock(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// A count of 0 returns 0 without touching the stream. Otherwise a 0-byte result from the
        /// stream becomes -1, so a 0 return never means end of data.
        /// </summary>
        public virtual int ReadBlock(byte[] buffer, int offset, int count)
        {
            int result;
            if (count == 0)
            {
                result = 0;
            }
            else
            {
                int read = ReflectiveCryptoConfig.ReadFromStream<Stream>(this.holder.Stream, buffer, offset, count, 198, 'ß');
                result = ((read != 0) ? read : -1);
            }
            return result;
        }

        /// <summary>
        /// A line ends at LF, CR, CRLF or end of stream, and the terminator is not stored.
        /// 'ab\r\ncd' gives 'ab' with both terminator bytes consumed. After a lone CR, the byte
        /// that follows has already been read, and EventBinder.x is given the current position
        /// minus one.
        /// </summary>
        public virtual string ReadLine()
        {
            ByteBuffer3 line = new ByteBuffer3();
            int value = -1;
            while ((value = BagObjectId.ReadStreamByte<Stream>(this.holder.Stream, 88, '\'')) != -1)
            {
                if (value == 13)
                {
                    if ((value = BagObjectId.ReadStreamByte<Stream>(this.holder.Stream, 456, 'Ʒ')) == '\n' || value == -1)
                    {
                        break;
                    }
                    Stream stream = this.holder.Stream;
                    EventBinder.x<Stream>(stream, ReadPosition<Stream>(stream, 197, '\u0090') - 1L, 'ͦ', 794);
                    break;
                }
                else
                {
                    if (value == 10)
                    {
                        break;
                    }
                    line.u((byte)value);
                }
            }
            return PemEncodingHelper.DecodeDefaultText(line.r()) as string;
        }

        /// <summary>
        /// Unlike ReadByte, reaching the end of the stream throws an IOException here instead of
        /// returning -1.
        /// </summary>
        public byte ReadRequiredByte()
        {
            int value = BagObjectId.ReadStreamByte<Stream>(this.holder.Stream, 931, 'Ϝ');
            if (value == -1)
            {
                throw new IOException("EOF");
            }
            return (byte)value;
        }

        public void Seek(long position)
        {
            StaticHeaderTable.SeekStream<Stream>(this.holder.Stream, position, SeekOrigin.Begin, 913, 993);
        }

        /// <summary>
        /// If resizing throws but the stream already reports the requested length, the error is
        /// ignored. Otherwise it is rethrown.
        /// </summary>
        public void SetLength(long length)
        {
            try
            {
                DotStuffedFileReader.ResizeStream<Stream>(this.holder.Stream, length, 106, 12);
            }
            catch (Exception ex)
            {
                if (SessionKeyPacket.GetStreamLength<Stream>(this.holder.Stream, 67, 82) != length)
                {
                    throw ex;
                }
            }
        }

        public void WriteByte(int value)
        {
            BufferedStream.PutByte<Stream>(this.holder.Stream, (byte)value, 'Ȣ', 577);
        }

        public void Write(byte[] buffer)
        {
            this.WriteRange(buffer, 0, buffer.Length);
        }

        public void WriteRange(byte[] buffer, int offset, int count)
        {
            RawPcapSniffer.WriteToStream<Stream>(this.holder.Stream, buffer, offset, count, 'ǡ', 'Ʒ');
        }

        /// <summary>
        /// Skips by reading into a scratch buffer through ReadBlock, so a subclass override decides
        /// which bytes are counted. Only one read is made, so fewer than count bytes may be
        /// skipped. End of data, or a count below 1, returns 0 instead of -1.
        /// </summary>
        public int SkipBytes(int count)
        {
            int result;
            if (count < 1)
            {
                result = 0;
            }
            else
            {
                byte[] array = new byte[count];
                int read = this.ReadBlock(array, 0, count);
                result = ((read > 0) ? read : 0);
            }
            return result;
        }

        internal static long ReadPosition<T0>(T0 stream, int check1, char check2) where T0 : Stream
        {
            return stream.Position;
        }

        internal static Encoding GetEncoding(int codePage, char check1, char check2)
        {
            return Encoding.GetEncoding(codePage);
        }

        internal static void FreeBuffer(ref IntPtr handle, char check1, int check2)
        {
            nsoftware.Sys.Internal.Public.NSSystem.FreeHLocal(ref handle);
        }

        /// <summary>
        /// LayoutKind.Auto lets the runtime order the fields, so this struct cannot be marshalled
        /// to native code.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct StringSet
        {
            internal string[] Items;

            internal string Prefix;

            internal string Suffix;
        }
    }
}
