/*
 * Subclasses Asn1BitStringElement without adding behaviour, and nests CertificateContext, a plain
 * holder for an EntryMetadata key, an X509Store, a name and a byte array.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Security.Cryptography;
namespace Ciphers { 
internal sealed class CertificateStoreHolder : Asn1BitStringElement
{
    public CertificateStoreHolder() {
    }

    internal sealed class CertificateContext
    {
   internal EntryMetadata Key;
   internal X509Store Store;
   internal string Name;
   internal byte[] Data;
        internal CertificateContext() {}
    }

 }

} //namespace
