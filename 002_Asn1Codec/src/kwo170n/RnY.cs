/*
 * Provides ChaCha20-Poly1305 authenticated encryption on top of Rnw and RnQ. SetPara stores the
 * key, nonce, TagTmp, the tag buffer and the direction in iPara. The first Crypt afterwards runs
 * Key, which derives the Poly1305 key from ChaCha20 output, and MACs TagTmp padded to 16 bytes.
 * Crypt may be called again to continue the message, and Transform ends it by padding, MACing both
 * lengths and then either checking the tag or copying it into iPara.Q. iPara.w holds the phase as
 * 0, 1 or 2, the values of StateInit, StateHeader and StateData.
 */
namespace kwo170n
{
   using System;
   using System.Text;
   using System.Security.Cryptography;

   internal sealed class RnY {

      private const Int32 StateInit   = 0;
      private const Int32 StateHeader = 1;
      private const Int32 StateData   = 2;

      private Rnw ChaCha20;

      private RnQ Poly1305;

      /// <summary>
      /// Bytes that are authenticated but not encrypted. Reset sets this to null, and UpdatePadding
      /// reads its Length, so SetPara must supply it before the first Crypt.
      /// </summary>
      private Byte[] TagTmp;

      private pn.aao iPara;

      public RnY() {

         this.ChaCha20 = new Rnw();
         this.Poly1305 = new RnQ();

         this.iPara.w = 0;
         this.iPara.F = 0L;
         this.iPara.R = true;

         this.iPara.Q         = new Byte[16];
         // Tag length in bits; 128 keeps the whole 16-byte tag.
         this.iPara.C         = 128;
         this.TagTmp          = null;
         this.iPara.j         = null; 
         this.iPara.h         = null;
         this.iPara.Y         = 0L;

         this.Reset();
      }

      public Int32 Reset() {

         this.ChaCha20.Clear();
         this.Poly1305.Clear();

         this.iPara.w = 0;
         this.iPara.F = 0L;
         this.iPara.R = true;
         this.iPara.Q = new Byte[16];
         this.iPara.C = 128;
         this.TagTmp  = null;
         this.iPara.j = null;
         this.iPara.h = null;
         this.iPara.Y = 0L;

         return 0;
      }

      public Byte[] GetSyncToken() {

         return (Byte[])this.iPara.Q;
      }

      public void SetSyncToken(Byte[] syncToken) {

         this.iPara.Q = syncToken;
      }

      public void SetPara(Byte[] key, Byte[] nonce, Byte[] plainTag, Byte[] syncToken, Int32 tagLength, Int64 cipherLength, Boolean isEncrypting) {

         this.iPara.h = key;
         this.iPara.j = nonce;
         this.TagTmp  = plainTag;
         this.iPara.Q = syncToken;
         this.iPara.C = tagLength;
         this.iPara.Y = cipherLength;
         this.iPara.R = isEncrypting;

         this.Poly1305.Release();
      }

      /// <summary>
      /// Keeps the key, cipherLength and direction, but clears both primitives and the phase, so
      /// the next Crypt keys again with the new nonce.
      /// </summary>
      public void SetPara(Byte[] nonce, Byte[] plainTag, Byte[] syncToken, Int32 tagLength) {

         this.iPara.j = nonce;
         this.TagTmp  = plainTag;
         this.iPara.Q = syncToken;
         this.iPara.C = tagLength;

         this.ChaCha20.Clear();
         this.Poly1305.Clear();

         this.iPara.F = 0L;
         this.iPara.w = 0;
      }

      /// <summary>
      /// Produces no tag; R records the direction that the three-argument Encrypt will use.
      /// </summary>
      public Byte[] Encrypt(Byte[] data) {

         data = this.Crypt(data, true);

         this.iPara.R = true;

         return data;
      }

      public Byte[] Decrypt(Byte[] data) {

         data = this.Crypt(data, false);

         this.iPara.R = false;

         return data;
      }

      /// <summary>
      /// Direction follows iPara.R: iPara.Q is the expected tag when decrypting and receives the
      /// tag when encrypting.
      /// </summary>
      public Byte[] Encrypt(Byte[] data, Int32 offset, Int32 length) {

         Byte[] cb = this.Transform(data, offset, length, this.iPara.Q, this.iPara.R);

         return (Byte[])cb;
      }

      /// <summary>
      /// The 64-byte block handed to ChaCha20.Encrypt and then to Poly1305.Init supplies the
      /// one-time MAC key; Init reads only its first 32 bytes.
      /// </summary>
      private void Key(Byte[] key, Byte[] nonce, Int64 cipherLength) {

         Byte[] block = new Byte[64];

         this.ChaCha20.Clear();

         this.ChaCha20.Init(key, nonce, cipherLength);

         this.ChaCha20.Encrypt(block);

         this.Poly1305.Init(block);

         this.iPara.F = 0L;

         this.iPara.w = 0;
      }

