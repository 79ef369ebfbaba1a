using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal partial class CertificateEncoder
    {
        [StructLayout(LayoutKind.Auto)]
        internal struct RawValueHolder
        {
            internal mk Value;
        }
    }
}
