/*
 * Copies the DSA values from a DSAParameters structure into the base fields, and ImportDsaKey then
 * validates them and builds the key objects. A null or empty array leaves its field null, so a
 * structure without P, Q or G fails in ImportDsaKey, and one with X but no Y gets Y derived there.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace Asn1Codec
{
    internal sealed partial class DsaParametersKey2 : DsaKeyBase2
    {
        public DsaParametersKey2(DSAParameters dsaParameters, string pstring)
        {
            try
            {
                if (dsaParameters.P != null && dsaParameters.P.Length > 0)
                {
                    this.P2 = new BigNumber(1, dsaParameters.P);
                }
                if (dsaParameters.Q != null && dsaParameters.Q.Length > 0)
                {
                    this.Q = new BigNumber(1, dsaParameters.Q);
                }
                if (dsaParameters.G != null && dsaParameters.G.Length > 0)
                {
                    this.G = new BigNumber(1, dsaParameters.G);
                }
                if (dsaParameters.Y != null && dsaParameters.Y.Length > 0)
                {
                    this.PublicY = new BigNumber(1, dsaParameters.Y);
                }
                if (dsaParameters.X != null && dsaParameters.X.Length > 0)
                {
                    this.PrivateX = new BigNumber(1, dsaParameters.X);
                }
            }
            catch (Exception)
            {
                throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
            }
            this.ImportDsaKey(pstring);
        }
        internal static int ComputeMaxByteCount<T0>(T0 t1, int num, short kDE, int num2) where T0 : Encoding
        {
            return t1.GetMaxByteCount(num);
        }
    }
}
