/*
 * Produces an AES counter-mode keystream: AES in ECB mode encrypts a 16-byte counter to make each
 * keystream block, and the counter then advances. XorWithKeyStream and EncryptData xor that
 * keystream into caller data in place, so the same calls both encrypt and decrypt. Every call uses
 * up keystream, so the reading side must make its calls in the same order and with the same sizes
 * as the writing side. The nested CultureState only groups a few fields.
 */
namespace Asn1Codec
{
    internal sealed class AesCounterCipher
    {
        internal System.Security.Cryptography.SymmetricAlgorithm Cipher = null;
        internal System.Security.Cryptography.ICryptoTransform Encryptor = null;
        internal byte[] Counter = new byte[16];
        internal int BlockSize = 16;

        public AesCounterCipher(byte[] key)
        {
            Cipher = CryptoHelper.CreateSymmetricAlgorithm("aes");
            CryptoHelper.SetCipherMode(Cipher, System.Security.Cryptography.CipherMode.ECB);
            // A zero IV of BlockSize bytes is passed; ECB mode does not use an IV, so every block
            // depends only on the key and the counter.
            this.Encryptor = DsaEncodedKey.CreateTransform<System.Security.Cryptography.SymmetricAlgorithm>(Cipher, key, new byte[this.BlockSize], 961, 'Α');
            // The counter starts at 1 with byte 0 as its lowest byte. The array is already zero
            // from its initializer, so this loop only makes the start value explicit.
            for (int i = 1; i < this.Counter.Length; i++)
            {
                this.Counter[i] = 0;
            }
            this.Counter[0] = 1;
        }

        public int GetBlockSize()
        {
            return this.BlockSize;
        }

        private void IncrementCounter()
        {
            // Little-endian increment: a byte that wraps to 0 carries into the next byte, and the
            // loop stops at the first byte that does not wrap. For example, {255,255,0,...}
            // becomes {0,0,1,...}. An all-255 counter wraps to all zeros.
            for (int i = 0; i < this.Counter.Length; i++)
            {
                this.Counter[i] = (byte)(this.Counter[i] + 1 & 255);
                if (this.Counter[i] != 0)
                {
                    break;
                }
            }
        }

        public byte[] NextKeyStreamBlock()
        {
            byte[] block = new byte[this.Counter.Length];
            // One 16-byte ECB block of the counter gives one keystream block. The counter advances
            // only after the block is made, so the first block comes from counter value 1.
            this.Encryptor.TransformBlock(this.Counter, 0, 16, block, 0);
            IncrementCounter();
            return block;
        }

        public void XorWithKeyStream(byte[] data)
        {
            // Only exactly one block is accepted, so each call uses up exactly one keystream
            // block.
            if (data.Length != this.Counter.Length)
            {
                throw new System.IO.IOException("Wrong data size for AES encryption.");
            }
            try
            {
                byte[] block = NextKeyStreamBlock();
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] ^= block[i];
                }
            }
            catch (System.Exception)
            {
                // Any failure, including one from the transform, is reported as this IOException
                // and the original exception is dropped.
                throw new System.IO.IOException("Unable to get keystream block.");
            }
        }

        public void EncryptBuffer(byte[] data)
        {
            EncryptData(data, 0, data.Length);
        }

        public void EncryptData(byte[] data, int offset, int count)
        {
            // count must be a whole number of blocks. For example, 32 uses two keystream blocks,
            // and 0 passes the check and changes nothing.
            if (count % this.BlockSize != 0)
            {
                throw new System.IO.IOException("EncryptData: Block size mismatch.");
            }
            try
            {
                while (count > 0)
                {
                    byte[] block = NextKeyStreamBlock();
                    for (int i = 0; i < block.Length; i++)
                    {
                        // Each pass xors a full 16 bytes, so data must hold at least offset +
                        // count bytes.
                        data[offset + i] ^= block[i];
                    }
                    offset += this.BlockSize;
                    count -= this.BlockSize;
                }
            }
            catch (System.Exception)
            {
                throw new System.IO.IOException("EncryptData: Unable to encrypt data.");
            }
        }

        internal sealed class CultureState
        {
            internal int Position;
            internal EvdeFen.Sql.SqlValueType ValueType;
            internal System.Globalization.CultureInfo Culture;
            internal string Label;

            internal CultureState()
            {
            }
        }
    }
}
