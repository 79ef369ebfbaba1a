/*
 * Derives AES keys from a password and salt with KeyDerivation3 at 1000 iterations. The derived
 * bytes are split into an encryption key, an authentication key and a 2-byte password verifier.
 * The last password, salt and key size are remembered, so a repeated request reuses the existing
 * keys. Initialize chooses the salt itself, either reusing the stored one or generating a random
 * one. Until DeriveKeys or Initialize has run, the key getters return null.
 */
namespace Asn1Codec
{
    internal sealed class PasswordKeyDeriver
    {
        internal byte[] EncryptionKey = null;
        internal byte[] AuthKey = null;
        internal byte[] PasswordVerifier = null;
        internal int KeySize = 0;
        internal byte[] Salt = new byte[0];
        internal byte[] LastPassword = new byte[0];
        internal bool ReuseSalt = false;

        public PasswordKeyDeriver()
        {
        }

        public void SetReuseSalt(bool value)
        {
            ReuseSalt = value;
        }

        public byte[] GetEncryptionKey()
        {
            return EncryptionKey;
        }

        public byte[] GetAuthKey()
        {
            return AuthKey;
        }

        public byte[] GetPasswordVerifier()
        {
            return PasswordVerifier;
        }

        public byte[] GetSalt()
        {
            return Salt;
        }

        public void DeriveKeys(byte[] password, byte[] salt, AesKeyStrength strength)
        {
            // On a repeat request with the same password bytes, salt and key length, the existing
            // keys are kept. On the first call the empty salt and KeySize 0 prevent a match.
            if (BufferHelper.c(password, this.LastPassword) && BufferHelper.c(salt, Salt) && KeySize == strength.KeyLength())
            {
                return;
            }
            KeyDerivation3 deriver = new KeyDerivation3(password, salt, 1000);
            int keyLength = strength.KeyLength();
            // For a 32-byte key this derives 66 bytes: bytes 0-31 are the encryption key, 32-63
            // the authentication key and 64-65 the verifier.
            byte[] derived = deriver.DeriveBytes(2 + 2 * keyLength);
            EncryptionKey = new byte[keyLength];
            AuthKey = new byte[keyLength];
            PasswordVerifier = new byte[2];
            ArrayCopier2.CopyArray(derived, 0, EncryptionKey, 0, keyLength);
            ArrayCopier2.CopyArray(derived, keyLength, AuthKey, 0, keyLength);
            ArrayCopier2.CopyArray(derived, keyLength * 2, PasswordVerifier, 0, 2);
            // The caller's arrays are stored by reference, not copied. Changing them later changes
            // what the next cache check compares against.
            this.LastPassword = password;
            Salt = salt;
            KeySize = strength.KeyLength();
        }

        public void Initialize(byte[] password, AesKeyStrength strength)
        {
            byte[] salt;
            // The stored salt is reused only if its length matches the requested strength. For
            // example, moving from strength 1 (8-byte salt) to strength 3 (16-byte salt) forces a
            // new random salt.
            if (ReuseSalt && Salt.Length == strength.SaltLength())
            {
                salt = Salt;
            }
            else
            {
                salt = CryptoHelper.GenerateRandomBytes(strength.SaltLength());
            }
            DeriveKeys(password, salt, strength);
        }

        internal sealed class PendingBuffer
        {
            internal System.IO.MemoryStream BufferStream;

            internal PendingBuffer()
            {
            }
        }
    }
}
