using System.Collections;
namespace Asn1Codec{
internal sealed partial class DigestAlgorithmSet{
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
internal struct SignerEntry
{
internal StatementCache Signature;
internal Hashtable Attributes;
}
}
}
