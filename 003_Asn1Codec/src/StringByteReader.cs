/*
 * Reads a string as bytes, one char per byte, and tracks the read offset in state.k. A null string
 * acts as an empty one, and every read returns -1 once the offset reaches the end. ReadBytes and
 * ReadNextByte keep only the low 8 bits of each char.
 */
using System;

namespace Asn1Codec {
    internal sealed class StringByteReader
    {
        private char[] chars;
        private Support.ParseState state;
        public StringByteReader(string reader) {
            this.state = new Support.ParseState();
            state.k = 0;
            this.chars = reader != null ? ReadWriteBuffer.ToCharBuffer<string>(reader,524,'Ȕ') : new char[0];
        }
        public int GetLength() {
            return  chars.Length;
        }
        private int ReadChars(char[] buffer, int index, int count) {
            // Past the end this returns -1 rather than 0, while a count of 0 before the end
            // returns 0.
            if(state.k >= chars.Length){
                return  -1;
            }
            // The count is clamped to the remaining chars: with 10 chars, k at 8 and count 5, only
            // 2 are taken.
            if(state.k + count > chars.Length){
                count = chars.Length - state.k;
            }
            ServerEventForwarder.o<Array,Array>(chars,state.k,buffer,index,count,159,'È');
            this.state.k += count;
            return  count;
        }
        public int ReadBytes(byte[] buffer, int index, int count) {
            char[] temp = new char[count];
            count = ReadChars(temp,0,count);
            if(count == -1){
                return  -1;
            }
            for(int i = 0;i < count;i++){
                // The cast keeps the low byte: 'é' (U+00E9) gives 0xE9, but '€' (U+20AC) gives
                // 0xAC.
                buffer[index + i] = (byte)temp[i];
            }
            return  count;
        }
        public int ReadNextByte() {
            if(state.k >= chars.Length){
                return  -1;
            }
            // Masking with 255 gives the same low-byte result as ReadBytes, and the value is never
            // negative, so it cannot be confused with the -1 end marker.
            return  chars[state.k++] & 255;
        }
    }
}
