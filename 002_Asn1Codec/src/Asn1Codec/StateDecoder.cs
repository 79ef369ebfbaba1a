/*
 * Walks a variable-length header state by state, each state setting through SetCount the size of
 * the step that follows. After a flags byte and six ignored bytes, each optional part is entered
 * only when its flag bit is set: bit 4 a two-byte length and that many bytes, bit 8 and then bit
 * 16 a run ending in a zero byte, bit 2 two final bytes. Every path ends with SetCount(0).
 */
using System;

namespace Asn1Codec
{
    internal sealed class StateDecoder : SlidingBuffer
    {
        internal const int StateStart = 100;
        internal const int StateHeader = 110;
        internal const int StateFlags = 120;
        internal const int StateLength = 130;
        internal const int StateCount = 131;
        internal const int StateAlign = 140;
        internal const int StateData = 150;
        internal const int StateFinish = 160;
        internal int Flags = 0;
        internal int State = 100;
        public StateDecoder() { 
            SetCount(3);
            State = StateStart;
        }
        public override void WriteBlock(byte[] c, int f, int j) {
            int k, l, n;
            byte p;
            switch (State) {
            case StateStart : 
                State = StateHeader;
                SetCount(1);
                break;
            case StateHeader : 
                Flags = c[f];
                State = StateFlags;
                SetCount(6);
                break;
            case StateFlags : 
                if ((Flags & 4) != 0) {
                    State = StateLength;
                    SetCount(2);
                }
                else 
                    SkipToName();
                break;
            case StateLength : 
                k = (int)(c[f] & 255);
                l = (int)(c[f + 1] & 255);
                // Little-endian: bytes 0x05 and 0x01 give 5 + 256 = 261; a length of 0 moves
                // straight on to the next optional part.
                n = k + (l << 8);
                if (n > 0) {
                    State = StateCount;
                    SetCount(n);
                }
                else 
                    SkipToName();
                break;
            case StateCount : 
                SetCount(0);
                SkipToName();
                break;
            case StateAlign : 
                p = (byte)(c[f] & 255);
                // Bytes are examined one at a time and only a zero byte moves on, so the run can
                // be any length.
                if (p == 0) 
                    SkipToComment();
                break;
            case StateData : 
                p = (byte)(c[f] & 255);
                if (p == 0) 
                    SkipToChecksum();
                break;
            case StateFinish : 
                SetCount(0);
                break;
            }
        }
        /// <summary>
        /// These three helpers chain in a fixed order, each falling through to the next when its
        /// flag bit is clear.
        /// </summary>
        private void SkipToName() {
            if ((Flags & 8) != 0) {
                State = StateAlign;
                SetCount(1);
            }
            else 
                SkipToComment();
        }
        private void SkipToComment() {
            if ((Flags & 16) != 0) {
                State = StateData;
                SetCount(1);
            }
            else 
                SkipToChecksum();
        }
        private void SkipToChecksum() {
            if ((Flags & 2) != 0) {
                State = StateFinish;
                SetCount(2);
            }
            else {
                SetCount(0);
            }
        }
    }
}
