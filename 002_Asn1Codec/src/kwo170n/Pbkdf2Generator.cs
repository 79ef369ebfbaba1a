/*
 * Derives key bytes with PBKDF2 over a keyed hash, which is HMAC-SHA1 unless Algorithm is changed.
 * Compute() passes Secret as the HMAC key, Seed as the salt, Iterations and CBytes to the
 * five-argument overload. Secret, Seed and CBytes live in fields of a DatePatternFormat.b
 * instance, and the result is also left in that instance's p field. The overload fills whole
 * hash-sized blocks, one Join call per block with a 1-based block number, then copies out only the
 * requested number of bytes.
 */
namespace kwo170n 
{
   using System;
   using System.Security.Cryptography;

   internal sealed class Pbkdf2Generator {

      public const Int32 ErrorKeyTooLong = 200;

      public String Algorithm
      {
         get {
            return this.algorithm;
         }

         set {
            this.algorithm = value;
         }
      }

      public Byte[] Secret {
         get {
            return this.parent.R;
         }

         set {
            this.parent.R = value;
         }
      }

      public Byte[] Seed {
         get {
            return this.parent.v;
         }

         set {
            this.parent.v = value;
         }
      }

      public Int32 Iterations {
         get {
            return this.iterations;
         }

         set {
            this.iterations = value;
         }
      }

      /// <summary>
      /// A length in bits: Compute divides it by 8, so 256 yields 32 bytes, and a remainder below 8
      /// is dropped.
      /// </summary>
      public Int32 CBytes {
         get {
            return this.parent.n;
         }

         set {
            this.parent.n = value;
         }
      }

      public Byte[] Compute() {

         return this.Compute(KeyedHashAlgorithm.Create(this.Algorithm), this.Secret, this.Seed, this.Iterations, this.CBytes);
      }

      private static readonly Byte[] DefaultKey = new Byte[0];

      private String algorithm;

      private Int32 iterations;

      private DatePatternFormat.b parent;

      public Pbkdf2Generator() {
         
         this.parent = new DatePatternFormat.b();

         this.algorithm = "HMACSHA1";
         this.parent.R  = new Byte[0];
         this.parent.v  = new Byte[0];
      }

      /// <summary>
      /// iDerivedKeyLength is used as the iteration count handed to Join, and uHlen as the output
      /// length in bits.
      /// </summary>
      public Byte[] Compute(KeyedHashAlgorithm keyedHashAlg, Byte[] str, Byte[] strSid, Int32 iDerivedKeyLength, Int32 uHlen) {

         uHlen = uHlen / 8;
         Int32 outputLen = keyedHashAlg.HashSize / 8;

         Object obj;
         this.parent.p = new Byte[uHlen];

         // PBKDF2 allows at most 2^32-1 blocks; a longer request throws code 200, the value of
         // ErrorKeyTooLong.
         if (uHlen > (Math.Pow(2, 32) - 1) * outputLen) {

            throw new CodedException(200, "derived key too long");
         }

         // A null secret or salt is treated as empty.
         if (str == null) {

            str = DefaultKey;
         }

         if (strSid == null) {

            strSid = DefaultKey;
         }

         // Example: CBytes 256 with HMAC-SHA1 gives uHlen 32 and outputLen 20, so BlockCount
         // returns 2, array holds 40 bytes and only the first 32 are copied out.
         Int32 l = this.BlockCount(uHlen, outputLen);
         Byte[] array = new Byte[l * outputLen];
         Int32 index = 0;

         for (Int32 k = 0; k < l; k++) {

            Pbkdf2Generator.Join(keyedHashAlg, str, strSid, iDerivedKeyLength, k, array, index);
            index += outputLen;
         }

         Buffer.BlockCopy(array, 0, this.parent.p, 0, uHlen);

         obj = this.parent.p;

         return (Byte[])obj;
      }

      /// <summary>
      /// Computes one PBKDF2 block: the first round hashes seed plus the block number, each later
      /// round hashes the previous output, and the XOR of all outputs is written into array at
      /// index. With iterations 0 or less the block stays all zeros.
      /// </summary>
      private static void Join(KeyedHashAlgorithm keyedHashAlg, Byte[] secret, Byte[] seed, Int32 iterations, Int32 subStep, Byte[] array, Int32 index) {

         subStep++;
         Byte[] block = new Byte[seed.Length + 4];

         Buffer.BlockCopy(seed, 0, block, 0, seed.Length);

         // The block number is appended big-endian, so subStep 0 on entry becomes the bytes 00 00
         // 00 01.
         block[seed.Length] = (Byte)((subStep & -16777216L) >> 24);
         block[seed.Length + 1] = (Byte)((subStep & 16711680) >> 16);
         block[seed.Length + 2] = (Byte)((subStep & 65280) >> 8);
         block[seed.Length + 3] = (Byte)(subStep & 255);

         Byte[] array2 = new Byte[keyedHashAlg.HashSize / 8];

         for (Int32 step = 0; step < iterations; step++) {

            // Initialize resets the hash state before every round, and the key is assigned again
            // each time.
            keyedHashAlg.Initialize();
            keyedHashAlg.Key = secret;
            keyedHashAlg.ComputeHash(block, 0, block.Length);
            block = keyedHashAlg.Hash;
            Pbkdf2Generator.Xor(array2, block);
         }

         Buffer.BlockCopy(array2, 0, array, index, array2.Length);
      }

      private static void Xor(Byte[] bufferDst, Byte[] bufferSrc) {

         for (Int32 n = 0; n < bufferDst.Length; ++n) {

            bufferDst[n] = (Byte)(bufferDst[n] ^ bufferSrc[n]);
         }
      }

      /// <summary>
      /// Ceiling division: 32 and 20 give 1 + 1 = 2, while 40 and 20 give exactly 2.
      /// </summary>
      private Int32 BlockCount(Int32 cbDst, Int32 cbSrc) {

         return (cbDst / cbSrc) + ((cbDst % cbSrc) > 0 ? 1 : 0);
      }
   }
}
