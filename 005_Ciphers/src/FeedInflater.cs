/*
 * Replaces the Inflater block decoding with a Bzip2DecoderStream. On the first DecodeNext that has
 * at least one buffered byte, it wraps bitInput and pair.Context in a ReaderAdapter, builds the
 * reader and calls K. Each later call copies decoded bytes one at a time into outputWindow until
 * the window is full or the reader returns -1. OnEndOfStream sets StateFinished instead of
 * throwing. SetInputSource must run before the first decode, because the adapter takes
 * pair.Context only at that point.
 */
using System;
using MelmeTro.FeedOps;
namespace Ciphers
{
    /// <summary>
    /// Decodes input through a Bzip2DecoderStream reader over the buffered input instead of the Huffman decoder,
    /// taking one decoded byte at a time.
    /// </summary>
    internal sealed class FeedInflater : Inflater
    {
        protected internal const int StateInit = 1;
        protected internal const int StateFinished = 14;
        private Bzip2DecoderStream reader = null;
        internal static byte[] sharedBuffer;
        private FeedOp.ProxyPair pair;

        public FeedInflater() : base()
        {
            reader = null;
            AssemblyFileLoader loader = null;
            pair.Context = (loader as AssemblyFileLoader);
            StreamWrapper wrapper = null;
            pair.Tag = (wrapper as ReaderAdapter);
        }

        protected internal override bool DecodeNext()
        {
            try
            {
                switch (state)
                {
                    case ModeHeader:
                        // Waits until at least one input byte is buffered before it creates the
                        // reader.
                        if (bitInput.j() < 1)
                        {
                            return false;
                        }
                        StreamWrapper e = new ReaderAdapter(bitInput, pair.Context);
                        pair.Tag = (e as ReaderAdapter);
                        reader = new Bzip2DecoderStream((StreamWrapper) pair.Tag);
                        reader.K();
                        state = StateInit;
                        break;
                    case StateInit:
                        break;
                    // When a reader exists, this case falls through to the drain loop, so decoding
                    // keeps going after the end of input.
                    case StateFinished:
                        if (reader != null)
                        {
                            break;
                        }
                        state = ModeDone;
                        return true;
                    case ModeDone:
                        return false;
                    default:
                        throw new CodecException(199, "End of case statement!");
                }
                // t reports the free space in the window. The loop stops when it reaches 0 and
                // returns false, so the caller must take output before decoding goes on.
                while (outputWindow.t() > 0)
                {
                    int i = reader.m();
                    if (i == -1)
                    {
                        state = ModeDone;
                        return true;
                    }
                    outputWindow.n(i);
                }
                return false;
            }
            catch (CodecException ex)
            {
                // Code 130 ends decoding only after OnEndOfStream has set StateFinished; before
                // that, the call returns false and the state stays as it was.
                if (ex.GetCode() == 130)
                {
                    if (state == StateFinished)
                    {
                        state = ModeDone;
                        return true;
                    }
                    return false;
                }
                throw;
            }
            catch (Exception)
            {
                // Any other exception is reported as code 104.
                throw new CodecException(104, "Error decoding compressed data.");
            }
        }

        public override void OnEndOfStream()
        {
            // End of input is not an error here; later steps drain the reader and finish decoding.
            this.state = StateFinished;
        }

        public void SetInputSource(AssemblyFileLoader e)
        {

            pair.Context = e;
        }
    }
}
