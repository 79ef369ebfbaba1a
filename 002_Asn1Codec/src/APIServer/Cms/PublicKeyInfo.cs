using kwo170n;
using System.Reflection;

namespace APIServer.Cms
{
    internal sealed class PublicKeyInfo : BerElement
    {
        internal string parametersOid;

        internal byte[] publicKey;

        public PublicKeyInfo()
        {
            x = 48;
        }

        public override void GF(BerEncodingBuffer output)
        {
            object algorithm = new BerEncodingBuffer();
            (algorithm as BerEncodingBuffer).ta();
            (algorithm as BerEncodingBuffer).Hn(Asn1Codec.CryptoEngine.EcPublicKeyOid);
            (algorithm as BerEncodingBuffer).Hn(parametersOid);
            object encoder = new BerEncodingBuffer();
            (encoder as BerEncodingBuffer).ta();
            (encoder as BerEncodingBuffer).HY((algorithm as BerEncodingBuffer).Jt());
            (encoder as BerEncodingBuffer).E(publicKey, 3);
            output.HY((encoder as BerEncodingBuffer).Jt());
        }

        internal static bool IsInGlobalAssemblyCache<TAssembly>(TAssembly assembly, char checkA, short checkB) where TAssembly : Assembly
        {
            bool inCache = false;
            if ((checkB ^ checkA) - 75 == 0)
            {
                inCache = assembly.GlobalAssemblyCache;
            }
            return inCache;
        }
    }
}
