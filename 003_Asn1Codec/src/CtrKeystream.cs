/*
 * Generates an AES counter-mode keystream and XORs it into data, so the same calls both encrypt
 * and decrypt. Each keystream block is the ECB encryption of a 16-byte counter that starts at 1
 * and is incremented after every block. Callers must therefore process blocks in order and in
 * whole 16-byte units to stay in step with the other side.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    internal sealed class CtrKeystream
    {
        internal SymmetricAlgorithm Aes;
        internal ICryptoTransform Encryptor;
        internal byte[] CounterBlock;
        internal int BlockSize;

        public CtrKeystream(byte[] key)
        {
            this.Aes = null;
            this.Encryptor = null;
            this.CounterBlock = new byte[0x10];
            this.BlockSize = 0x10;
            this.Aes = CryptoBridge.CreateSymmetricAlgorithm("aes");
            CryptoBridge.SetCipherMode(this.Aes, CipherMode.ECB);
            // ECB applied to single-block inputs makes the encryptor a raw block function; the
            // zero IV is not used in this mode.
            this.Encryptor = this.Aes.CreateEncryptor(key, new byte[this.BlockSize]);
            // Sets the counter to 1 in little-endian order: byte 0 is 1 and bytes 1 to 15 are 0.
            int index = 1;
            while (true)
            {
                if (index >= this.CounterBlock.Length)
                {
                    this.CounterBlock[0] = 1;
                    return;
                }
                this.CounterBlock[index] = 0;
                index++;
            }
        }

        public int GetBlockSize()
        {
            int blockSize = this.BlockSize;
            return blockSize;
        }

        /// <summary>
        /// Adds one with carry from byte 0 upward, so {0xFF, 0x00, ...} becomes {0x00, 0x01, ...};
        /// a counter of all 0xFF wraps to all zeros.
        /// </summary>
        private void IncrementCounter()
        {
            int index = 0;
            while ((index < this.CounterBlock.Length) && (((this.CounterBlock[index] = (byte) (this.CounterBlock[index] + 1)) & 0xff) == 0))
            {
                index++;
            }
        }

        public byte[] NextKeystreamBlock()
        {
            object block = new byte[this.CounterBlock.Length];
            this.Encryptor.TransformBlock(this.CounterBlock, 0, 0x10, block as byte[], 0);
            this.IncrementCounter();
            Array result = (byte[]) block;
            return (result as byte[]);
        }

        /// <summary>
        /// Accepts exactly one 16-byte block; any failure while producing the keystream becomes an
        /// IOException.
        /// </summary>
        public void XorWithKeystream(byte[] data)
        {
            if (data.Length != this.CounterBlock.Length)
            {
                throw new IOException("Wrong data size for AES encryption.");
            }
            try
            {
                Array keystream = this.NextKeystreamBlock();
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = (byte) (data[i] ^ ((byte[]) keystream)[i]);
                }
            }
            catch (Exception)
            {
                throw new IOException("Unable to get keystream block.");
            }
        }

        public void EncryptAll(byte[] data)
        {
            this.EncryptData(data, 0, data.Length);
        }

        public void EncryptData(byte[] data, int offset, int count)
        {
            Array keystream;
            int index;
            // count must be a multiple of 16; partial blocks are rejected before any byte changes.
            if ((count % this.BlockSize) != 0)
            {
                throw new IOException("EncryptData: Block size mismatch.");
            }
            try
            {
                while (count > 0)
                {
                    keystream = this.NextKeystreamBlock();
                    index = 0;
                    while (index < keystream.Length)
                    {
                        data[offset + index] = (byte) (data[offset + index] ^ ((byte[]) keystream)[index]);
                        index++;
                    }
                    offset += this.BlockSize;
                    count -= this.BlockSize;
                }
            }
            catch (Exception)
            {
                throw new IOException("EncryptData: Unable to encrypt data.");
            }
        }
    }
}
