namespace Asn1Codec
{
    internal sealed partial class AesEncryptor
    {
        /// <summary>The encryption schedule and the round count AesCore.ExpandKey gives.</summary>
        private uint[] s;
        private int V;
    }

    internal sealed partial class AesDecryptor
    {
        /// <summary>The schedule the mode needs and the round count.</summary>
        private uint[] M;
        private int F;
    }

    internal partial class AesGcmCipher
    {
        internal sealed partial class AesGcmEncryptor
        {
            /// <summary>N the GCM state, S the nonce, aua the associated data, H the tag length in bits.</summary>
            private HashState N;
            private new ParameterFallback.v S;
            private byte[] aua;
            private int H;
        }

        internal sealed partial class AesGcmDecryptor
        {
            /// <summary>a the GCM state, u the nonce, j the associated data and the expected tag.</summary>
            private HashState a;
            private new byte[] u;
            private new PriorityFrame.PayloadBuffers j;
        }
    }

    internal sealed partial class BlowfishEncryptor
    {
        /// <summary>The P-array and the four S-boxes (the second in k.q) BlowfishCipherAlgorithm.w fills.</summary>
        private uint[] P;
        private uint[] f;
        private SBoxHolder k = new SBoxHolder();
        private uint[] N;
        private uint[] J;

        private sealed class SBoxHolder
        {
            internal uint[] q;
        }
    }
}
