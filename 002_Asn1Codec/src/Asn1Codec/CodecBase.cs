/*
 * Shared state for the stream encoders: a source range read by ReadByte, a BitWriter that collects
 * encoded output, a State value subclasses drive in Process, and a TotalIn counter. Begin sets
 * State 1 and End sets State 3, which subclasses handle as their finishing and streaming branches;
 * IsDone reports State 2 with nothing left in the BitWriter.
 */
namespace Asn1Codec
{
    using System;
    
    
    internal abstract class CodecBase
    {
        internal const int PhaseInit = 0;
        
        internal const int PhaseData = 1;
        
        internal const int PhaseFlush = 2;
        
        internal const int PhaseDone = 3;
        
        internal const int MaxChunk = 65535;
        
        internal const short NoValue = -1;
        
        internal const int Marker = 257;
        
        public const int DefaultLimit = 1000;
        
        internal byte[] Window;
        
        internal int Step;
        
        internal int Level;
        
        internal byte[] Input;
        
        internal int InputPos;
        
        internal int InputEnd;
        
        internal long TotalIn;
        
        internal BitWriter Bits;

        internal int State;

        internal int Order;

        public abstract int Process(byte[] buffer, int offset, int count);
        
        public virtual void Reset() {
            State = 0;
            TotalIn = 0;
            Bits.Reset();
            Step = 1;
            Level = 1;
        }
        public long GetTotalIn() {
            return TotalIn;
        }
        public bool IsInputEmpty() {
            // True only when the input range is used up and the BitWriter holds no bytes.
            return ((InputPos == InputEnd && Bits.IsEmpty()));
        }
        public bool IsDone() {
            return ((State == 2 && Bits.IsEmpty()));
        }
        public bool IsIdle() {
            return ((State == 0 && Bits.IsEmpty()));
        }
        public int WriteBytes(byte[] d, int e, int j) {
            int k = Bits.CopyTo(d, e, j);
            // TotalIn grows by the bytes copied out, not by the bytes read in.
            TotalIn += k;
            return k;
        }
        public int FinishBlock(byte[] d, int e, int j) {
            int k;
            // With bits pending, three zero bits are written, the accumulator is flushed to a byte
            // boundary, and then the bytes 00 00 FF FF follow.
            if (Bits.PendingBits > 0) {
                Bits.WriteBits(0, 3);
                Bits.FlushBits();
                Bits.WriteBits(0, 16);
                Bits.WriteBits(MaxChunk, 16);
            }
            k = Bits.CopyTo(d, e, j);
            return k;
        }
        public void SetInput(byte[] d) {
            SetInputRange(d, 0, d.Length);
        }
        public void SetInputRange(byte[] d, int e, int j) {
            Input = d;
            InputPos = e;
            InputEnd = e + j;
        }
        public void Begin() {
            State = 1;
        }
        public void End() {
            State = 3;
        }
        internal int ReadByte() {
            int d;
            if (InputPos < InputEnd)
                d = (Input[InputPos++] & 255);
            else
                d = -1;
            return d;
        }

        protected CodecBase()
        {
        }
    }
}
