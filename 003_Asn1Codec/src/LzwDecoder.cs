/*
 * Decompress performs LZW compression and DecodeStream reverses it, for a format with a two-byte
 * magic, a header byte whose low five bits give the largest code width, and codes packed least
 * significant bit first. Decompress writes header 0x90, which DecodeStream reads as block mode
 * with 16-bit codes. Both start at 9-bit codes and widen as their dictionaries fill. Each produced
 * chunk goes to an optional IBatchWriter with a byte count and percentage, and then to the output
 * adapter. The encoder's hash tables are static, so every call shares them and resets them on
 * entry.
 */
namespace Asn1Codec
{
    sealed class LzwDecoder
    {
        /// <summary>
        /// Code 256 is left unassigned, and DecodeStream treats it as the clear code in block mode.
        /// </summary>
        private const int FirstFreeCode = 257;
        private const int HashSize = 69019;
        private const int MaxBits = 16;

        /// <summary>
        /// hashCodes holds each stored (byte, prefix) key and codeTable the code assigned at the
        /// same slot; -1 marks an empty slot.
        /// </summary>
        private static int[] hashCodes = new int[HashSize];
        private static int[] codeTable = new int[HashSize];

        public static void Decompress(StreamAdapter input, StreamAdapter output, IBatchWriter writer, long totalLength)
        {
            output.Write(31);
            output.Write(0x9D);
            output.Write(0x90);
            int index;
            for (index = 0; index < HashSize; index++)
            {
                hashCodes[index] = -1;
            }
            int bitCount;
            // The limit sits one above the decoder's 511 because the decoder adds each entry one
            // code later.
            int maxCode = 1 << (bitCount = 9);
            int nextCode = FirstFreeCode;
            bool tableFull = false;
            long bytesRead = 0L, shifted = 0L, bitBuffer = 0L;
            int bufferedBits = 0;
            int prefix = 0;
            int value;
            while ((value = input.ReadByte()) != -1)
            {
                int current = (value & 0xFF);
                bytesRead++;
                // The first byte only seeds prefix; nothing is emitted until a later byte fails to
                // extend it.
                if (bytesRead > 1)
                {
                    // Once nextCode passes 512 the width becomes 10 and the limit 1024. At width
                    // 16 the limit is 65535, and passing it freezes the table.
                    if (!tableFull && nextCode > maxCode)
                    {
                        if (bitCount < MaxBits)
                        {
                            if (++bitCount < MaxBits)
                            {
                                maxCode = (1 << bitCount);
                            }
                            else
                            {
                                maxCode = ((1 << bitCount) - 1);
                            }
                        }
                        else
                        {
                            tableFull = true;
                        }
                    }
                    // slot stays below 65536 because current is one byte and prefix a code of at
                    // most 16 bits; key packs the pair uniquely.
                    int slot = (current << 8) ^ prefix;
                    int key = (current << MaxBits) | prefix;
                    int found = hashCodes[slot];
                    if (found != -1)
                    {
                        if (found != key)
                        {
                            // Collisions probe backwards by a step derived from the slot, wrapping
                            // at HashSize, until the key or an empty slot turns up.
                            int step = HashSize - slot - 1;
                            do
                            {
                                if ((slot -= step) < 0)
                                {
                                    slot += HashSize;
                                }

                                if ((found = hashCodes[slot]) == key)
                                {
                                    break;
                                }
                            } while (found != -1);
                        }
                    }
                    // For an unknown pair, the prefix code is emitted, the pair gets the next code
                    // while the table has room, and the byte starts a new string.
                    if (found == -1)
                    {
                        shifted = ((long)prefix) << bufferedBits;
                        bitBuffer |= shifted;
                        bufferedBits += bitCount;
                        // More than 32 pending bits flush the low four bytes. Because widths never
                        // exceed 16, at most 48 bits are ever pending and at most 16 remain
                        // afterwards.
                        if (bufferedBits > 32)
                        {
                            byte[] chunk = ToBytes(bitBuffer);
                            if (writer != null)
                            {
                                int percent = 0;
                                if (totalLength != 0)
                                {
                                    // Progress is bytes consumed over totalLength, so 500 of 2000
                                    // gives 25; a zero total reports 0.
                                    percent = (int)(100 * bytesRead / totalLength);
                                }
                                writer.OnChunk(chunk, "", bytesRead, percent);
                            }
                            output.WriteRange(chunk, 0, chunk.Length);
                            bitBuffer >>= 32;
                            bufferedBits -= 32;
                        }
                        if (!tableFull)
                        {
                            hashCodes[slot] = key;
                            codeTable[slot] = nextCode++;
                        }
                        prefix = current;
                    }
                    else
                    {
                        prefix = codeTable[slot];
                    }
                }
                else
                {
                    prefix = current;
                }
            }
            // Empty input leaves only the three header bytes; otherwise the last pending string is
            // emitted and flushed the same way.
            if (bytesRead > 0)
            {
                shifted = ((long)prefix) << bufferedBits;
                bitBuffer |= shifted;
                bufferedBits += bitCount;
                if (bufferedBits > 32)
                {
                    byte[] chunk = ToBytes(bitBuffer);
                    if (writer != null)
                    {
                        int percent = 0;
                        if (totalLength != 0)
                        {
                            percent = (int)(100 * bytesRead / totalLength);
                        }
                        writer.OnChunk(chunk, "", bytesRead, percent);
                    }
                    output.WriteRange(chunk, 0, chunk.Length);
                    bitBuffer >>= 32;
                    bufferedBits -= 32;
                }
                // Leftover bits go out a byte at a time with zero bits above them, so 20 pending
                // bits give three bytes.
                for (index = 0; bufferedBits > 0 && index < 4; index++)
                {
                    byte lastByte = (byte)(bitBuffer & 0xFF);
                    if (writer != null)
                    {
                        int percent = 0;
                        if (totalLength != 0)
                        {
                            percent = (int)(100 * bytesRead / totalLength);
                        }
                        writer.OnChunk(new byte[] { lastByte }, "", bytesRead, percent);
                    }
                    output.Write((int)lastByte);
                    bitBuffer >>= 8;
                    bufferedBits -= 8;
                }
            }
        }

