/*
 * Declares a CryptoStreamProcessor subclass that only passes 4 as the base constructor's third
 * argument. It also declares a CipherState holder with two StringList fields and a ByteBuffer3,
 * and a Holder that keeps a ProtocolSettings reference.
 */
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class ProtocolSettings : CryptoStreamProcessor
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public ProtocolSettings(object source, object parent)
            : base(source, parent, 4)
        {
        }

        internal sealed class CipherState
        {
            internal StringList keyStream;
            internal StringList counter;
            internal ByteBuffer3 plainText;

            internal CipherState()
            {
            }
        }
    }

    internal sealed partial class BreakOutsideLoopException
    {
        internal sealed class Holder
        {
            internal ProtocolSettings context;
        }
    }
}
