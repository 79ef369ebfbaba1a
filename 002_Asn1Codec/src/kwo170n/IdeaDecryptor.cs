/*
 * Decrypts 8-byte IDEA blocks by running IdeaManaged.ProcessBlock on the base's block, using a
 * 52-entry subkey schedule chosen from the cipher mode.
 */
namespace kwo170n
{
    using System.Security.Cryptography;

    internal sealed class IdeaDecryptor : Asn1Codec.DecryptModeBase
    {
        private ushort[] subkeys = new ushort[0x34];

        internal IdeaDecryptor(byte[] key, byte[] rgbIV, CipherMode mode, PaddingMode padding) : base(rgbIV, 8, 8, mode, padding)
        {
            // CFB and OFB run the block cipher forward in both directions, so they need the
            // encryption schedule. The other modes use the inverted one.
            bool flag = (base.atu != CipherMode.CFB) && (base.atu != CipherMode.OFB);
            if (flag)
            {
                IdeaManaged.ExpandDecryptionKey(key, this.subkeys);
            }
            else
            {
                IdeaManaged.ExpandEncryptionKey(key, this.subkeys);
            }
            base.ato = true;
            base.atp = true;
        }

        protected override void C()
        {
            IdeaManaged.ProcessBlock(base.ats, this.subkeys);
        }
    }
}
