/*
 * Searches, copies ranges from and space-trims byte arrays. Each instance scans one array held by
 * reference, which SetData can replace. Searches report -1 when nothing is found. The nested
 * classes only hold fields and have no logic.
 */
namespace Asn1Codec
{
    using System.Collections;

    internal sealed class ByteArrayScanner
    {
        private byte[] data = new byte[0];

        public ByteArrayScanner(byte[] bytes)
        {
            this.data = bytes;
        }

        public void SetData(byte[] bytes)
        {
            this.data = bytes;
        }

        public int IndexOf(byte value)
        {
            return this.IndexOfFrom(value, 0);
        }

        /// <summary>
        /// Scans linearly from start. A start at or past the end returns -1, and a negative start
        /// fails on the array index.
        /// </summary>
        public int IndexOfFrom(byte value, int start)
        {
            int index = start;
            while (index < this.data.Length)
            {
                if (this.data[index] == value)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// The whole pattern must fit inside the data, so a partial match cut off by the end of the
        /// data is skipped. Example: data 1,2,1,3 with pattern 1,3 fails at index 0 because 2 is
        /// not 3, then returns 2. An empty pattern fails on pattern[0].
        /// </summary>
        public int IndexOfSequence(byte[] pattern, int start)
        {
            int index = start;
            while (index < this.data.Length)
            {
                if (this.data[index] == pattern[0])
                {
                    if (pattern.Length == 1)
                    {
                        return index;
                    }
                    for (int offset = 1; offset < pattern.Length && index + offset < this.data.Length; offset++)
                    {
                        if (this.data[index + offset] != pattern[offset])
                        {
                            break;
                        }
                        if (offset == pattern.Length - 1)
                        {
                            return index;
                        }
                    }
                }
                index++;
            }
            return -1;
        }

        public byte[] TakeFrom(int start)
        {
            return this.Slice(start, this.data.Length);
        }

        /// <summary>
        /// Copies from start up to but not including end, so Slice(2, 5) gives data[2], data[3] and
        /// data[4]. An end below start fails when the array is allocated.
        /// </summary>
        public byte[] Slice(int start, int end)
        {
            var array = new byte[end - start];
            int index = 0;
            while (index < array.Length)
            {
                array[index] = this.data[start + index];
                index++;
            }
            return array as byte[];
        }

        /// <summary>
        /// Strips spaces (byte 32) from both ends into a new array. For ' ab ', first ends at 1 and
        /// last at 2, which gives 'ab'. For an all-space or empty input, last + 1 - first is 0, so
        /// the result is empty.
        /// </summary>
        public static byte[] Trim(byte[] bytes)
        {
            int first = 0;
            while (first < bytes.Length && bytes[first] == 32)
            {
                first++;
            }
            int last = bytes.Length - 1;
            while (last > first && bytes[last] == 32)
            {
                last--;
            }
            var result = new byte[last + 1 - first];
            ArrayCopier.F(bytes, first, result, 0, last + 1 - first);
            return result as byte[];
        }

        internal sealed class ListPair
        {
            internal ArrayList Keys;

            internal ArrayList Values;

            internal ListPair()
            {
            }
        }

        internal sealed class ConnectionSettings
        {
            internal bool Enabled;

            internal bool Verbose;

            internal bool Secure;

            internal string Host;

            internal string User;

            internal string Realm;

            internal string Path;

            internal string Domain;

            internal string Title;

            internal string Token;

            internal bool Strict;

            internal NamespaceList Headers;

            internal NamespaceList Parameters;

            internal string Query;

            internal ConnectionSettings()
            {
            }
        }
    }
}
