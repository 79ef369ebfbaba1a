/*
 * Drives PPMd encoding through a Status value. Transform writes a two-byte model header into the
 * BitBuffer coder, builds a PpmdModel, encodes, and returns output collected by ReadInto. Status 0
 * starts encoding, 3 continues it, 1 finishes with a plain context, and 2 or any other value
 * yields 0. Any exception is rethrown as CodecException 101.
 */
using System;

namespace Ciphers
{
    internal sealed partial class PpmdEncoderStream : CodecBase
    {
        private TransformHost.EncoderOptions options;

        public PpmdEncoderStream(int order, int memorySize)
        {
            options = new TransformHost.EncoderOptions();
            options.HeaderWritten = false;
            options.ModelOrder = order;
            options.MemorySize = memorySize;
            coder = new BitBuffer();
            Status = 0;
            TotalBytes = 0L;
            Spare = new byte[MaxValue];
            Ready = 0;
            Phase = 0;
            // Reset runs only after every field above has been set.
            Reset();
        }

        public override int Transform(byte[] data, int offset, int count)
        {
            try
            {
                switch (Status)
                {
                    case 0:
                        WriteModelHeader();
                        CreateModel();
                        Status = 3;
                        return EncodeStart(data, offset, count);
                    case 3:
                        return EncodeStart(data, offset, count);
                    case 1:
                        // Finishing can start before any data was encoded, so the header and model
                        // are created here when missing; HeaderWritten is cleared once finishing
                        // completes.
                        if (!options.HeaderWritten)
                        {
                            WriteModelHeader();
                        }
                        if (Metadata == null)
                        {
                            CreateModel();
                        }
                        Metadata.Encode(new PpmdModel.PpmdContext(), coder);
                        int read = ReadInto(data, offset, count);
                        Status = 2;
                        options.HeaderWritten = false;
                        return read;
                    default:
                        return 0;
                }
            }
            catch (Exception)
            {
                throw new CodecException(101, "Error encoding data.");
            }
        }

        private int EncodeStart(byte[] data, int offset, int count)
        {
            options.HeaderWritten = true;
            int result = Metadata.Encode(new PpmdModel.PpmdContext((CodecBase)this), coder);
            int read = ReadInto(data, offset, count);
            // An Encode result of 1 moves Status to 2, after which Transform returns 0.
            if (result == 1)
            {
                Status = 2;
            }
            return read;
        }

        private void WriteModelHeader()
        {
            // Order minus 1 fills the low 4 bits and memory size minus 1 sits above them; for
            // example, order 6 and memory 16 give 5 | 240 = 245 before the MaxValue mask. The two
            // bytes are written low byte first.
            int header = MaxValue & ((options.ModelOrder - 1) | ((options.MemorySize - 1) << 4));
            coder.WriteBits(header & 255, 8);
            coder.WriteBits(header >> 8 & 255, 8);
        }

        private void CreateModel()
        {
            Metadata = new PpmdModel(options.ModelOrder, options.MemorySize);
            // A false result from AllocateMemory aborts with CodecException 153.
            if (!Metadata.AllocateMemory(0L))
            {
                throw new CodecException(153, "Memory allocation for PPMd failed!");
            }
        }
    }
}
