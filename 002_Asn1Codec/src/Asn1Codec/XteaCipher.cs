namespace Asn1Codec
{
    /// <summary>
    /// XTEA as the cipher component names it: 005's TeaAlgorithm, whose transforms run TeaCipher's
    /// block routines. Y sets the number of cycles (32 by default), M the variant: 1 groups each
    /// step as ((v &lt;&lt; 4 ^ v &gt;&gt; 5) + v) ^ (sum + key), the standard form; 0 as
    /// (v &lt;&lt; 4) ^ ((v &gt;&gt; 5) + v) ^ (sum + key).
    /// </summary>
    internal class XteaCipher : Ciphers.TeaAlgorithm
    {
        public XteaCipher()
        {
            Y(32);
            M(1);
        }

        public void Y(int value)
        {
            SetBlockSize(value);
        }

        public void M(int value)
        {
            SetRoundCount(value);
        }
    }
}
