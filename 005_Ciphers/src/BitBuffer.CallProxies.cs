using OperationInfo = Asn1Codec.OperationInfo;
namespace Ciphers
{
    internal sealed partial class BitBuffer
    {
        internal sealed class ErrorState
        {
            internal MelmeTro.MIRORELException Error;
            internal OperationInfo Info;

            internal ErrorState()
            {
            }
        }
    }
}
