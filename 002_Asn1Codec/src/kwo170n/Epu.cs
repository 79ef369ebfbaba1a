/*
 * Crypto helpers over byte arrays and strings. They cover symmetric AES-family (Rijndael)
 * encryption keyed by a short password or by an explicit key and IV, SHA-1 and SHA-256 digests,
 * HMACs, and protection tied to a Windows data-protection scope. The password-based pair K/S share
 * one key rule: the password is at most 16 characters and is padded with spaces by P before
 * encoding. HMAC goes a, then L, then v to prepare the key, then r to apply the inner and outer
 * hashes. Apart from L, which raises ua, failures are rethrown as plain exceptions carrying only
 * the inner message.
 */
using System;
using System.Data;
using System.Text;
using System.Security.Cryptography;

namespace kwo170n
{
    /// <summary>
    /// Util of Encrypt and Decrypt.
    /// </summary>
	internal class Epu
	{
        private const int BlockSize = 64;
        /// <summary>
        /// 54 and 92 are the HMAC inner and outer pad bytes (0x36 and 0x5C) used in r.
        /// </summary>
        private const int InnerPad = 54;
        private const int OuterPad = 92;

        /// <summary>
        /// Encrypt a string with specfied password and return a <tt>String</tt> object
        /// with encrypted string.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="input">The string to be encrypted.</param>
        /// <returns>The encrypted string.</returns>
        public static string K(string password, byte[] input)
        {
            bool t;
            // Passwords longer than 16 are rejected, and shorter ones are padded, so the key
            // always comes from exactly 16 characters.
            t = aR.h<string>(password, ';', '̛') <= 16;
            if (!t)
            {
                throw new Exception(
                    "The password of encrypt should be less than 16 bit.");
            }

            t = aR.h<string>(password, '˝', 'ʸ') < 16;
            if (t)
            {
                // Example: "abc" becomes "abc" followed by 13 spaces. S pads the same way, so the
                // same short password decrypts what this encrypts.
                password = P(password, ' ', 16);
            }

            object r;
            try
            {
                object s = EFY.L<System.Text.Encoding, string>(nHC.T(772, '̠'), password, 842, 808);

                Rijndael newRijndael =
                    new RijndaelManaged();
                Fkg.l<SymmetricAlgorithm>(newRijndael, s as byte[], 'Ζ', 952);
                // ECB mode uses no IV, so equal plaintext blocks under the same password give
                // equal ciphertext blocks.
                Qn.i<SymmetricAlgorithm>(newRijndael, CipherMode.ECB, 902, 1012);
                nCX.R<SymmetricAlgorithm>(newRijndael, PaddingMode.PKCS7, 'ì', 159);

                ICryptoTransform encryptor = newRijndael.CreateEncryptor();
                var theValue = encryptor.TransformFinalBlock(input, 0, input.Length);

                r = System.Convert.ToBase64String(
                        (byte[])theValue, 0, ((byte[])theValue).Length);
            }
            catch (Exception e)
            {
                object exc = e;
                throw new Exception(
                    "Unable to decrypt value: " + ((Exception)exc).Message);
            }
            return (string)r;
        }

        public static byte[] K(byte[] data)
        {
            try
            {
                SHA1 sHashProvider = new SHA1CryptoServiceProvider();
                return sHashProvider.ComputeHash(data);
            }
            catch (Exception e)
            {
                throw new Exception("Hash SHA1 data failed,");
            }
        }
        public static byte[] u(byte[] data, byte[] key)
        {
            try
            {
                // The second constructor argument selects the managed SHA-1 implementation for the
                // HMAC.
                var hmacsha256 = new HMACSHA1(key, true);
                return hmacsha256.ComputeHash(data);
            }
            catch (Exception e)
            {
                throw new Exception("Hash SHA1 data failed,");
            }
        }

        public static byte[] X(byte[] data, byte[] key)
        {
            try
            {
                var hmacsha256 = new HMACSHA256(key);
                return hmacsha256.ComputeHash(data);
            }
            catch (Exception e)
            {
                throw new Exception("Hash SHA256 data failed,");
            }
        }

