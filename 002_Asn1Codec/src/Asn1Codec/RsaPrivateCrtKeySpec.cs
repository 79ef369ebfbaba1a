/*
 * Extends RsaPublicKeySpec with six more BigNumber values. The first and third constructor
 * arguments go to the base constructor. The other six are spread over the four inherited internal
 * fields, state.H of a KeyContainerState and the private exponentQ field, and each getter returns
 * one of those slots. RsaKeyFactory reads all of them when it builds RsaPrivateKeyInfo.
 */
using System;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed partial class RsaPrivateCrtKeySpec : RsaPublicKeySpec
    {
        private BigNumber exponentQ;

        private EcPublicKey.KeyContainerState state;

        public RsaPrivateCrtKeySpec(BigNumber first, BigNumber modulus, BigNumber second, BigNumber privateExponent, BigNumber primeP, BigNumber keyMaterial, BigNumber primeQ, BigNumber exponentQ) : base(first, second)
        {
            // The base constructor has already run. state is created before state.H is written,
            // and the null assignments are replaced by the arguments right after.
            state = new EcPublicKey.KeyContainerState();
            base.Modulus = null;
            PrivateExponent = null;
            this.PrimeP = null;
            state.H = null;
            base.PrimeQ = null;
            this.exponentQ = null;
            base.Modulus = modulus;
            PrivateExponent = privateExponent;
            this.PrimeP = primeP;
            state.H = keyMaterial;
            base.PrimeQ = primeQ;
            this.exponentQ = exponentQ;
        }
        public BigNumber GetPrimeP()
        {
            return base.Modulus;
        }

        public BigNumber GetPrimeQ()
        {
            return PrivateExponent;
        }

        public BigNumber GetPrivateExponent()
        {
            return this.PrimeP;
        }

        public BigNumber GetKeyMaterial()
        {
            return state.H;
        }

        public BigNumber GetExponentP()
        {
            return base.PrimeQ;
        }

        public BigNumber GetExponentQ()
        {
            return exponentQ;
        }

        /// <summary>
        /// LayoutKind.Auto lets the runtime reorder Names and IsEnabled in memory, so this struct
        /// cannot be marshaled where a fixed field order is needed.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct KeyNames
        {
            internal string[] Names;

            internal bool IsEnabled;
        }
    }
}