        /// <summary>
        /// Returns the low 32 bits of value as four bytes, least significant first, matching the
        /// order in which codes were packed.
        /// </summary>
        private static byte[] ToBytes(long value)
        {
            byte[] bytes = new byte[4];
            int index;
            for (index = 0; index < 4; index++)
            {
                byte part = (byte)(value & 0xFF);
                bytes[index] = part;
                value >>= 8;
            }

            return bytes;
        }

        public static void DecodeStream(StreamAdapter input, StreamAdapter output, IBatchWriter writer, long totalLength)
        {
            long bytesRead = 1L;
            int value;
            if ((value = input.ReadByte()) < 0)
            {
                throw new OpmlException(102, "Unable to read magic number");
            }
            bytesRead++;
            // The first byte is the high half of the compared magic value.
            int magic = (value & 0xFF) << 8;
            if ((value = input.ReadByte()) < 0)
            {
                throw new OpmlException(102, "Unable to read magic number");
            }
            magic += (value & 0xFF);
            if (magic != ((0x1F << 8) + 0x9D))
            {
                throw new OpmlException(102, "Invalid input magic number.");
            }
            bytesRead++;
            int header;
            if ((header = input.ReadByte()) < 0)
            {
                throw new OpmlException(102, "Unable to read header");
            }
            // 0x80 selects block mode, with 256 as the clear code. The low five bits give the
            // largest width, at most 16, and bits 0x20 and 0x40 must be clear.
            bool blockMode = (header & 0x80) > 0;
            int streamBits = (header & 0x1F);
            if (streamBits > MaxBits)
            {
                throw new OpmlException(102, "Data compressed with " + streamBits + " but can only handle 16.");
            }
            if (((header & 0x20) > 0))
            {
                throw new OpmlException(102, "Header extension bit set");
            }
            if (((header & 0x40) > 0))
            {
                throw new OpmlException(102, "Header bit 6 set");
            }
            int bitCount;
            int maxCode = (1 << (bitCount = 9)) - 1;
            bool moreInput = true;
            byte[] previous = null;
            // Sized for every code of the largest width. Slots 0 to 255 stay null, so those codes
            // decode as single literal bytes.
            byte[][] dictionary = new byte[1 << streamBits][];
            int nextCode = blockMode ? FirstFreeCode : 256;
            var reader = new BitReader();
            while (moreInput || reader.BitsRemaining() >= bitCount)
            {
                // Before widening, the cursor skips to the end of the current group of eight codes
                // of the old width, at 9 bits to a multiple of 72. maxCode then goes from 511 to
                // 1023.
                if (nextCode > maxCode && bitCount < streamBits)
                {
                    reader.AlignTo(bitCount);
                    reader.Compact();
                    bitCount++;
                    maxCode = ((1 + maxCode) * 2) - 1;
                }
                // HasBits turns true once the cursor reaches the buffered bytes rounded down to a
                // multiple of bitCount. That triggers a refill, and a read of zero or less ends
                // input.
                if (moreInput && reader.HasBits(bitCount))
                {
                    int count = reader.FillBuffer(input);
                    bytesRead += count > 0 ? count : 0;
                    moreInput = count > 0;
                }
                if (!moreInput && reader.BitsRemaining() < bitCount)
                {
                    break;
                }
                int code = reader.ReadBits(bitCount);
                // On a clear code the cursor skips to the group boundary as on a widening, the
                // dictionary empties, and decoding restarts at 9 bits with no previous string.
                if (blockMode && code == 256)
                {
                    reader.AlignTo(bitCount);
                    reader.Compact();
                    dictionary = new byte[1 << streamBits][];
                    nextCode = FirstFreeCode;
                    bitCount = 9;
                    maxCode = ((1 << bitCount) - 1);
                    previous = null;
                    continue;
                }
                byte[] entry;
                if (code > 255 && code < dictionary.Length && dictionary[code] != null && dictionary[code].Length > 0)
                {
                    entry = dictionary[code];
                }
                else
                {
                    // A code above 255 with no entry yet is taken as previous plus its own first
                    // byte, so previous "ab" gives "aba".
                    if (previous != null && code > 255)
                    {
                        entry = Append(previous, previous[0]);
                    }
                    else
                    {
                        entry = new byte[1];
                        entry[0] = (byte)code;
                    }
                }
                if (writer != null)
                {
                    int percent = 0;
                    if (totalLength != 0L)
                    {
                        percent = (int)(100 * bytesRead / totalLength);
                    }
                    writer.OnChunk(entry, "", bytesRead, percent);
                }
                if (output != null)
                {
                    output.Write(entry);
                }
                // Each step after the first stores previous plus the current entry's first byte at
                // nextCode, until the dictionary is full or cleared.
                if (previous != null && nextCode < dictionary.Length)
                {
                    dictionary[nextCode++] = Append(previous, entry[0]);
                }
                previous = entry;
            }
        }

        /// <summary>
        /// Builds a new array one byte longer and leaves source unchanged, so stored entries are
        /// never altered.
        /// </summary>
        private static byte[] Append(byte[] source, byte last)
        {
            byte[] result = new byte[source.Length + 1];
            int index;
            for (index = 0; index < source.Length; index++)
            {
                result[index] = source[index];
            }

            result[source.Length] = last;
            return result;
        }
    }
}