        public static byte[] m(byte[] data)
        {
            try
            {
                var mySHA256 = (SHA256)REF.P('ǚ', 476);
                return mySHA256.ComputeHash(data);
            }
            catch (Exception e)
            {
                throw new Exception("Hash SHA256 data failed,");
            }
        }
        /// <summary>
        /// Compute the HMAC. The HMAC result is Base64 encoding.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="data">The data to be encoded.</param>
        /// <param name="algorithm">The hash algorithm to use.</param>
        /// <returns>HMAC using ISO-8859-1 character set.</returns>
        public static string a(string key, string data, string algorithm)
        {
            var s = StringTools.RZ(key, "ISO-8859-1");
            var s2 = StringTools.RZ(data, "ISO-8859-1");
            // Both strings are turned into bytes with ISO-8859-1 before the byte-level overload
            // runs.
            return L((byte[])s, (byte[])s2, algorithm);
        }

        /// <summary>
        /// Compute the HMAC. The HMAC result is Base64 encoding.
        /// </summary>
        /// <param name="key">the key.</param>
        /// <param name="data">the data to be encoded.</param>
        /// <param name="algorithm">the hash algorithm to use.</param>
        /// <returns>HMAC using ISO-8859-1 character set.</returns>
        public static string L(byte[] key, byte[] data, string algorithm)
        {
            String returnValue = "";
            try
            {
                // The algorithm name is resolved twice, once to prepare the key in v and once for
                // the two hashes in r. The result is text-encoded by StringTools.jI.
                returnValue = StringTools.jI(
                    r(EnR.Q<string>(algorithm, 269, 306),
                    v(EnR.Q<string>(algorithm, 965, 1018), key), data));
            }
            catch (Exception x)
            {
                // Any failure is reported as code "602", including an unknown algorithm name, so
                // the original exception is not passed on.
                throw new ua("602", 
                    "Cryptographic packages not available, unable to compute HMAC");
            }

            return returnValue;
        }
        /// <summary>
        /// Decrypt a string with specfied password and return a <tt>String</tt> object
        /// with decrypted string.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="input">The string to be decrypted.</param>
        /// <returns>The decrypted string.</returns>
        public static byte[] S(string password, string input)
        {
            if (aR.h<string>(password, 'Ύ', 'ϫ') > 16)
            {
                throw new Exception(
                    "The password of decrypt should be less than 16 bit.");
            }

            if (aR.h<string>(password, 'ɧ', 'Ȃ') < 16)
            {
                password = P(password, ' ', 16);
            }

            try
            {
                // The key bytes come from the same encoding call used in K, which a round trip
                // needs.
                var pwdbytes = nHC.T(447, 'ƛ').GetBytes(password);

                Rijndael newRijndael = new RijndaelManaged();
                Fkg.l<SymmetricAlgorithm>(newRijndael, pwdbytes, '̼', 786);
                Qn.i<SymmetricAlgorithm>(newRijndael, CipherMode.ECB, 396, 510);
                nCX.R<SymmetricAlgorithm>(newRijndael, PaddingMode.PKCS7, 'ȿ', 588);

                ICryptoTransform decryptor = newRijndael.CreateDecryptor();
                var inputBytes = System.Convert.FromBase64String(input);
                return decryptor.TransformFinalBlock(
                        inputBytes, 0, inputBytes.Length);
            }
            catch (Exception e)
            {
                throw new Exception(
                    "Unable to decrypt value: " + e.Message);
            }
        }

