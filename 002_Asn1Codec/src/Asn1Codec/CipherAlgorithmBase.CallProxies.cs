namespace Asn1Codec
{
    /// <summary>
    /// The names the cipher classes call for the key and IV setters, and the counter and IV
    /// accessors the stream ciphers override.
    /// </summary>
    internal abstract partial class CipherAlgorithmBase
    {
        /// <summary>Initial block counter handed to the transforms of counter-based ciphers.</summary>
        protected long CounterValue;

        public void X(byte[] value) { this.SetKey(value); }

        public void y(byte[] value) { this.SetIV(value); }

        public virtual byte[] GetIV() { return base.IV; }
    }
}
