namespace kwo170n
{
    using System.Security.Cryptography;

    internal sealed class IdeaDecryptor : EuH
    {
        private ushort[] subkeys = new ushort[0x34];

        internal IdeaDecryptor(byte[] key, byte[] rgbIV, CipherMode mode, PaddingMode padding) : base(rgbIV, 8, 8, mode, padding)
        {
            // CFB and OFB only ever run the block function forward, so they decrypt with the
            // encryption schedule. Every other mode needs the inverted schedule.
            bool flag = (base.fut != CipherMode.CFB) && (base.fut != CipherMode.OFB);
            if (flag)
            {
                IdeaManaged.ExpandDecryptionKey(key, this.subkeys);
            }
            else
            {
                IdeaManaged.ExpandEncryptionKey(key, this.subkeys);
            }
            base.fun = true;
            base.fuo = true;
        }

        protected override void dG()
        {
            IdeaManaged.ProcessBlock(base.fur, this.subkeys);
        }
    }
}