        /// <summary>
        /// Encrypt data with specfied key and iv and return a <tt>String</tt> object
        /// with the iv followed by the encrypted data.
        /// </summary>
        /// <param name="input">The data to be encrypted.</param>
        /// <param name="iv">The iv.</param>
        /// <param name="key">The key.</param>
        /// <returns>The encrypted string.</returns>
        public static string i(byte[] input, byte[] iv, byte[] key)
        {
            try
            {
                var rijndael = new RijndaelManaged();
                aX.t<SymmetricAlgorithm>(rijndael, iv, 866, '̞');
                Fkg.l<SymmetricAlgorithm>(rijndael, key, 'Œ', 380);
                Qn.i<SymmetricAlgorithm>(rijndael, CipherMode.CBC, 290, 336);
                nCX.R<SymmetricAlgorithm>(rijndael, PaddingMode.PKCS7, '\u00A0', 211);

                var encryptor = rijndael.CreateEncryptor();
                var returnValue = encryptor.TransformFinalBlock(input, 0, input.Length);

                byte[] returnValue2 = null;
                // The output holds the IV first, then the ciphertext. Example: a 16-byte IV and 20
                // bytes of input give 32 bytes of PKCS7-padded ciphertext, 48 bytes in all, and 64
                // Base64 characters.
                returnValue2 = new byte[((byte[])returnValue).Length + iv.Length];

                FnE.I<Array, Array>(iv, 0, (byte[])returnValue2, 0, iv.Length, 780, 776);
                Buffer.BlockCopy(
                    (Array)returnValue, 0, returnValue2, iv.Length,
                    ((byte[])returnValue).Length);

                return System.Convert.ToBase64String((byte[])returnValue2);
            }
            catch (Exception e)
            {
                throw new Exception("Unable to decrypt value: " + e.Message);
            }
        }

        /// <summary>
        /// Decrypt data with specfied key and iv and return a <tt>String</tt> object
        /// with decrypted string.
        /// </summary>
        /// <param name="input">The data to be decrypted, starting with a 16 byte prefix.</param>
        /// <param name="iv">The iv.</param>
        /// <param name="key">The key.</param>
        /// <returns>The decrypted string.</returns>
        public static string f(byte[] input, byte[] iv, byte[] key)
        {
            try
            {
                var rijndael = new RijndaelManaged();
                aX.t<SymmetricAlgorithm>(rijndael, iv, 414, 'Ǣ');
                Fkg.l<SymmetricAlgorithm>(rijndael, key, '̼', 786);
                Qn.i<SymmetricAlgorithm>(rijndael, CipherMode.CBC, 910, 1020);
                nCX.R<SymmetricAlgorithm>(rijndael, PaddingMode.PKCS7, 'ī', 344);
                // The first 16 bytes of input are skipped as the prefix that i writes, but
                // decryption uses the iv argument. Pairing with i therefore needs a 16-byte IV
                // that is passed again here.
                return nHC.T(313, 'ĝ').GetString(
                    RvR.m<SymmetricAlgorithm>(rijndael, '˕', 'ʎ').TransformFinalBlock(
                        input, 16, input.Length - 16));
            }
            catch (Exception e)
            {
                throw new Exception("Unable to decrypt value: " + e.Message);
            }
        }

        /// <summary>
        /// Encrypt a string using Windows Platfrom default cryto.
        /// </summary>
        /// <param name="value">The string to be Encrypted.</param>
        /// <param name="password">The password.</param>
        /// <param name="machineStore">Whether use machine store to encrypt.</param>
        /// <returns>The encrypted string.</returns>
        public static string v(string value, string password, bool machineStore)
        {
            try
            {
                var keyBytes = EFY.L<System.Text.Encoding, string>(nHC.T(768, '̤'), value, 239, 141);
                var entropyBytes = EFY.L<System.Text.Encoding, string>(nHC.T(614, 'ɂ'), password, 245, 151);
                // The password bytes go in as entropy along with the scope. The same password and
                // scope must be passed to y to reverse this.
                var encryptedBytes = RjO.l((object)keyBytes as byte[], entropyBytes as byte[],
                    machineStore ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser, '|', 14);
                return System.Convert.ToBase64String((object)encryptedBytes as byte[]);
            }
            catch (Exception e1)
            {
                throw new Exception(
                    "Unable to encrypt value: " + ((Exception)e1).Message);
            }
        }

