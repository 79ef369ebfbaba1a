using System;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed partial class RsaPrivateCrtKeySpec
    {
        internal sealed class KeyRecord
        {
            internal int Version;

            internal ObjectStack2 Format;

            internal int Length;

            internal string Label;

            internal string Name;

            internal KeyRecord()
            {
            }
        }

        internal sealed class SessionState
        {
            internal PgpProcessor A;

            internal ByteBuffer3 B;

            internal bool k;
        }
    }
}
