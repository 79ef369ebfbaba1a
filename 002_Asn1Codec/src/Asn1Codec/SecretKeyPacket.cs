/*
 * Holds the secret part of an OpenPGP secret-key or secret-subkey packet and moves it between
 * three forms: platform key-parameter structs for RSA, DSA and ElGamal, cleartext MPI fields, and
 * the raw protected bytes that go on the wire. SetPublicKeyParameters loads the cleartext MPIs,
 * Encrypt serializes and protects them into the raw buffer, and WriteBody emits that buffer.
 * ParseBody captures the raw buffer, Decrypt checks it and unpacks it into the MPI fields, and
 * ToPublicKeyParameters returns them as platform parameters. Version 4 keys are protected with one
 * CFB pass over all MPIs, while version 3 RSA keys use per-MPI CFB with cleartext length headers.
 * Each public getter calls the base ReadPacket before returning a field, and each setter calls the
 * base StartReading after storing one.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Secret half of an OpenPGP key packet. The public fields come from the base class; this class
    /// keeps the S2K usage octet, the cipher id, the S2K specifier and the secret MPIs, plus the
    /// raw (possibly encrypted) secret bytes in keyMaterial.Secondary, which is what gets written and
    /// parsed.
    /// </summary>
    internal partial class SecretKeyPacket : PublicKeyPacket
    {
        /// <summary>
        /// S2K usage octet. 0 means the secret data is in clear, 254 and 255 mean a cipher id and
        /// an S2K specifier follow, and any other value is itself taken as the cipher id (see
        /// ParseBody).
        /// </summary>
        private int s2kUsage;

        /// <summary>
        /// Cipher id used by Encrypt and Decrypt and returned by ContributorUri. ParseBody sets it
        /// to 0 for usage 0 and to the usage octet for the legacy usages.
        /// </summary>
        private int symmetricAlgorithmId;

        /// <summary>
        /// S2K specifier, written and parsed only when usage is 254 or 255. MarkComplete returns
        /// it, and Encrypt and Decrypt derive the key through it for those two usages.
        /// </summary>
        private S2k s2k;

        /// <summary>
        /// RSA secret exponent d. GetSecretMpi and GetLength read it, and this class's SetSubprime
        /// writes it; base.SetSubprime is a different member, used for q.
        /// </summary>
        private ByteBuffer3 secretExponent;

        /// <summary>
        /// Secret value x for DSA (17) and ElGamal (16), used through StartReading,
        /// GetExponentLength and SetExponent2.
        /// </summary>
        private ByteBuffer3 secretValue;

        /// <summary>
        /// Primary holds the RSA coefficient u (GetDivFlag, ClearState, SetKeyMaterialMpi);
        /// Secondary holds the wire bytes described above.
        /// </summary>
        private AsnIntegerEncoder.KeyMaterial keyMaterial;

        /// <summary>
        /// New packets default to usage 254 with cipher id 3 and no raw secret bytes. Encrypt must
        /// run before WriteBody, because WriteBody rejects an empty Secondary with 113.
        /// </summary>
        public SecretKeyPacket()
        {
            s2k = new S2k();
            keyMaterial.Secondary = new ByteBuffer3();
            secretExponent = new ByteBuffer3();
            keyMaterial.Primary = new ByteBuffer3();
            secretValue = new ByteBuffer3();
            SetLength(5);
            s2kUsage = 254;
            symmetricAlgorithmId = 3;
            unusedCount = 0;
        }

        /// <summary>
        /// Returns the S2K usage octet, not the public-key algorithm. base.GetAlgorithm() returns
        /// the latter, and this class uses both, so check which one a call reaches.
        /// </summary>
        public int GetAlgorithm()
        {
            ((OpenPgpPacket)this).ReadPacket();
            return s2kUsage;
        }

        /// <summary>
        /// The base StartReading call happens only on a real change; setting the same value again
        /// does nothing.
        /// </summary>
        public void SetS2kUsage(int value)
        {
            if (s2kUsage != value)
            {
                s2kUsage = value;
                ((OpenPgpPacket)this).StartReading();
            }
        }

        /// <summary>
        /// Returns symmetricAlgorithmId, the cipher id that Encrypt and Decrypt pass to
        /// CreateSymmetricAlgorithm and GetSymmetricKeySize.
        /// </summary>
        public int ContributorUri()
        {
            ((OpenPgpPacket)this).ReadPacket();
            return symmetricAlgorithmId;
        }

        public void SetSymmetricAlgorithmId(int value)
        {
            if (symmetricAlgorithmId != value)
            {
                symmetricAlgorithmId = value;
                ((OpenPgpPacket)this).StartReading();
            }
        }

        public S2k MarkComplete()
        {
            ((OpenPgpPacket)this).ReadPacket();
            return s2k;
        }

        public byte[] GetSecretMpi()
        {
            ((OpenPgpPacket)this).ReadPacket();
            return secretExponent.r();
        }

        public int GetLength()
        {
            ((OpenPgpPacket)this).ReadPacket();
            return secretExponent.Q();
        }

        /// <summary>
        /// Stores d. SetPublicKeyParameters calls this member without base., while base.SetSubprime
        /// stores q.
        /// </summary>
        public void SetSubprime(byte[] data, int length)
        {
            secretExponent.B(data, length);
            ((OpenPgpPacket)this).StartReading();
        }

        public byte[] GetDivFlag()
        {
            ((OpenPgpPacket)this).ReadPacket();
            return keyMaterial.Primary.r();
        }

        public int ClearState()
        {
            ((OpenPgpPacket)this).ReadPacket();
            return keyMaterial.Primary.Q();
        }

        /// <summary>
        /// Stores u in keyMaterial.Primary only. The wire bytes in Secondary are left as they are,
        /// so u reaches the output only after a later Encrypt.
        /// </summary>
        public void SetKeyMaterialMpi(byte[] data, int length)
        {
            keyMaterial.Primary.B(data, length);
            ((OpenPgpPacket)this).StartReading();
        }

        /// <summary>
        /// Returns x for DSA and ElGamal. It shares its name with the base StartReading, which the
        /// getters and setters reach through the cast to OpenPgpPacket.
        /// </summary>
        public byte[] StartReading()
        {
            ((OpenPgpPacket)this).ReadPacket();
            return secretValue.r();
        }

        public int GetExponentLength()
        {
            ((OpenPgpPacket)this).ReadPacket();
            return secretValue.Q();
        }

        public void SetExponent2(byte[] data, int length)
        {
            secretValue.B(data, length);
            ((OpenPgpPacket)this).StartReading();
        }

        /// <summary>
        /// Returns unusedCount, which WriteBody and ParseBody set to the position right after the
        /// public-key fields, where the secret-key fields begin. GetRoot and ReadPacket run first.
        /// </summary>
        public override int GetBodyLength()
        {
            GetRoot();
            ((OpenPgpPacket)this).ReadPacket();
            return unusedCount;
        }

        /// <summary>
        /// True when cleartext secret MPIs are loaded: d and u for RSA, or x for DSA and ElGamal.
        /// Encrypt requires this, and ToPublicKeyParameters calls Decrypt when it is false.
        /// </summary>
        public bool GetPassword()
        {
            return (GetLength() > 0 && ClearState() > 0) || GetExponentLength() > 0;
        }

        /// <summary>
        /// The base public parameters are unboxed into a struct copy, the secret MPIs are added,
        /// and the copy is returned boxed. The password is used only when the MPIs are not already
        /// loaded.
        /// </summary>
        public object ToPublicKeyParameters(string password)
        {
            object parameters = GetPublicKeyParameters();
            if (!GetPassword())
            {
                Decrypt(password);
            }
            CheckVersion(GetVersion());
            // Switches on the public-key algorithm from the base class: 1 to 3 are RSA, 17 is DSA
            // and 16 is ElGamal. Any other id falls through to the 109 error below.
            switch (base.GetAlgorithm())
            {
                case 1:
                case 2:
                case 3:
                {
                    RSAParameters rsaParameters = (RSAParameters)parameters;
                    rsaParameters.D = GetSecretMpi();
                    // ReadPacket() supplies p here: the bytes SetPrime stored, which Encrypt
                    // writes as the second MPI.
                    rsaParameters.P = ReadPacket();
                    rsaParameters.Q = base.GetDivFlag();
                    return rsaParameters;
                }
                case 17:
                {
                    DSAParameters dsaParameters = (DSAParameters)parameters;
                    dsaParameters.X = StartReading();
                    return dsaParameters;
                }
                case 16:
                {
                    ElGamalParameters elGamalParameters = (ElGamalParameters)parameters;
                    elGamalParameters.PrivateValue = StartReading();
                    return elGamalParameters;
                }
            }
            ByteBuffer3 message = new ByteBuffer3();
            message.x("Unsupport public-key algorithms: ");
            message.l(CryptoHelper4.GetPublicKeyAlgorithmName(base.GetAlgorithm()));
            throw new OpmlException(109, message.o());
        }

        /// <summary>
        /// The base class takes the public parameters first; then the secret MPIs are stored and
        /// the algorithm id is recorded. The RSAParameters swap acts on an unboxed copy of the
        /// struct, so the caller's value keeps its own P/Q order.
        /// </summary>
        public override void SetPublicKeyParameters(object parameters)
        {
            base.SetPublicKeyParameters(parameters);
            if (parameters is RSAParameters)
            {
                RSAParameters rsaParameters = (RSAParameters)parameters;
                // OpenPGP stores p < q (u is p^-1 mod q, and gpg's CRT relies on it), while the
                // platform may give P > Q, so the smaller prime is stored as p.
                if (new BigNumber(1, rsaParameters.P).CompareTo(new BigNumber(1, rsaParameters.Q)) > 0)
                {
                    byte[] larger = rsaParameters.P;
                    rsaParameters.P = rsaParameters.Q;
                    rsaParameters.Q = larger;
                }
                // d, p and q must be stored before u is computed, because u is derived from the
                // stored p and q read back through ReadPacket() and base.GetDivFlag().
                SetSubprime(rsaParameters.D, rsaParameters.D.Length);
                SetPrime(rsaParameters.P, rsaParameters.P.Length);
                base.SetSubprime(rsaParameters.Q, rsaParameters.Q.Length);
                ByteBuffer3 coefficient = new ByteBuffer3();
                coefficient.F(CryptoHelper4.ToByteArray(new BigNumber(1, ReadPacket()).Y(new BigNumber(1, base.GetDivFlag()))));
                SetKeyMaterialMpi(coefficient.r(), coefficient.Q());
                // Every RSA input is recorded as algorithm id 1.
                SetAlgorithm(1);
            }
            else if (parameters is DSAParameters)
            {
                DSAParameters dsaParameters = (DSAParameters)parameters;
                SetExponent2(dsaParameters.X, dsaParameters.X.Length);
                SetAlgorithm(17);
            }
            else
            {
                // Anything other than RSA, DSA or ElGamal parameters is rejected with 109.
                if (!(parameters is ElGamalParameters))
                {
                    ByteBuffer3 message = new ByteBuffer3();
                    message.x("Unsupport public-key algorithms: ");
                    message.l(CryptoHelper4.GetPublicKeyAlgorithmName(base.GetAlgorithm()));
                    throw new OpmlException(109, message.o());
                }
                ElGamalParameters elGamalParameters = (ElGamalParameters)parameters;
                SetExponent2(elGamalParameters.PrivateValue, elGamalParameters.PrivateValue.Length);
                SetAlgorithm(16);
            }
        }

        /// <summary>
        /// Serializes the clear secret MPIs, appends a checksum (a 20-byte hash for usage 254,
        /// otherwise a 2-byte sum), then encrypts with CFB and no padding when usage is non-zero.
        /// The result, with the IV in front, replaces keyMaterial.Secondary.
        /// </summary>
        public void Encrypt(string password)
        {
            // The version is checked first, so a packet of, say, version 2 fails with 108 before
            // any work.
            CheckVersion(GetVersion());
            // Encryption starts from the cleartext MPIs, so Decrypt or SetPublicKeyParameters must
            // have run first; otherwise the call fails with 508.
            if (!GetPassword())
            {
                throw new OpmlException(508, "Have not decrypted, should not happen!");
            }
            // An empty password is accepted only with usage 0, where no cipher is applied.
            if (CryptoHelper4.IsNullOrEmptyPath(password) && GetAlgorithm() != 0)
            {
                throw new OpmlException(122, CryptoHelper4.GetErrorMessage(122));
            }
            // Version 3 keys take the per-MPI path, and EncryptV3 also overwrites the usage octet.
            if (GetVersion() == 3)
            {
                EncryptV3(password);
                return;
            }
            ByteBuffer3 secretData = new ByteBuffer3();
            try
            {
                // MPIs are serialized as d, p, q, u for RSA, or x alone for DSA and ElGamal.
                // Decrypt reads them back in this same order.
                switch (base.GetAlgorithm())
                {
                    case 1:
                    case 2:
                    case 3:
                        // GetLength, base.GetLength, GetSubprimeByteCount and ClearState give the
                        // byte counts of d, p, q and u.
                        OpenPgpPacket.WriteMpiWithBytes(secretData, GetSecretMpi(), GetLength());
                        OpenPgpPacket.WriteMpiWithBytes(secretData, ReadPacket(), base.GetLength());
                        OpenPgpPacket.WriteMpiWithBytes(secretData, base.GetDivFlag(), GetSubprimeByteCount());
                        OpenPgpPacket.WriteMpiWithBytes(secretData, GetDivFlag(), ClearState());
                        break;
                    case 17:
                    case 16:
                        OpenPgpPacket.WriteMpiWithBytes(secretData, StartReading(), GetExponentLength());
                        break;
                    default:
                        {
                            ByteBuffer3 message = new ByteBuffer3();
                            message.x("Unsupport public-key algorithms: ");
                            message.l(CryptoHelper4.GetPublicKeyAlgorithmName(base.GetAlgorithm()));
                            throw new OpmlException(109, message.o());
                        }
                }
                // Usage 254 appends a 20-byte digest from hash id 2; every other usage, including
                // 0, appends a 2-byte checksum. Decrypt chooses the check size by the same test.
                if (GetAlgorithm() == 254)
                {
                    HashAlgorithm hashAlgorithm = CryptoHelper4.CreateHashAlgorithm(2);
                    CryptoHelper4.ApplyHashTransform(hashAlgorithm, secretData.r(), secretData.Q());
                    CryptoHelper4.WriteHashDigest(hashAlgorithm, secretData);
                }
                else
                {
                    CryptoHelper4.WriteChecksum(secretData.r(), secretData.Q(), secretData);
                }
                // Usage 0 stops here, leaving the MPIs and checksum in clear.
                if (GetAlgorithm() != 0)
                {
                    SymmetricAlgorithm symmetricAlgorithm = CryptoHelper4.CreateSymmetricAlgorithm(ContributorUri());
                    ByteBuffer3 key = new ByteBuffer3();
                    // Usages 254 and 255 derive the key through the S2K specifier with the
                    // cipher's key size. Legacy usages hash the passphrase once with hash id 1 and
                    // use that digest as the key.
                    if (GetAlgorithm() == 254 || GetAlgorithm() == 255)
                    {
                        MarkComplete().l(key, password, CryptoHelper4.GetSymmetricKeySize(ContributorUri()));
                    }
                    else
                    {
                        ByteBuffer3 passphrase = new ByteBuffer3();
                        CryptoHelper4.AppendEncodedString(passphrase, password);
                        HashAlgorithm hashAlgorithm = CryptoHelper4.CreateHashAlgorithm(1);
                        CryptoHelper4.ApplyHashTransform(hashAlgorithm, passphrase.r(), passphrase.Q());
                        CryptoHelper4.WriteHashDigest(hashAlgorithm, key);
                    }
                    // Decrypt splits the check off the end of the decrypted data, so no padding
                    // may be added here.
                    CryptoHelper4.SetCipherMode(symmetricAlgorithm, CipherMode.CFB);
                    CryptoHelper4.SetPaddingMode(symmetricAlgorithm, PaddingMode.None);
                    ByteBuffer3 iv = new ByteBuffer3();
                    // The IV is one cipher block long. GetBlockSize gives bits, so a 64-bit block
                    // yields 8 bytes and a 128-bit block yields 16.
                    CryptoHelper4.AppendInt(iv, CryptoHelper4.GetBlockSize(symmetricAlgorithm) / 8);
                    object encryptor = DsaEncodedKey.CreateTransform<SymmetricAlgorithm>(symmetricAlgorithm, key.r(), iv.r(), 691, 'ˣ');
                    ByteBuffer3 encrypted = new ByteBuffer3();
                    encrypted.F(((ICryptoTransform)encryptor).TransformFinalBlock(secretData.r(), 0, secretData.Q()));
                    // secretData is rebuilt as the IV followed by the ciphertext. Decrypt expects
                    // this layout and takes the first block-size bytes as the IV.
                    secretData.l();
                    secretData.S(iv.r(), iv.Q());
                    secretData.S(encrypted.r(), encrypted.Q());
                }
                // keyMaterial.Secondary now holds exactly the bytes WriteBody emits after the usage,
                // cipher and S2K fields.
                keyMaterial.Secondary.B(secretData.r(), secretData.Q());
                ((OpenPgpPacket)this).StartReading();
            }
            catch (Exception ex)
            {
                // Every failure, including the 109 thrown above, surfaces as 123 with the original
                // exception inside.
                throw new OpmlException(ex, 123, CryptoHelper4.GetErrorMessage(123));
            }
        }

        public void Decrypt(string password)
        {
            CheckVersion(GetVersion());
            // Raw secret bytes must be present, either from ParseBody or from an earlier Encrypt.
            if (keyMaterial.Secondary.Q() <= 0)
            {
                throw new OpmlException(508, "No secret key data, should not happen!");
            }
            if (CryptoHelper4.IsNullOrEmptyPath(password) && GetAlgorithm() != 0)
            {
                throw new OpmlException(122, CryptoHelper4.GetErrorMessage(122));
            }
            // A version 3 key with usage 0 is not routed to DecryptV3; it takes the plain path
            // below.
            if (GetVersion() == 3 && GetAlgorithm() != 0)
            {
                DecryptV3(password);
                return;
            }
            ByteBuffer3 expectedCheck = new ByteBuffer3();
            ByteBuffer3 secretData = new ByteBuffer3();
            try
            {
                if (GetAlgorithm() == 0)
                {
                    // For usage 0 the raw bytes are the MPIs followed by a 2-byte checksum. For
                    // example, 130 bytes split into 128 bytes of MPIs and 2 of checksum.
                    secretData.B(keyMaterial.Secondary.r(), keyMaterial.Secondary.Q() - 2);
                    expectedCheck.B(keyMaterial.Secondary.hs(keyMaterial.Secondary.Q() - 2), 2);
                }
                else
                {
                    SymmetricAlgorithm symmetricAlgorithm = CryptoHelper4.CreateSymmetricAlgorithm(ContributorUri());
                    ByteBuffer3 key = new ByteBuffer3();
                    if (GetAlgorithm() == 254 || GetAlgorithm() == 255)
                    {
                        MarkComplete().l(key, password, CryptoHelper4.GetSymmetricKeySize(ContributorUri()));
                    }
                    else
                    {
                        ByteBuffer3 passphrase = new ByteBuffer3();
                        CryptoHelper4.AppendEncodedString(passphrase, password);
                        HashAlgorithm hashAlgorithm = CryptoHelper4.CreateHashAlgorithm(1);
                        CryptoHelper4.ApplyHashTransform(hashAlgorithm, passphrase.r(), passphrase.Q());
                        CryptoHelper4.WriteHashDigest(hashAlgorithm, key);
                    }
                    CryptoHelper4.SetCipherMode(symmetricAlgorithm, CipherMode.CFB);
                    CryptoHelper4.SetPaddingMode(symmetricAlgorithm, PaddingMode.None);
                    // The first block-size bytes of the raw data are the IV, and the rest is
                    // decrypted in one pass with the derived key.
                    ICryptoTransform cryptoTransform = FeedRequestHandler.DecryptWith(symmetricAlgorithm, key.r(), BufferHelper.F(keyMaterial.Secondary.r(), 0, CryptoHelper4.GetBlockSize(symmetricAlgorithm) / 8), 941, 978);
                    secretData.F(cryptoTransform.TransformFinalBlock(keyMaterial.Secondary.r(), CryptoHelper4.GetBlockSize(symmetricAlgorithm) / 8, keyMaterial.Secondary.Q() - CryptoHelper4.GetBlockSize(symmetricAlgorithm) / 8));
                    // The check is split off the end: 20 bytes for usage 254, otherwise 2. For
                    // example, an 8-byte IV and 150 raw bytes give 142 decrypted bytes: 122 of
                    // MPIs and a 20-byte digest.
                    expectedCheck.B(secretData.hs(secretData.Q() - ((GetAlgorithm() == 254) ? 20 : 2)), (GetAlgorithm() == 254) ? 20 : 2);
                    secretData.hF(secretData.Q() - expectedCheck.Q());
                }
                // The check size decides the comparison: 2 bytes means a recomputed checksum;
                // anything else means a recomputed hash-id-2 digest.
                if (expectedCheck.Q() == 2)
                {
                    ByteBuffer3 actualCheck = new ByteBuffer3();
                    CryptoHelper4.WriteChecksum(secretData.r(), secretData.Q(), actualCheck);
                    if (!expectedCheck.z(actualCheck.r(), actualCheck.Q()))
                    {
                        // Both kinds of check report a mismatch as 122.
                        throw new OpmlException(122, CryptoHelper4.GetErrorMessage(122));
                    }
                }
                else
                {
                    HashAlgorithm hashAlgorithm = CryptoHelper4.CreateHashAlgorithm(2);
                    CryptoHelper4.ApplyHashTransform(hashAlgorithm, secretData.r(), secretData.Q());
                    ByteBuffer3 actualCheck = new ByteBuffer3();
                    CryptoHelper4.WriteHashDigest(hashAlgorithm, actualCheck);
                    if (!actualCheck.z(expectedCheck.r(), expectedCheck.Q()))
                    {
                        throw new OpmlException(122, CryptoHelper4.GetErrorMessage(122));
                    }
                }
                // The verified plaintext is fed to a scratch packet reader so the MPIs can be read
                // in the order Encrypt wrote them. The old field values are cleared before
                // reading.
                OpenPgpPacket reader = new OpenPgpPacket();
                reader.Append(secretData.r(), secretData.Q());
                switch (base.GetAlgorithm())
                {
                    case 1:
                    case 2:
                    case 3:
                        secretExponent.l();
                        prime.l();
                        subprime.l();
                        keyMaterial.Primary.l();
                        reader.ReadMpiTrimmed(secretExponent);
                        reader.ReadMpiTrimmed(prime);
                        reader.ReadMpiTrimmed(subprime);
                        reader.ReadMpiTrimmed(keyMaterial.Primary);
                        break;
                    case 17:
                    case 16:
                        secretValue.l();
                        reader.ReadMpiTrimmed(secretValue);
                        break;
                    default:
                        {
                            ByteBuffer3 message = new ByteBuffer3();
                            message.x("Unsupport public-key algorithms: ");
                            message.l(CryptoHelper4.GetPublicKeyAlgorithmName(base.GetAlgorithm()));
                            throw new OpmlException(109, message.o());
                        }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a check mismatch and an unsupported algorithm, is
                // rethrown as 122 wrapping the original exception.
                throw new OpmlException(ex, 122, CryptoHelper4.GetErrorMessage(122));
            }
        }

        /// <summary>
        /// Version 3 layout in keyMaterial.Secondary: an IV of one cipher block, then d, p, q and
        /// u, each as a cleartext length header with an encrypted body, then a 2-byte checksum. The
        /// key is a single hash (id 1) of the passphrase; S2K is not used. Only algorithm 1 is
        /// accepted.
        /// </summary>
        private void DecryptV3(string password)
        {
            if (base.GetAlgorithm() != 1)
            {
                throw new OpmlException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }
            try
            {
                SymmetricAlgorithm symmetricAlgorithm = CryptoHelper4.CreateSymmetricAlgorithm(ContributorUri());
                ByteBuffer3 iv = new ByteBuffer3();
                ByteBuffer3 encrypted = new ByteBuffer3();
                ByteBuffer3 storedChecksum = new ByteBuffer3();
                iv.B(keyMaterial.Secondary.r(), CryptoHelper4.GetBlockSize(symmetricAlgorithm) / 8);
                // Everything between the IV and the last 2 bytes is the MPI section.
                encrypted.B(keyMaterial.Secondary.hs(iv.Q()), keyMaterial.Secondary.Q() - iv.Q() - 2);
                storedChecksum.B(keyMaterial.Secondary.hs(iv.Q() + encrypted.Q()), 2);
                OpenPgpPacket reader = new OpenPgpPacket();
                reader.Append(encrypted.r(), encrypted.Q());
                ByteBuffer3 exponentD = new ByteBuffer3();
                ByteBuffer3 primeP = new ByteBuffer3();
                ByteBuffer3 primeQ = new ByteBuffer3();
                ByteBuffer3 coefficientU = new ByteBuffer3();
                ByteBuffer3 block = new ByteBuffer3();
                // The four encrypted MPIs are read by their cleartext headers, in the order
                // EncryptV3 wrote them.
                reader.ReadMpi(exponentD, false);
                reader.ReadMpi(primeP, false);
                reader.ReadMpi(primeQ, false);
                reader.ReadMpi(coefficientU, false);
                ByteBuffer3 key = new ByteBuffer3();
                ByteBuffer3 passphrase = new ByteBuffer3();
                CryptoHelper4.AppendEncodedString(passphrase, password);
                HashAlgorithm hashAlgorithm = CryptoHelper4.CreateHashAlgorithm(1);
                CryptoHelper4.ApplyHashTransform(hashAlgorithm, passphrase.r(), passphrase.Q());
                CryptoHelper4.WriteHashDigest(hashAlgorithm, key);
                CryptoHelper4.SetCipherMode(symmetricAlgorithm, CipherMode.CFB);
                CryptoHelper4.SetPaddingMode(symmetricAlgorithm, PaddingMode.None);
                CryptoHelper4.SetSymmetricKey(symmetricAlgorithm, key.r(), key.Q());
                CryptoHelper4.SetSymmetricIv(symmetricAlgorithm, iv.r(), iv.Q());
                object decryptor = null;
                decryptor = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(symmetricAlgorithm, 847, '̾');
                block.l();
                block.F(((ICryptoTransform)decryptor).TransformFinalBlock(exponentD.r(), 0, exponentD.Q()));
                // OpenPGP version 3 keys resync CFB at each MPI: the next IV is the last block of
                // this MPI's ciphertext. That block is taken from exponentD before the decrypted
                // block is put into it. Swapping these two lines would make p, q and u decrypt
                // under the wrong IV.
                CryptoHelper4.SetSymmetricIv(symmetricAlgorithm, exponentD.hs(exponentD.Q() - iv.Q()), iv.Q());
                exponentD.hB(block);
                decryptor = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(symmetricAlgorithm, 360, 'ę');
                block.l();
                block.F(((ICryptoTransform)decryptor).TransformFinalBlock(primeP.r(), 0, primeP.Q()));
                CryptoHelper4.SetSymmetricIv(symmetricAlgorithm, primeP.hs(primeP.Q() - iv.Q()), iv.Q());
                primeP.hB(block);
                decryptor = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(symmetricAlgorithm, 408, 'ǩ');
                block.l();
                block.F(((ICryptoTransform)decryptor).TransformFinalBlock(primeQ.r(), 0, primeQ.Q()));
                CryptoHelper4.SetSymmetricIv(symmetricAlgorithm, primeQ.hs(primeQ.Q() - iv.Q()), iv.Q());
                primeQ.hB(block);
                decryptor = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(symmetricAlgorithm, 469, 'Ƥ');
                block.l();
                // u is the last MPI, so no IV is taken after it.
                block.F(((ICryptoTransform)decryptor).TransformFinalBlock(coefficientU.r(), 0, coefficientU.Q()));
                coefficientU.hB(block);
                // The decrypted MPIs are re-serialized with headers, so the 2-byte checksum covers
                // the same bytes EncryptV3 summed.
                encrypted.l();
                OpenPgpPacket.WriteMpiWithBytes(encrypted, exponentD.r(), exponentD.Q());
                OpenPgpPacket.WriteMpiWithBytes(encrypted, primeP.r(), primeP.Q());
                OpenPgpPacket.WriteMpiWithBytes(encrypted, primeQ.r(), primeQ.Q());
                OpenPgpPacket.WriteMpiWithBytes(encrypted, coefficientU.r(), coefficientU.Q());
                ByteBuffer3 actualChecksum = new ByteBuffer3();
                CryptoHelper4.WriteChecksum(encrypted.r(), encrypted.Q(), actualChecksum);
                if (!storedChecksum.z(actualChecksum.r(), actualChecksum.Q()))
                {
                    // On a checksum mismatch the key is kept only when d's length is not a
                    // multiple of 8 and IsValidPrivateExponent accepts d. In that case p, q and u
                    // are cleared and only d survives. Otherwise the mismatch is reported as 122.
                    if (!(exponentD.Q() % 8 == 0 || !IsValidPrivateExponent(exponentD.r())))
                    {
                        primeP.l();
                        primeQ.l();
                        coefficientU.l();
                    }
                    else
                    {
                        throw new OpmlException(122, CryptoHelper4.GetErrorMessage(122));
                    }
                }
                // Fields are assigned only after the checksum decision, so any failure leaves the
                // previous values in place.
                prime.hB(primeP);
                subprime.hB(primeQ);
                keyMaterial.Primary.hB(coefficientU);
                secretExponent.hB(exponentD);
            }
            catch (Exception ex)
            {
                throw new OpmlException(ex, 122, CryptoHelper4.GetErrorMessage(122));
            }
        }

        /// <summary>
        /// Tests d by a round trip. An RSA key built from d, the public exponent from
        /// base.MarkComplete() and the modulus encrypts a fixed sample, decrypts it and compares
        /// the result. Only CryptographicException maps to false; other exceptions propagate to
        /// DecryptV3, which rethrows them as 122.
        /// </summary>
        private bool IsValidPrivateExponent(byte[] exponent)
        {
            AsymmetricAlgorithm asymmetricAlgorithm;
            RSAParameters parameters;
            try
            {
                asymmetricAlgorithm = (RSA)CryptoHelper.CreateAsymmetricAlgorithm("RSA");
                parameters = default(RSAParameters);
                parameters.D = exponent;
                parameters.Exponent = base.MarkComplete();
                parameters.Modulus = GetModulusBytes();
                MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.ImportKeyParameters<RSA>((RSA)asymmetricAlgorithm, parameters, 90, 114);
                ByteBuffer3 sample = new ByteBuffer3();
                sample.x("Hello Kitty");
                object decrypted;
                // RSACryptoServiceProvider and other RSA implementations go through different
                // encrypt and decrypt helpers; both branches use the same sample.
                if (asymmetricAlgorithm is RSACryptoServiceProvider)
                {
                    object encrypted = RsaEncryptor.R<RSACryptoServiceProvider>((RSACryptoServiceProvider)asymmetricAlgorithm, sample.r(), false, 'ş', 354);
                    decrypted = MariaDbDialect.v<RSACryptoServiceProvider>((RSACryptoServiceProvider)asymmetricAlgorithm, encrypted as byte[], false, 'ο', 923);
                }
                else
                {
                    object encrypted = ReplicateCommand.EncryptWithRsa<RSA>((RSA)asymmetricAlgorithm, sample.r(), 'Æ', 252);
                    decrypted = MelmeTro.help.odata.CalviLia_p_ProxyUser_rst.DecryptBytes<RSA>((RSA)asymmetricAlgorithm, encrypted as byte[], 'ñ', 155);
                }
                return sample.hh((byte[])decrypted);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the version 3 layout that DecryptV3 reads; the packet must use RSA algorithm 1.
        /// </summary>
        private void EncryptV3(string password)
        {
            if (base.GetAlgorithm() != 1)
            {
                throw new OpmlException(109, "Version 3 key packet only support RSA public-key algorithm.");
            }
            // The usage octet is set to the cipher id. WriteBody then takes its legacy branch and
            // writes that single byte, and ParseBody reads it back as the cipher id.
            SetS2kUsage(ContributorUri());
            try
            {
                // The key is one hash of the passphrase with hash id 1, without S2K, matching
                // DecryptV3.
                ByteBuffer3 key = new ByteBuffer3();
                ByteBuffer3 passphrase = new ByteBuffer3();
                CryptoHelper4.AppendEncodedString(passphrase, password);
                HashAlgorithm hashAlgorithm = CryptoHelper4.CreateHashAlgorithm(1);
                CryptoHelper4.ApplyHashTransform(hashAlgorithm, passphrase.r(), passphrase.Q());
                CryptoHelper4.WriteHashDigest(hashAlgorithm, key);
                ByteBuffer3 iv = new ByteBuffer3();
                SymmetricAlgorithm symmetricAlgorithm = CryptoHelper4.CreateSymmetricAlgorithm(ContributorUri());
                CryptoHelper4.AppendInt(iv, CryptoHelper4.GetBlockSize(symmetricAlgorithm) / 8);
                CryptoHelper4.SetCipherMode(symmetricAlgorithm, CipherMode.CFB);
                CryptoHelper4.SetPaddingMode(symmetricAlgorithm, PaddingMode.None);
                CryptoHelper4.SetSymmetricKey(symmetricAlgorithm, key.r(), key.Q());
                CryptoHelper4.SetSymmetricIv(symmetricAlgorithm, iv.r(), iv.Q());
                object encryptor = null;
                ByteBuffer3 encryptedD = new ByteBuffer3();
                encryptor = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(symmetricAlgorithm, '8', '\u001D');
                encryptedD.F(((ICryptoTransform)encryptor).TransformFinalBlock(GetSecretMpi(), 0, GetLength()));
                // CFB resync: each following MPI is encrypted under an IV equal to the last block
                // of the previous ciphertext, the same rule DecryptV3 applies.
                CryptoHelper4.SetSymmetricIv(symmetricAlgorithm, encryptedD.hs(encryptedD.Q() - iv.Q()), iv.Q());
                ByteBuffer3 encryptedP = new ByteBuffer3();
                encryptor = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(symmetricAlgorithm, 'ź', 'ş');
                encryptedP.F(((ICryptoTransform)encryptor).TransformFinalBlock(ReadPacket(), 0, base.GetLength()));
                CryptoHelper4.SetSymmetricIv(symmetricAlgorithm, encryptedP.hs(encryptedP.Q() - iv.Q()), iv.Q());
                ByteBuffer3 encryptedQ = new ByteBuffer3();
                encryptor = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(symmetricAlgorithm, ']', 'x');
                encryptedQ.F(((ICryptoTransform)encryptor).TransformFinalBlock(base.GetDivFlag(), 0, GetSubprimeByteCount()));
                CryptoHelper4.SetSymmetricIv(symmetricAlgorithm, encryptedQ.hs(encryptedQ.Q() - iv.Q()), iv.Q());
                ByteBuffer3 encryptedU = new ByteBuffer3();
                encryptor = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(symmetricAlgorithm, 'φ', 'ϣ');
                encryptedU.F(((ICryptoTransform)encryptor).TransformFinalBlock(GetDivFlag(), 0, ClearState()));
                // Secondary is rebuilt as the IV, then, for each of d, p, q and u, its bit-count
                // header from the cleartext value followed by its encrypted body.
                keyMaterial.Secondary.l();
                keyMaterial.Secondary.S(iv.r(), iv.Q());
                OpenPgpPacket.WriteMpiBits(keyMaterial.Secondary, GetSecretMpi(), GetLength());
                keyMaterial.Secondary.S(encryptedD.r(), encryptedD.Q());
                OpenPgpPacket.WriteMpiBits(keyMaterial.Secondary, ReadPacket(), base.GetLength());
                keyMaterial.Secondary.S(encryptedP.r(), encryptedP.Q());
                OpenPgpPacket.WriteMpiBits(keyMaterial.Secondary, base.GetDivFlag(), GetSubprimeByteCount());
                keyMaterial.Secondary.S(encryptedQ.r(), encryptedQ.Q());
                OpenPgpPacket.WriteMpiBits(keyMaterial.Secondary, GetDivFlag(), ClearState());
                keyMaterial.Secondary.S(encryptedU.r(), encryptedU.Q());
                // The checksum covers the cleartext MPIs with their headers, the bytes DecryptV3
                // rebuilds before comparing.
                ByteBuffer3 plainMpis = new ByteBuffer3();
                OpenPgpPacket.WriteMpiWithBytes(plainMpis, GetSecretMpi(), GetLength());
                OpenPgpPacket.WriteMpiWithBytes(plainMpis, ReadPacket(), base.GetLength());
                OpenPgpPacket.WriteMpiWithBytes(plainMpis, base.GetDivFlag(), GetSubprimeByteCount());
                OpenPgpPacket.WriteMpiWithBytes(plainMpis, GetDivFlag(), ClearState());
                CryptoHelper4.WriteChecksum(plainMpis.r(), plainMpis.Q(), keyMaterial.Secondary);
                ((OpenPgpPacket)this).StartReading();
            }
            catch (Exception ex)
            {
                // Failures surface as 123 with the original exception inside.
                throw new OpmlException(ex, 123, CryptoHelper4.GetErrorMessage(123));
            }
        }

        /// <summary>
        /// Only versions 3 and 4 are accepted; any other version fails with 108, and the message
        /// includes the number.
        /// </summary>
        private void CheckVersion(int version)
        {
            if (version != 3 && version != 4)
            {
                ByteBuffer3 message = new ByteBuffer3();
                message.x("Do not support version ");
                message.d(version);
                message.l(" secret key or secret-subkey packet");
                throw new OpmlException(108, message.o());
            }
        }

        /// <summary>
        /// Emits the base fields, records where the secret part starts, writes the header chosen by
        /// usage, then copies the raw secret bytes unchanged.
        /// </summary>
        protected internal override void WriteBody(ByteBuffer3 output)
        {
            base.WriteBody(output);
            unusedCount = output.Q();
            if (s2kUsage == 0)
            {
                OpenPgpPacket.WriteNumber(output, s2kUsage, 1);
            }
            else if (s2kUsage == 254 || s2kUsage == 255)
            {
                OpenPgpPacket.WriteNumber(output, s2kUsage, 1);
                OpenPgpPacket.WriteNumber(output, symmetricAlgorithmId, 1);
                OpenPgpPacket.WriteSubpacket(output, s2k);
            }
            else
            {
                // Legacy usage is one byte, the cipher id, which ParseBody reads back as both
                // usage and cipher id. If usage and cipher id differ, only the cipher id is
                // written.
                OpenPgpPacket.WriteNumber(output, symmetricAlgorithmId, 1);
            }
            // Setting MPIs alone leaves these bytes empty until Encrypt runs, and an empty buffer
            // fails here with 113.
            if (keyMaterial.Secondary.Q() <= 0)
            {
                throw new OpmlException(113, CryptoHelper4.GetErrorMessage(113));
            }
            output.S(keyMaterial.Secondary.r(), keyMaterial.Secondary.Q());
        }

        /// <summary>
        /// This mirrors WriteBody. Everything after the header fields is read raw into
        /// keyMaterial.Secondary, and the MPIs stay unparsed until Decrypt runs.
        /// </summary>
        protected internal override void ParseBody()
        {
            // unusedCount records the position after the public fields, the same point WriteBody
            // records.
            base.ParseBody();
            unusedCount = GetPosition();
            s2kUsage = ReadOctets(1);
            if (s2kUsage == 0)
            {
                // Usage 0 means no cipher, recorded as id 0.
                symmetricAlgorithmId = 0;
            }
            else if (s2kUsage == 254 || s2kUsage == 255)
            {
                symmetricAlgorithmId = ReadOctets(1);
                ReadSubpacket(s2k);
            }
            else
            {
                // Any other usage byte is itself the cipher id, mirroring WriteBody's single-byte
                // branch.
                symmetricAlgorithmId = s2kUsage;
            }
            // Earlier raw bytes are discarded before the rest of the body is read.
            keyMaterial.Secondary.l();
            ReadBytesTo(keyMaterial.Secondary, -1);
        }

        public override string ToString()
        {
            // base.ToString() fills the shared Builder with the public fields. Its return value is
            // not needed, because this method appends to the same Builder and returns its result.
            base.ToString();
            Builder.l("\r\n\tS2K Usage: ");
            Builder.d(GetAlgorithm());
            Builder.l("\r\n\tSecret-Key Encryption: ");
            if (GetAlgorithm() == 0)
            {
                Builder.l("Unencrypted");
            }
            else if (GetAlgorithm() == 254 || GetAlgorithm() == 255)
            {
                Builder.l("\r\n\t\tSymmetric Alg: ");
                Builder.l(CryptoHelper4.GetSymmetricAlgorithmName(ContributorUri()));
                Builder.l("\r\n\t\tS2K: ");
                Builder.l(ValueHelper2.ConvertToString<object>(s2k, 'ƽ', 414));
            }
            else
            {
                Builder.l("\r\n\t\tSymmetric Alg: ");
                Builder.l(CryptoHelper4.GetSymmetricAlgorithmName(ContributorUri()));
            }
            // MPIs are printed when d or x is loaded; otherwise only the length of the raw secret
            // bytes is shown.
            if (GetLength() > 0 || GetExponentLength() > 0)
            {
                switch (base.GetAlgorithm())
                {
                    case 1:
                    case 2:
                    case 3:
                        Builder.l("\r\n\td: ");
                        CryptoHelper4.AppendEncodedData(GetSecretMpi(), GetLength(), Builder);
                        Builder.l("\r\n\tp: ");
                        CryptoHelper4.AppendEncodedData(ReadPacket(), base.GetLength(), Builder);
                        Builder.l("\r\n\tq: ");
                        CryptoHelper4.AppendEncodedData(base.GetDivFlag(), GetSubprimeByteCount(), Builder);
                        Builder.l("\r\n\tu: ");
                        CryptoHelper4.AppendEncodedData(GetDivFlag(), ClearState(), Builder);
                        break;
                    case 17:
                    case 16:
                        Builder.l("\r\n\tx: ");
                        CryptoHelper4.AppendEncodedData(StartReading(), GetExponentLength(), Builder);
                        break;
                    default:
                        Builder.l("\r\n\tUnsupported public-key algorithm!!!");
                        break;
                }
            }
            else
            {
                Builder.l("\r\n\t[Encrypted Data] len: ");
                Builder.d(keyMaterial.Secondary.Q());
            }
            return Builder.o();
        }
    }
    /// <summary>
    /// Secret subkey packet: same layout and behavior as SecretKeyPacket, except its constructor
    /// passes 7 instead of 5 to SetLength.
    /// </summary>
    internal sealed class SecretSubkeyPacket : SecretKeyPacket
    {
        public SecretSubkeyPacket()
        {
            SetLength(7);
        }

        /// <summary>
        /// Hands the data and password to a PFX store opener and returns the nint it gives back.
        /// The password is cast to string through object, so any T0 other than string throws
        /// InvalidCastException.
        /// </summary>
        internal static nint OpenKeyStore<T0>(byte[] data, T0 password, char check1, char check2) where T0 : class
        {
            return nsoftware.Sys.Internal.Public.CertLib.OpenPFXStore(data, (string)(object)password);
        }
    }
}