        /// <summary>
        /// Decrypt a string using Windows Platfrom default cryto.
        /// </summary>
        /// <param name="value">The string to be decrypted.</param>
        /// <param name="password">The password.</param>
        /// <param name="machineStore">Whether use machine store to decrypt.</param>
        /// <returns>The decrypted string.</returns>
        public static string y(string value, string password, bool machineStore)
        {
            try
            {
                var inputBytes = MelmeTro.AppOps.DeleteUserConnection.n<string>(value, 802, '̌');
                var entropyBytes = EFY.L<System.Text.Encoding,System.String>(nHC.T(523, 'ȯ'), password, 493, 399);
                // The value is decoded by the MelmeTro call before RjO.l, and the resulting bytes
                // are turned back into text with the encoding from nHC.T.
                var decryptedBytes =
                    RjO.l((byte[])inputBytes, (byte[])entropyBytes, machineStore ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser, '̦', 853);
                return nHC.T(150, '²').GetString((byte[])decryptedBytes);
            }
            catch (Exception e1)
            {
                throw new Exception(
                    "Unable to encrypt value: " + ((Exception)e1).Message);
            }
        }

        /// <summary>
        /// Pad the string to specified length.
        /// </summary>
        /// <param name="str">The original string.</param>
        /// <param name="padding">The char that used to pad to the string.</param>
        /// <param name="length">The string length after pad.</param>
        /// <returns>The padded string.</returns>
        public static string P(string str, char padding, int length)
        {
            var returnValue = (Object)str;
            var j = aR.h<string>(str, 'Ś', 'Ŀ');

            // One padding character is appended per step, from the value aR.h gives for str up to
            // length. A string already at or beyond length comes back unchanged.
            for (; j < length; j++)
            {
                returnValue = ConcatProxy.K<object, object>((string)returnValue, (object)padding, 'ˍ', 'ʲ');
            }

            return returnValue as string;
        }

        // Compute the HMAC of the applied data with a prepared 64 byte key.
        internal static byte[] r(HashAlgorithm algorithm, byte[] key, byte[] applied)
        {
            // key must have at least 64 bytes. v always returns exactly 64, which this loop and
            // the one for opad need.
            byte[] ipad = new byte[64]; // 64
            for (var i = 0; i < 64; i++)
            {
                ipad[i] = (byte)(key[i] ^ InnerPad); // 54
            }

            var opad = new byte[64]; // 64
            for (var i = 0; i < 64; i++)
            {
                opad[i] = (byte)(key[i] ^ OuterPad); // 92
            }

            // Append the message to the ipad, 
            // and create hash value using the specfied algorithm.
            byte[] newApplied = new byte[64 + applied.Length];
            E.T(ipad, 0, newApplied, 0, 64);
            E.T(applied, 0, newApplied, 64, applied.Length);
            // The inner hash covers ipad followed by the message. The outer hash covers opad
            // followed by that inner result, and the same algorithm instance is used for both.
            var hashValue = ComputeHashProxy.t<HashAlgorithm>(algorithm, newApplied, 466, 452);

            // Append the opad to the hash value, 
            // and create hash value using the specfied algorithm.
            var o = new byte[64 + ((byte[])hashValue).Length];
            E.T(opad, 0, o, 0, 64);
            E.T((Array)hashValue, 0, o, 64, ((byte[])hashValue).Length);
            return ComputeHashProxy.t<HashAlgorithm>(algorithm, (byte[])o, 848, 838);
        }

        // Hash the key if it is too long, then pad it with zeros to 64 bytes.
        internal static byte[] v(HashAlgorithm algorithm, byte[] key)
        {
            if (key.Length > 64)
            {
                // Keys over 64 bytes are replaced by their hash first, so a long key and its
                // digest give the same HMAC.
                key = ComputeHashProxy.t<HashAlgorithm>(algorithm, key, 972, 986);
            }

            var returnValue = new byte[64];
            // The key is copied into a zero-filled 64-byte array. Example: a 20-byte key fills
            // bytes 0 to 19, and the other 44 stay zero.
            E.T((Array)key, 0, (Array)returnValue, 0, MathMinProxy.j(64, key.Length, 387, 497));

            return returnValue;
        }
    }
}
