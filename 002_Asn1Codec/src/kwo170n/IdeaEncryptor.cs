/*
 * Encrypts 8-byte IDEA blocks for the shared mode base, expanding the key into its subkeys once at
 * construction.
 */
namespace kwo170n
{
    using System.Security.Cryptography;

    internal sealed partial class IdeaEncryptor : Asn1Codec.EncryptModeBase
    {
        private ushort[] subkeys;

        internal IdeaEncryptor(byte[] key, byte[] rgbIV, CipherMode mode, PaddingMode padding) : base(rgbIV, 8, 8, mode, padding)
        {
            // Eight rounds of six subkeys, plus four for the output step, make 52.
            this.subkeys = new ushort[0x34];
            IdeaManaged.ExpandEncryptionKey(key, this.subkeys);
            base.ato = true;
            base.atp = true;
        }

        protected override void I()
        {
            // ProcessBlock overwrites the block in base.ats in place.
            IdeaManaged.ProcessBlock(base.ats, this.subkeys);
        }
    }
}
