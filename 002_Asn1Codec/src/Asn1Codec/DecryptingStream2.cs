/*
 * Wraps a source stream holding a password-protected payload and yields its plaintext one byte at
 * a time. The constructor reads a little-endian header (IV, algorithm fields, an encrypted block
 * and verify data), derives an AES-CBC key twice from the password, and leaves the second
 * decryptor in the shared state. ReadByte and ReadBlock then pull 64 KiB chunks from the source
 * through FillBuffer. The last chunk goes through TransformFinalBlock once the byte count reaches
 * the payload length.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec {
   internal sealed class DecryptingStream2 : StreamAdapter {
      /// <summary>
      /// Payload length in bytes. After the constructor it excludes the header, so FillBuffer can
      /// tell when the final chunk arrives.
      /// </summary>
      long    remaining;
      byte[]  output;

      TypeBinding.CipherState state = new TypeBinding.CipherState ();

      public DecryptingStream2 (StreamAdapter source, byte[] password, long length) {
         base.Owner = source;
         this.remaining = length;

         try {
            int ivSize;

            ivSize = ReadUInt16 ();

            byte[] iv = new byte[ivSize];

            source.ReadBlock (iv, 0, iv.Length);

            int headerSize;

            headerSize = ReadUInt32 ();

            // Six covers the 2-byte IV size and the 4-byte header size. For example, 1000 total
            // bytes with a 16-byte IV and a 40-byte header leaves 938 payload bytes.
            this.remaining -= 6 + ivSize + headerSize;

            int format;
            int algorithmId;
            int bitLength;
            int flags;

            format = ReadUInt16 ();
            algorithmId = ReadUInt16 ();
            bitLength = ReadUInt16 ();
            flags = ReadUInt16 ();

            // Only headers with bit 0 of flags set are accepted.
            if ((flags & 1) != 1) throw new OpmlException (702, "Not implemented.");

            int encryptedSize;

            encryptedSize = ReadUInt16 ();

            byte[] encryptedData = new byte[encryptedSize];

            source.ReadBlock (encryptedData, 0, encryptedData.Length);

            byte[] reserved = new byte[4];
            int verifySize;

            source.ReadBlock (reserved, 0, reserved.Length);

            verifySize = ReadUInt16 ();

            byte[] verifyData = new byte[verifySize];

            source.ReadBlock (verifyData, 0, verifyData.Length);

            state.algorithm = CryptoHelper.CreateSymmetricAlgorithm ("aes");

            CryptoHelper.SetCipherMode (state.algorithm, CipherMode.CBC);

            HashAlgorithm hash;

            hash = new Sha1Hash ();

            HashDigestField.InitializeHash (hash, 236, '\u00B1');

            MelmeTro.Formatters.nchar.TransformFinal (hash, password, 0, password.Length, 462, 444);

            byte[] digest;

            digest = CacheEntry3.ComputeHash (hash, '\u032B', 840);

            byte[] key;

            // The key is the first bitLength / 8 bytes of the derived material. A 128-bit length
            // takes 16 of the 40 bytes DeriveKey returns from a 20-byte SHA-1 digest.
            key = BufferHelper.F (DeriveKey (digest), 0, bitLength / 8);

            state.transform = FeedRequestHandler.DecryptWith (state.algorithm, key, iv, 91, 36);

            byte[] decryptedData;

            decryptedData = state.transform.TransformFinalBlock (encryptedData, 0, encryptedData.Length);

            HashDigestField.InitializeHash (hash, 297, '\u0174');

            CacheEntry4.TransformBlocks (hash, iv, 0, iv.Length, iv, 0, '\u02CC', 703);

            // The second key is hashed over the IV and the decrypted block minus its last 16
            // bytes.
            MelmeTro.Formatters.nchar.TransformFinal (hash, decryptedData, 0, decryptedData.Length - 16, 225, 147);

            digest = CacheEntry3.ComputeHash (hash, '\u00DB', 184);

            key = BufferHelper.F (DeriveKey (digest), 0, bitLength / 8);

            state.transform = FeedRequestHandler.DecryptWith (state.algorithm, key, iv, 138, 245);

            // Runs the verify bytes through the new decryptor in place before any payload is read,
            // so the payload continues from that decryptor's state.
            state.transform.TransformBlock (verifyData, 0, verifyData.Length, verifyData, 0);
         } catch (Exception) {
            throw new OpmlException (199, "Error creating keys.");
         }
      }

      /// <summary>
      /// Builds a 40-byte result by XORing the digest into two 64-byte pads filled with 0x36 and
      /// 0x5C. Each pad is hashed separately and the two hashes are concatenated. Only the first 64
      /// digest bytes can affect the pads.
      /// </summary>
      byte[] DeriveKey (byte[] digest) {
         byte[] result = new byte[digest.Length * 2];

         try {
            byte[] pad = new byte[64];
            int index;

            for(index = 0; index < pad.Length; index++) {
               pad[index] = 0x36;

               if (index < digest.Length) pad[index] ^= digest[index];
            }

            HashAlgorithm hash = new Sha1Hash ();
            byte[] first;

            first = ReplaySocket.ComputeKeyedHash (hash, pad, 866, 872);

            ArrayCopier2.CopyArray (first, 0, result, 0, first.Length);

            pad = new byte[64];

            for(index = 0; index < pad.Length; index++) {
               pad[index] = 0x5C;

               if (index < digest.Length) pad[index] ^= digest[index];
            }

            byte[] second;

            second = ReplaySocket.ComputeKeyedHash (hash, pad, 51, 57);

            ArrayCopier2.CopyArray (second, 0, result, first.Length, second.Length);

         } catch (Exception) {
            throw new OpmlException (199, "Error creating keys.");
         }

         return result;
      }

      int ReadUInt16 () {
         int value;

         value = ReadLittleEndian (2);

         return value;
      }

      int ReadUInt32 () {
         int value;

         value = ReadLittleEndian (4);

         return value;
      }

      /// <summary>
      /// Reads exactly size bytes from the source and throws IOException if it ends early, instead
      /// of returning a partial value.
      /// </summary>
      int ReadLittleEndian (int size) {
         byte[]  bytes = new byte[size];
         int     count = 0;

         while (count < size) {
            int current;

            current = base.Owner.ReadByte();

            if (current == -1) throw new IOException ("Could not read from underlying input stream.");

            bytes[count] = (byte)current;

            count++;
         }

         int value;

         value = ToInt32LittleEndian (bytes, 0, size);

         return value;
      }

      int ToInt32LittleEndian (byte[] bytes, int offset, int size) {
         int accumulator = 0;

         // Walks from the last byte down, so bytes 0x34 0x12 become 0x1234. A 4-byte value with
         // its top bit set comes out negative.
         for (int index = size - 1; index >= 0; index--) accumulator = (accumulator << 8) + (bytes[offset + index] & 0xff);

         int value;

         value = accumulator;

         return value;
      }

      /// <summary>
      /// Copies byte by byte and returns fewer than count, or 0, once the plaintext ends.
      /// </summary>
      public override int ReadBlock (byte[] buffer, int offset, int count) {
         int total = 0;

         while (total < count) {
            int current;

            current = ReadByte();

            if (current == -1) break;

            buffer[offset + total] = (byte)current;

            total++;
         }

         int result;

         result = total;

         return result;
      }

      public override int ReadByte () {
         int result;

         // A loop rather than an if, because a chunk can decrypt to zero bytes; it keeps refilling
         // until bytes exist or the source ends.
         while (state.offset >= state.blockSize) {
            state.offset = 0;

            if (!FillBuffer()) {
               result = -1;

               return result;
            }
         }

         result = output[state.offset++] & 0xff;

         return result;
      }

      bool FillBuffer () {
         byte[] input = new byte[65536];

         int read = base.Owner.ReadBlock (input, 0, input.Length);

         if (read <= 0) return false;

         state.count += read;

         // The chunk that brings the running count to exactly the payload length is finished with
         // TransformFinalBlock. Every earlier chunk uses TransformBlock.
         if (state.count == this.remaining) {
            try {
               output = state.transform.TransformFinalBlock (input, 0, read);
            } catch (Exception) {
               throw new OpmlException (199, "Error decrypting data.");
            }

            state.blockSize = output.Length;
         } else {
            // 16 bytes larger than the input chunk, leaving room for one extra cipher block beyond
            // the 65536 read.
            output = new byte[65552];
            
            try {
               state.blockSize = state.transform.TransformBlock (input, 0, read, output, 0);
            } catch (Exception) {
               throw new OpmlException (199, "Error decrypting data.");
            }
         }

         return true;
      }
   }
}
