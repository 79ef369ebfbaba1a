/*
 * Gives one read and seek interface over three backings: a FileAccessor, a StreamWrapper reader,
 * or a byte array held in the cursor. Every method checks the file first, then the reader, and
 * falls back to the array, so only one backing is live per instance; each constructor nulls all
 * three before setting its own. Each backing tracks position its own way: the file reports its
 * own, the reader branch counts bytes in consumed, and the array branch advances index. Writing,
 * Unread and SetLength work only with a file and throw IOException otherwise, while Flush does
 * nothing without one.
 */
using System;
namespace Ciphers {
    internal sealed class ByteStream {
        private FileAccessor file;
        /// <summary>
        /// Next read offset into cursor.buffer, used only when there is neither a file nor a
        /// reader; Seek and the clamped reads keep it between 0 and the buffer length.
        /// </summary>
        private int index;
        /// <summary>
        /// Bytes taken from the reader so far; the reader branches of GetPosition, Seek and Length
        /// all derive their results from it.
        /// </summary>
        private long consumed;
        private SpecialFolderEntry.StreamCursor cursor;
        public ByteStream(string path, string mode) {
            cursor = new SpecialFolderEntry.StreamCursor();
            file = null;
            cursor.buffer = null;
            index = 0;
            cursor.reader = null;
            consumed = 0L;
            cursor.position = -1L;
            file = new FileAccessor(path, mode);
        }
        public ByteStream(Asn1Codec.FileItem entry, string mode) {
            cursor = new SpecialFolderEntry.StreamCursor();
            file = null;
            cursor.buffer = null;
            index = 0;
            cursor.reader = null;
            consumed = 0L;
            cursor.position = -1L;
            file = new FileAccessor(entry, mode);
        }
        public ByteStream(byte[] data) {
            cursor = new SpecialFolderEntry.StreamCursor();
            file = null;
            cursor.buffer = null;
            index = 0;
            cursor.reader = null;
            consumed = 0L;
            cursor.position = -1L;
            // Array mode: reads, skips and seeks then work on this buffer through index, and every
            // write call throws.
            cursor.buffer = Asn1Codec.PemEncodingHelper.CloneBytes(data);
        }
        public ByteStream(StreamWrapper reader) {
            cursor = new SpecialFolderEntry.StreamCursor();
            file = null;
            cursor.buffer = null;
            index = 0;
            cursor.reader = null;
            consumed = 0L;
            cursor.position = -1L;
            // Reader mode: consumed starts at zero, so wherever the reader stands now counts as
            // position 0.
            cursor.reader = reader;
        }
        public ByteStream(FileAccessor accessor) {
            cursor = new SpecialFolderEntry.StreamCursor();
            file = null;
            cursor.buffer = null;
            index = 0;
            cursor.reader = null;
            consumed = 0L;
            cursor.position = -1L;
            file = accessor;
        }
        /// <summary>
        /// Lets callers test for file mode before calling GetFile or any write method, which throw
        /// without one.
        /// </summary>
        public bool HasFile() {
            bool result = !(file == null);
            return result;
        }
        public FileAccessor GetFile() {
            bool hasFile = !(file == null);
            if (!hasFile) {
                throw new System.IO.IOException("Not a RandomAccessFile!");
            }
            return file;
        }
        /// <summary>
        /// In reader mode a negative result marks the end and is not counted in consumed; the array
        /// branch throws at its end instead of returning -1, unlike Read.
        /// </summary>
        public int ReadByte() {
            int read, result;
            bool flag = file == null;
            if (!flag) {
                result = file.ReadByte();
            } else {
                flag = cursor.reader == null;
                if (!flag) {
                    read = cursor.reader.ReadByte();
                    flag = read <= -1;
                    if (!flag) {
                        consumed += 1L;
                    }
                    result = read;
                } else {
                    flag = index < cursor.buffer.Length;
                    if (!flag) {
                        throw new System.IO.IOException("Byte array index out of bounds.");
                    }
                    result = cursor.buffer[index++] & 255;
                }
            }
            return result;
        }
        /// <summary>
        /// Fills target from offset with at most count bytes and returns how many were delivered,
        /// or -1 once the array is exhausted; in reader mode only positive results advance
        /// consumed.
        /// </summary>
        public int Read(byte[] target, int offset, int count) {
            int read, result;
            bool flag = file == null;
            if (!flag) {
                result = file.Read(target, offset, count);
            } else {
                flag = cursor.reader == null;
                if (!flag) {
                    read = cursor.reader.ReadBlock(target, offset, count);
                    flag = read <= 0;
                    if (!flag) {
                        consumed += read;
                    }
                    result = read;
                } else {
                    flag = index < cursor.buffer.Length;
                    if (!flag) {
                        result = -1;
                    } else {
                        // Clamp to what is left: buffer length 10, index 7 and count 5 give count
                        // 3, index then becomes 10, and the next call returns -1.
                        flag = count <= cursor.buffer.Length - index;
                        if (!flag) {
                            count = cursor.buffer.Length - index;
                        }
                        ArrayUtil.m(cursor.buffer, index, target, offset, count);
                        index += count;
                        result = count;
                    }
                }
            }
            return result;
        }
        public int ReadBuffer(byte[] target) {
            int result = Read(target, 0, target.Length);
            return result;
        }
        /// <summary>
        /// The array branch clamps like Read and returns -1 at the end, while the reader branch
        /// adds the full requested count to consumed before seeking, whatever the reader's Seek
        /// returns.
        /// </summary>
        public int Skip(int count) {
            int result;
            bool flag = file == null;
            if (!flag) {
                result = file.ReadBytes(count);
            } else {
                flag = cursor.reader == null;
                if (!flag) {
                    consumed += count;
                    result = (int)cursor.reader.Seek(count);
                } else {
                    flag = index < cursor.buffer.Length;
                    if (!flag) {
                        result = -1;
                    } else {
                        flag = count <= cursor.buffer.Length - index;
                        if (!flag) {
                            count = cursor.buffer.Length - index;
                        }
                        index += count;
                        result = count;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Only file mode supports this, passing the value to the file's WriteByte; both other
        /// modes throw an IOException without a message.
        /// </summary>
        public void Unread(int value) {
            bool flag = file == null;
            if (!flag) {
                file.WriteByte(value);
            } else {
                throw new System.IO.IOException();
            }
        }
        public void WriteBytes(byte[] data) {
            bool flag = file == null;
            if (!flag) {
                file.Write(data);
            } else {
                throw new System.IO.IOException();
            }
        }
        public void Write(byte[] data, int offset, int count) {
            bool flag = file == null;
            if (!flag) {
                file.WriteRange(data, offset, count);
            } else {
                throw new System.IO.IOException();
            }
        }
        /// <summary>
        /// Reports the position in the units of the live backing: the file's own position, consumed
        /// for a reader, index for the array.
        /// </summary>
        public long GetPosition() {
            long result;
            bool flag = file == null;
            if (!flag) {
                result = file.GetPosition();
            } else {
                flag = cursor.reader == null;
                if (!flag) {
                    result = consumed;
                } else {
                    result = index;
                }
            }
            return result;
        }
        public void Seek(long position) {
            bool flag = file == null;
            if (!flag) {
                file.Seek(position);
            } else {
                flag = cursor.reader == null;
                if (!flag) {
                    // The reader's Seek is used as a relative move, as in Skip: going back by
                    // consumed returns to where reading began, then going forward by position
                    // lands on the target, e.g. consumed 40 and position 10 means back 40, then
                    // forward 10.
                    cursor.reader.Seek(-consumed);
                    cursor.reader.Seek(position);
                    consumed = position;
                } else {
                    // Position may equal the buffer length, which leaves the stream at its end so
                    // the next Read returns -1; negative values or values past the end throw.
                    flag = position >= 0L && !(position > cursor.buffer.Length);
                    if (!flag) {
                        throw new System.IO.IOException("Array index out of bounds.");
                    }
                    index = (int)position;
                }
            }
        }
        public long Length {
            get {
                long result;
                bool flag = file == null;
                if (!flag) {
                    result = file.Length;
                } else {
                    flag = cursor.reader == null;
                    if (!flag) {
                        // The reader gives no total length, so it is taken as the bytes already
                        // read plus what Available reports is left.
                        result = consumed + cursor.reader.Available();
                    } else {
                        result = cursor.buffer.Length;
                    }
                }
                return result;
            }
        }
        public void SetLength(long length) {
            bool flag = file == null;
            if (!flag) {
                file.SetLength(length);
            } else {
                throw new System.IO.IOException();
            }
        }
        /// <summary>
        /// Only file mode has output to flush; for the other modes this is a silent no-op, unlike
        /// the write methods, which throw.
        /// </summary>
        public void Flush() {
            bool flag = file == null;
            if (!flag) {
                file.FlushOutput();
            }
        }
        /// <summary>
        /// End of input throws in the reader branch as in the array branch.
        /// </summary>
        public byte ReadUnsignedByte() {
            int read;
            byte result;
            bool flag = file == null;
            if (!flag) {
                result = file.ReadRequiredByte();
            } else {
                flag = cursor.reader == null;
                if (!flag) {
                    read = cursor.reader.ReadByte();
                    flag = read <= -1;
                    if (!flag) {
                        consumed += 1L;
                    } else {
                        throw new System.IO.IOException("End of input reached.");
                    }
                    result = (byte)read;
                } else {
                    // Testing for equality with the length is enough here, because Read, Skip,
                    // Seek and ReadByte never move index past the buffer length.
                    flag = !(index == cursor.buffer.Length);
                    if (!flag) {
                        throw new System.IO.IOException("End of input reached.");
                    }
                    result = cursor.buffer[index++];
                }
            }
            return result;
        }
    }
}
