/*
 * Keeps an in-memory keyring: a list of PgpKey2 objects in context.Encoder, filled by decoding key
 * data from one combined file, a public and secret file pair, or a byte array, and written back
 * out the same ways. Loading runs LoadKeysFrom* → DecodeKeys (armor removal if needed, then packet
 * parsing) → CombineKeys, which joins public and secret rings of the same identity into one
 * PgpKey2. Importing decodes into a temporary KeyringManager or a single PgpKey2 and folds the
 * results in with MergeKey. FindKey is the lookup behind delete, combine and merge, and logging
 * and per-key notifications go through the optional listener in context.Handler.
 */
namespace Asn1Codec
{
    internal sealed class KeyringManager : KeyBase
    {
        /// <summary>
        /// Bit values for the keyTypes argument of SaveKeysToFile and WriteKeys: 1 selects public
        /// stores, 2 secret stores, and 3 both.
        /// </summary>
        private const int PublicKeysFlag = 1;

        private const int SecretKeysFlag = 2;

        /// <summary>
        /// Passed to PgpKeyRing.ParseKeyPackets on every decode, so a change affects only later
        /// loads; the temporary KeyringManager built by the import methods does not copy it and
        /// parses with false.
        /// </summary>
        private bool strictMode;

        /// <summary>
        /// Shared state: Encoder is the key list that most methods read or change, Cookies is the
        /// scratch buffer ToString rebuilds, and Handler is the optional listener; with a null
        /// Handler, logging, key notifications and parse error reports do nothing.
        /// </summary>
        private SessionOptions.RequestContext context;

        /// <summary>
        /// Starts with an empty key list, no listener and strict parsing off, then runs GetPassword
        /// on the new list, as every load does.
        /// </summary>
        internal KeyringManager()
        {
            context = new SessionOptions.RequestContext();
            context.Encoder = new EntryList();
            context.Cookies = new ByteBuffer3();
            context.Handler = null;
            strictMode = false;
            this.GetPassword();
        }

        /// <summary>
        /// Reads one combined file at path, or, when UsesSeparateFiles says so, the public file and
        /// then the secret file under path, decoding each into the key list. A pair file that is
        /// missing or is a directory is only logged; in single-file mode ReadFile is called with no
        /// existence check. Because the public file is decoded first, a secret ring can find its
        /// public key already in the list when CombineKeys matches identities.
        /// </summary>
        public void LoadKeysFromFiles(string path, string publicFileName, string secretFileName)
        {
            ByteBuffer3 filePath = new ByteBuffer3();
            ByteBuffer3 data = new ByteBuffer3();
            ByteBuffer3 message = new ByteBuffer3();
            message.SetText("Starting to load keys from \"");
            message.Append(path);
            message.Append("\", secret key file name \"");
            message.Append(secretFileName);
            message.Append("\", public key file name \"");
            message.Append(publicFileName);
            message.Append("\"");
            LogInfo(message.ToText());
            this.GetPassword();
            if (CryptoHelper4.UsesSeparateFiles(path, publicFileName, secretFileName))
            {
                CryptoHelper4.CombinePath(path, publicFileName, filePath);
                if (CryptoHelper4.FileExists(filePath.ToText()) && !CryptoHelper4.IsDirectory(filePath.ToText()))
                {
                    message.SetText("Starting to load all public keys from \"");
                    message.Append(filePath.ToText());
                    message.Append("\"");
                    LogInfo(message.ToText());
                    CryptoHelper4.ReadFile(filePath.ToText(), data);
                    DecodeKeys(data);
                }
                else
                {
                    message.SetText("Public keys file \"");
                    message.Append(filePath.ToText());
                    message.Append("\" not existed");
                    LogInfo(message.ToText());
                }

                CryptoHelper4.CombinePath(path, secretFileName, filePath);
                if (CryptoHelper4.FileExists(filePath.ToText()) && !CryptoHelper4.IsDirectory(filePath.ToText()))
                {
                    message.SetText("Starting to load all secret keys from \"");
                    message.Append(filePath.ToText());
                    message.Append("\"");
                    LogInfo(message.ToText());
                    CryptoHelper4.ReadFile(filePath.ToText(), data);
                    DecodeKeys(data);
                }
                else
                {
                    message.SetText("Secret keys file \"");
                    message.Append(filePath.ToText());
                    message.Append("\" not existed");
                    LogInfo(message.ToText());
                }
            }
            else
            {
                CryptoHelper4.ReadFile(path, data);
                DecodeKeys(data);
            }

            // An empty keyring after loading is only logged at debug level, not treated as an
            // error.
            if (context.Encoder.GetCount() <= 0)
            {
                this.LogDebug("No key found in keyring");
            }
        }

