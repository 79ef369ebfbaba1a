using System;
using kwo170n;
namespace APIServer.Cms
{
    internal sealed partial class EnvelopedData
    {
        internal sealed class StreamScope
        {
            internal StreamScope()
            {
            }

            internal EvdeFen.Sql.IBatchOperationMgr Target;
        }

        internal sealed class ValueScope
        {
            internal ValueScope()
            {
            }

            internal IntPtr Handle;

            internal ObjectVector Value;

            internal Asn1Codec.CertificateHolder Source;
        }
    }
}
