/*
 * Decrypts with the same in-place keystream XOR the encryptor uses, since XOR undoes itself;
 * state, keystream block and position persist between DecryptBlock calls, so a stream split across
 * buffers decrypts as one.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class ChaCha20Decryptor : BlockDecryptorBase
    {
        internal ChaCha20Decryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding)
        {
            ChaCha20Engine.InitState(this.state, key, iv, counter);
            base.p = true;
            base.bfx = true;
            base.bfy = true;
        }
        protected override void DecryptBlock()
        {
            ChaCha20Engine.XorKeystream(base.bga, this.state, this.workingState, this.keystream, this.position);
            this.position += base.bga.Length;
            // Keeps position inside the 64-byte block: 70 bytes starting from 60 leave position 2.
            this.position %= 64;
        }

        private uint[] state = new uint[16];

        private uint[] workingState = new uint[16];

        private byte[] keystream = new byte[64];

        private int position = 0;
    }
}
