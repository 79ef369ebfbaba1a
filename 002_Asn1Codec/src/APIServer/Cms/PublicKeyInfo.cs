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

        public override void GF(RdF output)
        {
            object algorithm = new RdF();
            (algorithm as RdF).ta();
            (algorithm as RdF).Hn(Asn1Codec.CryptoEngine.EcPublicKeyOid);
            (algorithm as RdF).Hn(parametersOid);
            object encoder = new RdF();
            (encoder as RdF).ta();
            (encoder as RdF).HY((algorithm as RdF).Jt());
            (encoder as RdF).E(publicKey, 3);
            output.HY((encoder as RdF).Jt());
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