      /// <summary>
      /// Pads to a 16-byte boundary with zeros: 20 bytes get 12, and a multiple of 16 gets none.
      /// </summary>
      private void UpdatePadding(Byte[] plainBuffer) {

         Int32 aad_Padding = plainBuffer.Length % 16;

         this.Poly1305.Update(plainBuffer, 0, plainBuffer.Length);

         if (aad_Padding > 0) {

            Byte[] z = new Byte[16 - aad_Padding];

            this.Poly1305.Update(z, 0, z.Length);
         }

         this.iPara.w = 1;
      }

      private Byte[] Crypt(Byte[] data, Boolean isEncrypting) {

         if (this.iPara.w != 2) {

            this.Key(this.iPara.h,
                     this.iPara.j,
                     this.iPara.Y);

            this.UpdatePadding(this.TagTmp);
         }

         if (this.iPara.w == 1) {

            this.iPara.w = 2;
         }

         if (this.iPara.w != 2) {

            throw new CryptographicException("Invalid arguments.");
         }

         if (data == null) {

            data = new Byte[0];
         }

         // F counts bytes over every Crypt call since the last Key; Transform uses it for padding
         // and for the length block.
         this.iPara.F += data.Length;

         // The MAC always covers ciphertext: it is updated after ChaCha20 when encrypting and
         // before it when decrypting.
         if (isEncrypting) {

            this.ChaCha20.Encrypt(data);
            this.Poly1305.Update(data, 0, data.Length);
         }
         else {

            this.Poly1305.Update(data, 0, data.Length);
            this.ChaCha20.Encrypt(data);
         }

         return (Byte[])data;
      }

      /// <summary>
      /// Works on a copy of the slice, so the caller's array stays unchanged.
      /// </summary>
      private Byte[] Transform(Byte[] data, Int32 offset, Int32 length, Byte[] iV, Boolean isEncrypting) {

         Byte[] subData = null;
         
         if ((offset + length) > data.Length) {

            throw new Exception("Offset and length combination goes beyond bounds of array.");
         }

         subData = new Byte[length];
         
         Array.Copy(data, offset, subData, 0, length);

         subData = this.Crypt(subData, isEncrypting);

         if (this.iPara.w != 2) {

            throw new CryptographicException("Invalid arguments");
         }

         Byte[] lengthBytes = new Byte[8];

         // Example: F of 20 gives pad_Text 4, so 12 zero bytes are MACed.
         Int32 pad_Text = (Int32)(this.iPara.F % 16);
         
         if (pad_Text > 0) {

            Byte[] z = new Byte[16 - pad_Text];

            this.Poly1305.Update(z, 0, z.Length);
         }

         // The length block is the TagTmp length followed by the data length, each written as 8
         // little-endian bytes.
         RnY.GetBytes(lengthBytes, (UInt64)this.TagTmp.Length);

         this.Poly1305.Update(lengthBytes, 0, lengthBytes.Length);

         RnY.GetBytes(lengthBytes, (UInt64)this.iPara.F);

         this.Poly1305.Update(lengthBytes, 0, lengthBytes.Length);

         this.Poly1305.Final();

         if (!isEncrypting) {

            if (iV == null || iV.Length == 0) {

               throw new CryptographicException("tag not exists.");
            }

            // TagEquals requires equal lengths, so iV must be the full 16-byte tag to pass.
            if (!RnY.TagEquals(iV, this.Poly1305.Tag())) {

               throw new AppSignException(2001, "Failed to decrypt: invalid cipher/tag.");
            }
         }
         else {

            if (this.iPara.Q == null) {

               this.iPara.Q = new Byte[this.iPara.C / 8];
            }

            // Copies C/8 bytes of the 16-byte tag: 128 copies all of it, 96 copies the first 12.
            Array.Copy(this.Poly1305.Tag(), 0, this.iPara.Q, 0, this.iPara.C / 8);
         }

         // Returning to phase 0 makes the next Crypt key again and MAC TagTmp again.
         this.iPara.w = 0;

         Byte[] cd = (Byte[])subData;

         return (Byte[])cd;
      }

      /// <summary>
      /// Compares both arrays in time that does not depend on where they differ. Arrays of different
      /// lengths never match.
      /// </summary>
      private static Boolean TagEquals(Byte[] expected, Byte[] tag) {

         Int32 diff = expected.Length ^ tag.Length;

         for (Int32 n = 0; n < expected.Length && n < tag.Length; ++n) {

            diff |= expected[n] ^ tag[n];
         }

         return diff == 0;
      }

      /// <summary>
      /// Writes number little-endian into the first 8 bytes: 20 becomes hex 14 followed by seven
      /// zero bytes.
      /// </summary>
      private static void GetBytes(Byte[] buffer, UInt64 number) {

         UInt32 bytes = (UInt32)(number >> 32);

         if (buffer == null || buffer.Length < 8) {

            buffer = new Byte[8];
         }

         for (Int32 n = 0; n < 4; ++n) {

            buffer[n] = (Byte)(number >> n * 8);
         }

         for (Int32 n = 0; n < 4; ++n) {

            buffer[4 + n] = (Byte)(bytes >> n * 8);
         }
      }
   }
}
