/*
 * Feeds input bytes one at a time into an ExecutionContext that receives this encoder as its
 * IArchiveCallback, and forwards whatever reaches TryWrite to an optional sink while counting it
 * in TotalIn. Process creates the context on first use, then either streams the pending input
 * (State 3) or, after Begin sets State 1, calls J on the context and moves to State 2.
 */
using System;

namespace Asn1Codec
{
    internal sealed partial class BlockEncoder : CodecBase, IChainedArchiveCallback
    {
        private IArchiveCallback sink;

        private BufferedTransform.Snapshot snapshot;

        public BlockEncoder(int d)
        {
            snapshot = new BufferedTransform.Snapshot();
            snapshot.Offset = 16;
            snapshot.Context = null;
            sink = null;
            // The constructor argument replaces the 16 set above and is passed to every
            // ExecutionContext created here.
            snapshot.Offset = d;
            State = 0;
            Bits = new BitWriter();
            Reset();
        }

        public override int Process(byte[] d, int e, int j)
        {
            int k;
            int s = 0;
            try
            {
                if (State == 0)
                {
                    State = 3;
                    // The first call also falls through to the switch below in State 3, so its
                    // input is consumed right away; a count of zero or less is replaced by 4096.
                    snapshot.Context = new ExecutionContext((OutputStream)null, snapshot.Offset, (IArchiveCallback)this, j > 0 ? j : 4096);
                }
                switch (State)
                {
                    case 3:
                        while (!(IsInputEmpty()))
                        {
                            k = ReadByte();
                            if (k == -1)
                                break;
                            snapshot.Context.c(k);
                        }
                        s = 0;
                        break;
                    case 1:
                        if (snapshot.Context == null)
                            snapshot.Context = new ExecutionContext((OutputStream)null, snapshot.Offset, (IArchiveCallback)this, j);
                        snapshot.Context.J();
                        State = 2;
                        s = 0;
                        break;
                    default:
                        s = 0;
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception from the context or the input loop surfaces as this
                // MimeCodecException with code 104; Process always returns 0.
                throw new MimeCodecException(104, "Error encoding data.");
            }
            return s;
        }
        public void SetSink(IArchiveCallback d)
        {
            sink = d;
        }
        public void TryWrite(byte[] d, int e, int j)
        {
            if (sink != null)
            {
                try
                {
                    sink.TryWrite(d, e, j);
                }
                catch (Exception)
                {
                    // A failed write reaches the caller and is not counted.
                    throw;
                }
            }
            TotalIn += j;
        }
    }
}
