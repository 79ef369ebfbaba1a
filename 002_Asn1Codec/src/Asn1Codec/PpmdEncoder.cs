/*
 * Passes the input, through an mC.Z built on this codec, to mC.h together with the shared
 * BitWriter, and copies what the BitWriter holds into the caller's buffer. Process writes a
 * two-byte parameter header and builds the mC on its first call; each call then runs either a
 * streaming step (State 3) or, after Begin sets State 1, a final step that ends in State 2.
 */
using System;

namespace Asn1Codec
{
    internal sealed class PpmdEncoder : CodecBase
    {
        private mC model;
        
        private MelmeTro.Formatters.json_max.MaxState settings;
        
        public PpmdEncoder(int d, int e)
        {
            settings = new MelmeTro.Formatters.json_max.MaxState();
            settings.IsComplete = false;
            Order = 16;
            settings.Position = 64;
            // Order and settings.Position end up as the constructor arguments; both the header
            // value and the mC built later come from them.
            Order = d;
            settings.Position = e;
            Bits = new BitWriter();
            State = 0;
            TotalIn = 0;
            Window = new byte[MaxChunk];
            Step = 0;
            Level = 0;
            Reset();
        }

        public override int Process(byte[] d, int e, int j)
        {
            int k;
            Object l;
            int q, s;
            int v;
            try
            {
                if (State == 0)
                {
                    // With C# precedence this is (Order - 1) | ((Position - 1) << 4), kept to 16
                    // bits and written low byte first; Order 8 and Position 64 give 7 | 1008 =
                    // 1015 = 0x03F7, written as F7 03.
                    k = MaxChunk & (Order - 1 | settings.Position - 1 << 4);
                    Bits.WriteBits(k & 255, 8);
                    Bits.WriteBits((k >> 8) & 255, 8);
                    model = new mC(Order, settings.Position);
                    if (!(model.S(0L)))
                    {
                        throw new MimeCodecException(153, "Memory allocation for PPMd failed!");
                    }
                    State = 3;
                }
                switch (State)
                {
                    case 3:
                        // IsComplete marks that the header has already gone out, so the final
                        // branch does not write it a second time.
                        settings.IsComplete = true;
                        l = new mC.Z((CodecBase)this);
                        q = model.h((mC.Z)l, Bits);
                        s = WriteBytes(d, e, j);
                        // Only a return of 1 from h ends the stream; otherwise State stays 3 for
                        // further calls.
                        if (q == 1)
                        {
                            State = 2;
                        }
                        v = s;
                        break;
                    case 1:
                        if (!settings.IsComplete)
                        {
                            k = MaxChunk & (Order - 1 | settings.Position - 1 << 4);
                            Bits.WriteBits(k & 255, 8);
                            Bits.WriteBits((k >> 8) & 255, 8);
                        }
                        if (model == null)
                        {
                            model = new mC(Order, settings.Position);
                            if (!(model.S(0L)))
                            {
                                throw new MimeCodecException(153, "Memory allocation for PPMd failed!");
                            }
                        }
                        l = new mC.Z();
                        model.h((mC.Z)l, Bits);
                        s = WriteBytes(d, e, j);
                        State = 2;
                        settings.IsComplete = false;
                        v = s;
                        break;
                    default:
                        v = 0;
                        break;
                }
            }
            catch (Exception)
            {
                throw new MimeCodecException(101, "Error encoding data.");
            }
            return v;
        }
    }
}
