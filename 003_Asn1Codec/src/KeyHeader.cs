/*
 * Derives and caches the AES key, the MAC key and a two-byte password verifier for a password and
 * salt, recomputing them only when the password, salt or strength changes. PrepareKeys picks the
 * salt, reusing the stored one when allowed, before calling DeriveKeys; the getters then return
 * the cached results.
 */
namespace Asn1Codec
{
    using System;

    internal sealed class KeyHeader
    {
        internal byte[] AesKey = null;
        internal byte[] MacKey = null;
        internal byte[] PasswordVerifier = null;
        internal int KeyLength = 0;
        internal byte[] Salt = new byte[0];
        internal byte[] CachedSalt = new byte[0];
        internal bool UseCachedSalt = false;

        public KeyHeader()
        {
        }

        public void SetUseCachedSalt(bool value)
        {
            this.UseCachedSalt = value;
        }

        public byte[] GetAesKey()
        {
            object key = this.AesKey;
            return (key as byte[]);
        }

        public byte[] GetMacKey()
        {
            object key = this.MacKey;
            return (byte[]) key;
        }

        public byte[] GetPasswordVerifier()
        {
            object verifier = this.PasswordVerifier;
            return (byte[]) verifier;
        }

        public byte[] GetSalt()
        {
            Array salt = this.Salt;
            return (salt as byte[]);
        }

        public void DeriveKeys(byte[] password, byte[] salt, AesKeyStrength strength)
        {
            object deriver;
            int keyLength;
            object keyData;
            // CachedSalt holds the previous password here. The stored arrays are kept by
            // reference, so a caller that changes them in place affects this comparison.
            if ((!PemEncodingHelper.BytesEqual(password, this.CachedSalt) || !PemEncodingHelper.BytesEqual(salt, this.Salt)) || (this.KeyLength != strength.GetKeyBits()))
            {
                deriver = new KeyDeriver(password, salt, 1000);
                keyLength = strength.GetKeyBits();
                // Derives 2 + 2 × keyLength bytes and splits them: with keyLength 32, bytes 0–31
                // become the AES key, 32–63 the MAC key and 64–65 the verifier.
                keyData = ((KeyDeriver) deriver).DeriveKey(2 + (2 * keyLength));
                this.AesKey = new byte[keyLength];
                this.MacKey = new byte[keyLength];
                this.PasswordVerifier = new byte[2];
                ArrayCopier.Copy((byte[]) keyData, 0, this.AesKey, 0, keyLength);
                ArrayCopier.Copy((byte[]) keyData, keyLength, this.MacKey, 0, keyLength);
                ArrayCopier.Copy(keyData as byte[], keyLength * 2, this.PasswordVerifier, 0, 2);
                this.CachedSalt = password;
                this.Salt = salt;
                this.KeyLength = strength.GetKeyBits();
            }
        }

        public void PrepareKeys(byte[] password, AesKeyStrength strength)
        {
            Array salt = null;
            // A stored salt is reused only if reuse is enabled and it has the size this strength
            // needs; otherwise a fresh random salt of that size is drawn.
            if (this.UseCachedSalt && (this.Salt.Length == strength.GetKeyBytes()))
            {
                salt = this.Salt;
            }
            else
            {
                salt = CryptoHelper.GenerateRandomBytes(strength.GetKeyBytes());
            }
            this.DeriveKeys(password, salt as byte[], strength);
        }

        internal sealed class WorkBlock
        {
            internal uint[] Words;

            internal WorkBlock()
            {
            }
        }
    }
}