        /// <summary>
        /// Wraps data of the given length in a buffer and takes the same decode path as file
        /// loading, after GetPassword on the key list.
        /// </summary>
        public void LoadKeysFromData(byte[] data, int length)
        {
            ByteBuffer3 buffer = new ByteBuffer3();
            LogInfo("Starting to load keys from data");
            this.GetPassword();
            buffer.SetBytes(data, length);
            DecodeKeys(buffer);
        }

        /// <summary>
        /// Returns the live key list object itself, so callers see and alter this keyring; the
        /// import methods walk a temporary manager's keys through it.
        /// </summary>
        public EntryList GetDivFlag()
        {
            return context.Encoder;
        }

        /// <summary>
        /// Passing null turns off logging, key notifications and parse error reports.
        /// </summary>
        public void SetListener(SenderBase listener)
        {
            context.Handler = listener;
        }

        public bool GetStrictMode()
        {
            return strictMode;
        }

        public void SetStrictMode(bool value)
        {
            strictMode = value;
        }

        /// <summary>
        /// Throws OpmlException 115 only when no usable file exists. In pair mode, both files must
        /// be missing or be directories. In single-file mode, path must fail FileExists. Example:
        /// public file present, secret absent → publicMissing false, secretMissing true → no throw,
        /// just two debug lines.
        /// </summary>
        public void CheckKeyringPaths(string path, string publicFileName, string secretFileName)
        {
            ByteBuffer3 filePath = new ByteBuffer3();
            ByteBuffer3 message = new ByteBuffer3();
            bool publicMissing = false;
            bool secretMissing = false;
            message.SetText("Starting to check keyring file \"");
            message.Append(path);
            message.Append("\", secret key file name \"");
            message.Append(secretFileName);
            message.Append("\", public key file name \"");
            message.Append(publicFileName);
            message.Append("\"");
            LogInfo(message.ToText());
            if (CryptoHelper4.UsesSeparateFiles(path, publicFileName, secretFileName))
            {
                CryptoHelper4.CombinePath(path, publicFileName, filePath);
                if (!(CryptoHelper4.FileExists(filePath.ToText()) && !CryptoHelper4.IsDirectory(filePath.ToText())))
                {
                    publicMissing = true;
                }

                message.SetText("Public keys file \"");
                message.Append(filePath.ToText());
                message.Append("\" ");
                message.Append(publicMissing ? "not existed" : "OK");
                this.LogDebug(message.ToText());
                CryptoHelper4.CombinePath(path, secretFileName, filePath);
                if (!(CryptoHelper4.FileExists(filePath.ToText()) && !CryptoHelper4.IsDirectory(filePath.ToText())))
                {
                    secretMissing = true;
                }

                message.SetText("Secret keys file \"");
                message.Append(filePath.ToText());
                message.Append("\" ");
                message.Append(secretMissing ? "not existed" : "OK");
                this.LogDebug(message.ToText());
            }
            else
            {
                if (!CryptoHelper4.FileExists(path))
                {
                    secretMissing = true;
                    publicMissing = true;
                }
            }

            if (publicMissing && secretMissing)
            {
                throw new OpmlException(115, "Invalid Keyring file path");
            }
        }

