/*
 * Encrypts by XORing each buffer in place with the ChaCha20 keystream; the state built once in the
 * constructor, the keystream block and the position carry over between EncryptBlock calls, so
 * consecutive buffers continue one stream.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class ChaCha20Encryptor : BlockEncryptorBase
    {
        internal ChaCha20Encryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, PaddingMode padding, long counter) : base(iv, 64, 64, mode, padding)
        {
            ChaCha20Engine.InitState(this.state, key, iv, counter);
            base.p = true;
            base.bfx = true;
            base.bfy = true;
        }
        protected override void EncryptBlock()
        {
            ChaCha20Engine.XorKeystream(base.bga, this.state, this.workingState, this.keystream, this.position);
            this.position += base.bga.Length;
            // For example, 100 bytes starting from 0 leave position 36.
            this.position %= 64;
        }

        private uint[] state = new uint[16];

        private uint[] workingState = new uint[16];

        private byte[] keystream = new byte[64];

        private int position = 0;
    }
}