        /// <summary>
        /// In pair mode, writes public stores to the public file (keyTypes 1) and then secret
        /// stores to the secret file (keyTypes 2); otherwise writes both kinds to path (keyTypes
        /// 3). An IOException becomes OpmlException 116 carrying its text; a failure on the secret
        /// file comes after the public file has already been written.
        /// </summary>
        public void SaveKeyring(string path, string publicFileName, string secretFileName)
        {
            ByteBuffer3 message = new ByteBuffer3();
            message.SetText("Starting to save current keyring to \"");
            message.Append(path);
            message.Append("\"");
            LogInfo(message.ToText());
            try
            {
                if (CryptoHelper4.UsesSeparateFiles(path, publicFileName, secretFileName))
                {
                    ByteBuffer3 filePath = new ByteBuffer3();
                    CryptoHelper4.CombinePath(path, publicFileName, filePath);
                    this.SaveKeysToFile(filePath.ToText(), 1);
                    CryptoHelper4.CombinePath(path, secretFileName, filePath);
                    this.SaveKeysToFile(filePath.ToText(), 2);
                }
                else
                {
                    this.SaveKeysToFile(path, 3);
                }

                LogInfo("Finished saving current keyring");
            }
            catch (System.IO.IOException ex)
            {
                throw new OpmlException(116, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Save keyring error: ", OpmlException.GetErrorText(ex), 847, 'Ͷ'));
            }
        }

        /// <summary>
        /// With importAll and an empty or "*" keyName, loads every key from the files into a
        /// temporary KeyringManager and merges each one here; CheckKeyringPaths throws first if no
        /// file is usable. Otherwise only the key selected by keyName is loaded into one PgpKey2
        /// and merged.
        /// </summary>
        public void ImportKey(string path, string publicFileName, string secretFileName, ByteBuffer3 keyName, bool importAll)
        {
            ByteBuffer3 message = new ByteBuffer3();
            message.SetText("Starting to import key \"");
            message.Append(keyName.ToText());
            message.Append("\" from file \"");
            message.Append(path);
            message.Append("\", secret key file name \"");
            message.Append(secretFileName);
            message.Append("\", public key file name \"");
            message.Append(publicFileName);
            message.Append("\"");
            LogInfo(message.ToText());
            if (importAll && (keyName.GetLength() == 0 || keyName.EqualsText("*")))
            {
                KeyringManager source = new KeyringManager();
                source.CheckKeyringPaths(path, publicFileName, secretFileName);
                source.LoadKeysFromFiles(path, publicFileName, secretFileName);
                EntryList keys = source.GetDivFlag();
                for (int index = 0; index < keys.GetCount(); index++)
                {
                    PgpKey2 key = keys.PeekItem(index) as PgpKey2;
                    // Once a key writes non-empty, non-"*" text into keyName, this test fails, so
                    // the caller's keyName keeps the first such key's user id for the rest of the
                    // loop and after return.
                    if (keyName.GetLength() == 0 || keyName.EqualsText("*"))
                    {
                        keyName.Clear();
                        key.WriteUserIdInfo(keyName);
                    }

                    this.MergeKey(key, keyName);
                }
            }
            else
            {
                // Also taken when importAll is true but a specific name was given; LoadFromFiles
                // selects the key by keyName's text.
                PgpKey2 key = new PgpKey2();
                key.LoadFromFiles(path, publicFileName, secretFileName, keyName.ToText());
                this.MergeKey(key, keyName);
            }

            LogInfo("Finished key importing");
        }

        /// <summary>
        /// Same flow as ImportKey with the byte array as source; there is no path check in this
        /// case.
        /// </summary>
        public void ImportKeyFromData(byte[] data, int length, ByteBuffer3 keyName, bool importAll)
        {
            ByteBuffer3 message = new ByteBuffer3();
            message.SetText("Starting to import key \"");
            message.Append(keyName.ToText());
            message.Append("\" from data (length = ");
            message.AppendNumber(length);
            message.Append(")");
            LogInfo(message.ToText());
            if (importAll && (keyName.GetLength() == 0 || keyName.EqualsText("*")))
            {
                KeyringManager source = new KeyringManager();
                source.LoadKeysFromData(data, length);
                EntryList keys = source.GetDivFlag();
                for (int index = 0; index < keys.GetCount(); index++)
                {
                    PgpKey2 key = keys.PeekItem(index) as PgpKey2;
                    if (keyName.GetLength() == 0 || keyName.EqualsText("*"))
                    {
                        keyName.Clear();
                        key.WriteUserIdInfo(keyName);
                    }

                    this.MergeKey(key, keyName);
                }
            }
            else
            {
                PgpKey2 key = new PgpKey2();
                key.LoadFromData(data, length, keyName.ToText());
                this.MergeKey(key, keyName);
            }

            LogInfo("Finished key importing");
        }

        /// <summary>
        /// Uses FindKey, so an empty or "*" keyId removes the first key in the list, while an
        /// unmatched id throws OpmlException 114 before anything changes. The listener hears about
        /// both parts before the key leaves the list.
        /// </summary>
        public void DeleteKey(string keyId)
        {
            ByteBuffer3 message = new ByteBuffer3();
            message.SetText("Starting to delete key \"");
            message.Append(keyId);
            message.Append("\"");
            LogInfo(message.ToText());
            PgpKey2 key = FindKey(keyId);
            if (key == null)
            {
                throw new OpmlException(114, CryptoHelper4.GetErrorMessage(114));
            }

            NotifyKey(key, true, true);
            CountResetter.RemoveFromList<object, System.Collections.ArrayList>(context.Encoder, key, 999, 992);
            LogInfo("The key is deleted");
        }

        /// <summary>
        /// Checks inputs in a fixed order, each failure throwing its own OpmlException code: user
        /// id 121, empty password 122, signing flag 124, hash 126, symmetric algorithm 125,
        /// public-key algorithm 109. Only when all pass is the key generated, reported and
        /// appended. A CryptographicException from generation becomes OpmlException 124.
        /// </summary>
        public PgpKey2 CreateKey(string userId, string password, int keyLength, int subKeyLength, int keyFlags, string signatureAlgorithm, string symmetricAlgorithm, string publicKeyAlgorithm, int validityTime)
        {
            bool legacyRsa = false;
            ByteBuffer3 message = new ByteBuffer3();
            message.SetText("UserId: ");
            message.Append(userId);
            message.Append(", KeyLength: ");
            message.AppendNumber(keyLength);
            message.Append(", SubKeyLength: ");
            message.AppendNumber(subKeyLength);
            message.Append(", KeyFlags: ");
            message.AppendNumber(keyFlags);
            message.Append(", Signature algorithm: ");
            message.Append(signatureAlgorithm);
            message.Append(", Symmetric algorithm: ");
            message.Append(symmetricAlgorithm);
            message.Append(", Public Key algorithm: ");
            message.Append(publicKeyAlgorithm);
            message.AppendNumber(keyLength);
            message.Append(", Validity Time: ");
            message.AppendNumber(validityTime);
            message.Append(" sec");
            this.LogDebug(message.ToText());
            if (!CryptoHelper4.IsValidUserId(userId))
            {
                throw new OpmlException(121, CryptoHelper4.GetErrorMessage(121));
            }

            if (CryptoHelper4.IsEmptyText(password))
            {
                throw new OpmlException(122, CryptoHelper4.GetErrorMessage(122));
            }

            // keyFlags 0x01 gives 1 & 2 = 0 and throws, while 0x03 gives 2 and passes; other bits
            // are not checked here.
            if ((keyFlags & 2) == 0)
            {
                throw new OpmlException(124, "Key must support signing. KeyUsage flag must include 0x02.");
            }

            if (!CryptoHelper4.ContainsValue(PgpConstants.CipherPreferences, 7, CryptoHelper4.GetHashAlgorithmId(signatureAlgorithm)))
            {
                message.SetText("Unsupported hash: ");
                message.Append(signatureAlgorithm);
                message.Append(".");
                throw new OpmlException(126, message.ToText());
            }

            if (!CryptoHelper4.ContainsValue(PgpConstants.HashPreferences, 8, CryptoHelper4.GetSymmetricAlgorithmId(symmetricAlgorithm)))
            {
                message.SetText("Unsupported symmetric algorithm: ");
                message.Append(symmetricAlgorithm);
                message.Append(".");
                throw new OpmlException(125, message.ToText());
            }

            // The upper-cased copy lets "rsa-legacy" match too. The name is then replaced by
            // "RSA", so the algorithm check and key generation see the plain algorithm, and
            // legacyRsa carries the difference.
            message.SetText(publicKeyAlgorithm);
            message.ToUpperCase();
            if (message.EqualsText("RSA-LEGACY"))
            {
                publicKeyAlgorithm = "RSA";
                legacyRsa = true;
            }

            if (!CryptoHelper4.ContainsValue(PgpConstants.AeadPreferences, 3, CryptoHelper4.GetPublicKeyAlgorithmId(publicKeyAlgorithm)))
            {
                message.SetText("Unsupported public key algorithm: ");
                message.Append(publicKeyAlgorithm);
                message.Append(".");
                throw new OpmlException(109, message.ToText());
            }

            PgpKey2 key;
            try
            {
                key = PgpKey2.CreateNewKey(userId, password, keyFlags, CryptoHelper4.GetHashAlgorithmId(signatureAlgorithm), CryptoHelper4.GetSymmetricAlgorithmId(symmetricAlgorithm), CryptoHelper4.GetPublicKeyAlgorithmId(publicKeyAlgorithm), keyLength, subKeyLength, validityTime, legacyRsa);
                LogInfo("The key is created");
                NotifyKey(key, true, true);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(context.Encoder, key, 1015, 'ϡ');
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new OpmlException(ex, 124, "Cannot create key.");
            }

            return key;
        }

        /// <summary>
        /// Hands the key list to TableInfoCollection.ClearList; the constructor and both load
        /// methods call this before decoding.
        /// </summary>
        public void GetPassword()
        {
            TableInfoCollection.ClearList<System.Collections.ArrayList>(context.Encoder, 863, 888);
        }

        /// <summary>
        /// Serializes the selected stores into memory with WriteKeys first, then writes them to
        /// path in one call. The stream is closed in finally, and an IOException from Close is
        /// caught there, while one from opening or writing reaches SaveKeyring.
        /// </summary>
        private void SaveKeysToFile(string path, int keyTypes)
        {
            ByteBuffer3 data = new ByteBuffer3();
            ByteBuffer3 message = new ByteBuffer3();
            message.SetText("Starting to save all ");
            string keyKind;
            switch (keyTypes)
            {
                case 1:
                    keyKind = "public";
                    break;
                case 2:
                    keyKind = "secret";
                    break;
                default:
                    keyKind = "public and secret";
                    break;
            }

            message.Append(keyKind);
            message.Append(" keys to \"");
            message.Append(path);
            message.Append("\"");
            LogInfo(message.ToText());
            WriteKeys(keyTypes, data);
            FileOutputStream output = null;
            try
            {
                output = new FileOutputStream(path);
                output.WriteBytes(data.GetBytes());
            }
            finally
            {
                if (output != null)
                {
                    try
                    {
                        output.Close();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Walks the keys in list order. For each key, it collects the public store when bit 1 is
        /// set and the key has one, then the secret store when bit 2 is set and the key has one.
        /// Example: keyTypes 3 with two full keys gives public1, secret1, public2, secret2. The
        /// listener is notified for each selected part, even when the key lacks it.
        /// </summary>
        private void WriteKeys(int keyTypes, ByteBuffer3 output)
        {
            EntryList keyRings = new EntryList();
            ByteBuffer3 message = new ByteBuffer3();
            for (int index = 0; index < context.Encoder.GetCount(); index++)
            {
                PgpKey2 key = context.Encoder.PeekItem(index) as PgpKey2;
                message.SetText("Saving key: ");
                key.WriteUserIdInfo(message);
                LogInfo(message.ToText());
                if ((keyTypes & 1) != 0)
                {
                    NotifyKey(key, true, false);
                    if (key.HasPublicKey())
                    {
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(keyRings, key.GetPublicKeyStore(), 21, '\u0003');
                    }
                }

                if ((keyTypes & 2) != 0)
                {
                    NotifyKey(key, false, true);
                    if (key.HasSecretKey())
                    {
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(keyRings, key.GetSecretKeyStore(), 734, 'ˈ');
                    }
                }
            }

            PgpKeyRing.WriteKeyRingList(keyRings, output);
        }

        /// <summary>
        /// Null or empty data is skipped. If the first byte marks ASCII armor, ReadArmorText is
        /// called until data is empty, and each block's decoded bytes are appended and then copied
        /// over data. Parse errors are reported one by one with code 117 when a listener exists;
        /// otherwise they are dropped and combining still runs.
        /// </summary>
        private void DecodeKeys(ByteBuffer3 data)
        {
            if (data != null && data.GetLength() > 0)
            {
                if (CryptoHelper4.IsArmoredByte(data.GetBytes()[0]))
                {
                    this.LogDebug("Key file is ASCII armored, starting to decode");
                    ArmorStream armor = new ArmorStream();
                    ByteBuffer3 decoded = new ByteBuffer3();
                    while (data.GetLength() > 0)
                    {
                        armor.ReadArmorText(data, true);
                        decoded.AppendBytes(armor.GetDecodedData(), armor.GetDecodedLength());
                    }

                    data.CopyFrom(decoded);
                }

                EntryList keyRings = new EntryList();
                this.LogDebug("Starting to decode PGP keys");
                StringList errors = new StringList();
                PgpKeyRing.ParseKeyPackets(data.GetBytes(), data.GetLength(), keyRings, strictMode, errors);
                if (context.Handler != null)
                {
                    for (int index = 0; index < errors.GetCount(); index++)
                    {
                        context.Handler.OnErrorReported(117, errors.GetAt(index));
                    }
                }

                this.LogDebug("Starting to combine public and secret keys");
                CombineKeys(keyRings);
            }
        }

        /// <summary>
        /// A ring for which ContributorUri is true always becomes a new appended PgpKey2 holding it
        /// as revocation store. Any other ring joins the key FindKey returns for its identity text,
        /// or a newly appended key. A secret ring sets the secret store; any other ring goes to
        /// SetRevocationStore. An empty identity text makes FindKey return the first key.
        /// </summary>
        private void CombineKeys(EntryList keyRings)
        {
            if (keyRings != null && keyRings.GetCount() > 0)
            {
                ByteBuffer3 keyId = new ByteBuffer3();
                for (int index = 0; index < keyRings.GetCount(); index++)
                {
                    PgpKeyRing keyRing = keyRings.PeekItem(index) as PgpKeyRing;
                    PgpKey2 key;
                    if (keyRing.ContributorUri())
                    {
                        this.LogDebug("Found a revocation certification");
                        key = new PgpKey2();
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(context.Encoder, key, 384, 'Ɩ');
                        key.SetRevocationStore(keyRing);
                    }
                    else
                    {
                        keyId.Clear();
                        keyRing.WriteKeyIdentity(keyId);
                        key = FindKey(keyId.ToText());
                        if (key == null)
                        {
                            key = new PgpKey2();
                            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(context.Encoder, key, 819, '̥');
                        }

                        if (keyRing.HasSecretKey())
                        {
                            key.SetSecretKeyStore(keyRing);
                            NotifyKey(key, false, true);
                        }
                        else
                        {
                            key.SetRevocationStore(keyRing);
                            NotifyKey(key, true, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by key id. For an existing key, a revocation certificate goes to
        /// CheckRevocation; otherwise the incoming stores are copied over and LinkKeys gets a mask
        /// of what was copied: public only 1, secret only 2, both 3. With no match, a revocation
        /// certificate throws OpmlException 114, and any other key is appended unchanged.
        /// </summary>
        private void MergeKey(PgpKey2 key, ByteBuffer3 keyName)
        {
            ByteBuffer3 keyId = new ByteBuffer3();
            key.WriteKeyId(keyId);
            PgpKey2 existing = FindKey(keyId.ToText());
            if (existing != null)
            {
                if (key.IsRevocationCert())
                {
                    existing.CheckRevocation(key);
                }
                else
                {
                    int linked = 0;
                    if (key.HasPublicKey())
                    {
                        linked |= 1;
                        existing.SetRevocationStore(key.GetPublicKeyStore());
                    }

                    if (key.HasSecretKey())
                    {
                        linked |= 2;
                        existing.SetSecretKeyStore(key.GetSecretKeyStore());
                    }

                    existing.LinkKeys(linked);
                }
            }
            else
            {
                if (key.IsRevocationCert())
                {
                    throw new OpmlException(114, "Cannot find the key to revoke.");
                }

                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(context.Encoder, key, 854, '̀');
            }
        }

        /// <summary>
        /// Info-level log forwarded to Handler.Disconnect when a listener is set.
        /// </summary>
        private void LogInfo(string text)
        {
            if (context.Handler != null)
            {
                context.Handler.Disconnect(text);
            }
        }

        /// <summary>
        /// Debug-level log forwarded to Handler.Authenticate when a listener is set.
        /// </summary>
        private void LogDebug(string text)
        {
            if (context.Handler != null)
            {
                context.Handler.Authenticate(text);
            }
        }

        /// <summary>
        /// Reports through Handler.Route which parts of the key, public, secret or both, are
        /// involved.
        /// </summary>
        private void NotifyKey(PgpKey2 key, bool publicPart, bool secretPart)
        {
            if (context.Handler != null)
            {
                context.Handler.Route(key, publicPart, secretPart);
            }
        }

        /// <summary>
        /// Returns null for an empty list, even for "*". An empty or "*" keyId returns the first
        /// key. Any other id returns the first key in list order that HasRevocationFor or
        /// HasUserKey accepts, or null if none does.
        /// </summary>
        internal PgpKey2 FindKey(string keyId)
        {
            ByteBuffer3 message = new ByteBuffer3();
            message.SetText("Trying find key \"");
            message.Append(keyId);
            message.Append("\"");
            LogInfo(message.ToText());
            if (context.Encoder == null || context.Encoder.GetCount() <= 0)
            {
                return null;
            }

            if (CryptoHelper4.IsEmptyText(keyId))
            {
                keyId = "*";
            }

            ByteBuffer3 pattern = new ByteBuffer3();
            pattern.SetText(keyId);
            if (pattern.EqualsText("*"))
            {
                return context.Encoder.PeekItem(0) as PgpKey2;
            }

            for (int index = 0; index < context.Encoder.GetCount(); index++)
            {
                PgpKey2 key = context.Encoder.PeekItem(index) as PgpKey2;
                if (key.HasRevocationFor(keyId) || key.HasUserKey(keyId))
                {
                    this.LogDebug("Key is found");
                    return key;
                }
            }

            this.LogDebug("Cannot find specified key");
            return null;
        }

        /// <summary>
        /// Rebuilds the shared Cookies buffer on each call by joining every key's text with no
        /// separator.
        /// </summary>
        public override string ToString()
        {
            context.Cookies.Clear();
            for (int index = 0; index < context.Encoder.GetCount(); index++)
            {
                PgpKey2 key = context.Encoder.PeekItem(index) as PgpKey2;
                context.Cookies.Append(ValueHelper2.ConvertToString<object>(key, 'Ζ', 949));
            }

            return context.Cookies.ToText();
        }
    }
}
