/*
 * Wraps an OpenPGP key as two key rings: a secret ring kept in the shared state's Kernel and a
 * public ring in publicKey, either of which may be null. Loading builds a KeyringManager, reads
 * ring files or bytes into it and selects a key by user id, whose rings this object then shares by
 * reference. Read accessors pick a ring through GetKeyRing. Signing, certification, revocation and
 * expiry changes refresh the rings, unlock the secret ring through ExportSecretBlock, change the
 * secret ring and mirror the change onto the public ring, building one from the secret ring when
 * it is absent. An optional monitor receives status text and listing rows, and optional KeyOptions
 * may rewrite the passphrase before use.
 */
namespace Asn1Codec {

using System;
using System.Collections;
using System.Security.Cryptography;


/// <summary>
/// Holds no key material itself: every query and change goes to the secret ring (state.Kernel) or
/// the public ring (publicKey), and IsEmpty is true only when both are null.
/// </summary>
internal sealed class PgpKey2: KeyBase
{
    /// <summary>
    /// Public ring. It may stay null for a secret-only key; GetPublicKeyStore then derives one on
    /// demand, but HasPublicKey reports false until that happens.
    /// </summary>
    private PgpKeyRing publicKey;
    /// <summary>
    /// Set by CreateKeyring. FindKey throws while it is null, and AddSignature, FindSubKey and
    /// UpdateUserIds check it before trying a keyring lookup.
    /// </summary>
    private KeyringManager keyring;
    /// <summary>
    /// Receives the user id selector of the latest load; GetKeyIdList returns its o() text.
    /// </summary>
    private ByteBuffer3 keySelector;
    /// <summary>
    /// Reused by every DescribeKeys call, so each returned string comes from this one shared
    /// buffer.
    /// </summary>
    private ByteBuffer3 description;
    /// <summary>
    /// Shared state: Kernel is the secret ring, Header the text used as passphrase, Info the
    /// monitor and Data the options consulted by ExportSecretBlock.
    /// </summary>
    private ResultHandlerBase.ResultHandlerState state;

    /// <summary>
    /// Creates an empty key: both rings, the keyring, the monitor and the options are null, so
    /// IsEmpty stays true until a load or CopyKeysFrom.
    /// </summary>
    public PgpKey2()
        : base()
    {
        state = new ResultHandlerBase.ResultHandlerState();
        state.Header = new ByteBuffer3();
        keySelector = new ByteBuffer3();
        description = new ByteBuffer3();

        this.publicKey = null;
        state.Kernel = null;
        keyring = null;
        state.Info = null;
        state.Data = null;
    }


    /// <summary>
    /// Loads from the default ring files pubring.gpg and secring.gpg under path, using the selector
    /// "*".
    /// </summary>
    public PgpKey2(string path): this(path, "*")
    {
    }

    /// <summary>
    /// Loads from in-memory ring data, using the selector "*".
    /// </summary>
    public PgpKey2(byte[] data): this(data, "*")
    {
    }

    /// <summary>
    /// Unlike the default constructor, these leave the rings to the load call, which throws error
    /// 114 when no key matches userId.
    /// </summary>
    public PgpKey2(string path, string userId)
        : base()
    {
        state = new ResultHandlerBase.ResultHandlerState();
        state.Header = new ByteBuffer3();
        keySelector = new ByteBuffer3();
        description = new ByteBuffer3();

        LoadFromFiles(path, "pubring.gpg", "secring.gpg", userId);
    }

    public PgpKey2(string path, string publicFile, string secretFile, string userId)
        : base()
    {
        state = new ResultHandlerBase.ResultHandlerState();
        state.Header = new ByteBuffer3();
        keySelector = new ByteBuffer3();
        description = new ByteBuffer3();

        LoadFromFiles(path, publicFile, secretFile, userId);
    }

    /// <summary>
    /// Passes the whole array length, so a null data array fails on data.Length before any load
    /// starts.
    /// </summary>
    public PgpKey2(byte[] data, string userId)
        : base()
    {
        state = new ResultHandlerBase.ResultHandlerState();
        state.Header = new ByteBuffer3();
        keySelector = new ByteBuffer3();
        description = new ByteBuffer3();

        LoadFromData(data, data.Length, userId);
    }

    /// <summary>
    /// Order matters: CreateKeyring replaces any earlier manager and attaches the current monitor,
    /// LoadKeyringFiles checks and then reads the files, and only after that can FindKey select. A
    /// failed match throws 114 and leaves this key's rings as they were; a match makes this key
    /// share the found key's ring objects.
    /// </summary>
    public void LoadFromFiles(string path, string publicFile, string secretFile, string userId)
    {
        keySelector.x(userId);

        CreateKeyring();
        LoadKeyringFiles(path, publicFile, secretFile);
        PgpKey2 key = FindKey(userId);

        if (key == null) {
            throw new OpmlException(114, CryptoHelper4.UR(114));
        }

        CopyKeysFrom(key);
    }

    /// <summary>
    /// Same sequence as LoadFromFiles, but it reads length bytes of data instead of files.
    /// </summary>
    public void LoadFromData(byte[] data, int length, string userId)
    {
        keySelector.x(userId);

        CreateKeyring();
        LoadKeyringData(data, length);
        PgpKey2 key = FindKey(userId);

        if (key == null) {
            throw new OpmlException(114, CryptoHelper4.UR(114));
        }

        CopyKeysFrom(key);
    }

    /// <summary>
    /// Returns the selector text of the last load, not ids read from the rings.
    /// </summary>
    public string GetKeyIdList()
    {
        return keySelector.o();
    }

    public string GetUserIdText()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteUserIdText(buffer);

        return buffer.o();
    }

    /// <summary>
    /// Writes nothing for an empty key; otherwise it uses the secret ring when present, else the
    /// public one. Most Get/Write pairs below follow this pattern.
    /// </summary>
    public void WriteUserIdText(ByteBuffer3 output)
    {
        if (!IsEmpty()) {
            GetKeyRing(true).WriteCreationDate(output);
        }
    }

    public string GetFingerprint()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteFingerprint(buffer);

        return buffer.o();
    }

    public void WriteFingerprint(ByteBuffer3 output)
    {
        if (!IsEmpty()) {
            GetKeyRing(true).WriteFingerprint(output);
        }
    }

    public string GetKeyIdentity()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        this.WriteKeyIdentity(buffer);

        return buffer.o();
    }

    public void WriteKeyIdentity(ByteBuffer3 output)
    {
        if (!IsEmpty()) {
            GetKeyRing(true).WriteKeyIdentity(output);
        }
    }

    public string GetKeyId()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteKeyId(buffer);

        return buffer.o();
    }

    /// <summary>
    /// Builds the ring's revoker info in a scratch buffer and passes it through CryptoHelper4.g. It
    /// then hands the buffer's o() and Q() values to output.h, so output receives the transformed
    /// result rather than the raw info.
    /// </summary>
    public void WriteKeyId(ByteBuffer3 output)
    {
        if (!IsEmpty()) {
            ByteBuffer3 info = new ByteBuffer3();

            GetKeyRing(true).WriteRevokerInfo(info);

            CryptoHelper4.g(info);

            output.h(info.o(), info.Q());
        }
    }

    /// <summary>
    /// Returns the Header text, which CreateNewKey fills with the passphrase and ExportSecretBlock
    /// uses to unlock the secret ring.
    /// </summary>
    public string GetKeyIdText()
    {
        return state.Header.o();
    }

    /// <summary>
    /// Replaces the Header text, so it changes the passphrase that later unlock attempts use.
    /// </summary>
    public void SetUserIdText(string value)
    {
        state.Header.x(value);
    }

    public string GetRevokerList()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteRevokerList(buffer);

        return buffer.o();
    }

    public void WriteRevokerList(ByteBuffer3 output)
    {
        if (!IsEmpty()) {
            GetKeyRing(true).WriteRevokerList(output);
        }
    }

    /// <summary>
    /// Empty keys give "" here; the numeric getters below give 0 instead of throwing.
    /// </summary>
    public string GetVersion()
    {
        if (IsEmpty()) {
            return "";
        }

        return GetKeyRing(true).GetAlgorithmName();
    }

    public int GetCreationDays()
    {
        if (IsEmpty()) {
            return 0;
        }

        return GetKeyRing(true).GetKeyVersion();
    }

    public int GetKeyLength()
    {
        if (IsEmpty()) {
            return 0;
        }

        return GetKeyRing(true).GetKeyBitLength();
    }

    /// <summary>
    /// Checks the secret ring field directly.
    /// </summary>
    public bool HasSecretKey()
    {
        return null != state.Kernel;
    }

    /// <summary>
    /// Checks the field only, so a secret-only key returns false even though GetPublicKeyStore
    /// could derive a public ring.
    /// </summary>
    public bool HasPublicKey()
    {
        return null != publicKey;
    }

    /// <summary>
    /// Needs a loaded public ring; a ring derived later is ignored because the field is read
    /// directly.
    /// </summary>
    public bool IsRevocationCert()
    {
        return null != publicKey && publicKey.ContributorUri();
    }

    public string GetCreationTime()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteCreationTime(buffer);

        return buffer.o();
    }

    /// <summary>
    /// Formats the combined flags from GetKeyFlags through CryptoHelper4.Ut.
    /// </summary>
    public void WriteCreationTime(ByteBuffer3 output)
    {
        if (!IsEmpty()) {
            CryptoHelper4.Ut(GetKeyFlags(), output);
        }
    }

    public int GetKeyFlags()
    {
        if (IsEmpty()) {
            return 0;
        }

        return GetKeyRing(true).GetCombinedKeyFlags();
    }

    /// <summary>
    /// Passes false to GetKeyRing, so here the public ring wins over the secret ring when both
    /// exist.
    /// </summary>
    public int GetBitStrength()
    {
        if (IsEmpty()) {
            return 0;
        }

        return GetKeyRing(false).GetPrimaryUserFlags();
    }

    public string GetUserIdInfo()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteUserIdInfo(buffer);

        return buffer.o();
    }

    public void WriteUserIdInfo(ByteBuffer3 output)
    {
        if (!IsEmpty()) {
            GetKeyRing(true).WriteFingerprintBuffer(output);
        }
    }

    /// <summary>
    /// With a monitor set, this only forwards userId to the monitor. Otherwise, if a keyring was
    /// loaded, it reselects a key from that keyring by userId and throws 114 on no match. With
    /// neither present, nothing happens.
    /// </summary>
    public void AddSignature(string userId)
    {
        if (state.Info != null) {
            state.Info.SetUser(userId);
        } else if (keyring != null) {
            keySelector.x(userId);
            PgpKey2 key = FindKey(userId);

            if (key == null) {
                throw new OpmlException(114, CryptoHelper4.UR(114));
            }

            CopyKeysFrom(key);
        }
    }

    public string GetOwnerTrust()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteOwnerTrust(buffer);

        return buffer.o();
    }

    /// <summary>
    /// Runs when either ring exists. GetPublicKeyStore derives the public ring from the secret one
    /// if needed, and the key block is armored with mode 1.
    /// </summary>
    public void WriteOwnerTrust(ByteBuffer3 output)
    {
        if (HasPublicKey() || HasSecretKey()) {
            ByteBuffer3 block = new ByteBuffer3();

            PgpKeyRing.WriteKeyBlock(GetPublicKeyStore(), block);

            ArmorStream.Encode(output, block.r(), block.Q(), 1);
        }
    }

    public string GetKeyFingerprint()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteKeyFingerprint(buffer);

        return buffer.o();
    }

    /// <summary>
    /// Runs only for keys holding a secret ring, so a public-only key writes nothing; the secret
    /// key block is armored with mode 2.
    /// </summary>
    public void WriteKeyFingerprint(ByteBuffer3 output)
    {
        if (HasSecretKey()) {
            ByteBuffer3 block = new ByteBuffer3();

            PgpKeyRing.WriteKeyBlock(GetSecretKeyStore(), block);

            ArmorStream.Encode(output, block.r(), block.Q(), 2);
        }
    }

    public byte[] ExportPublicBlock()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteKeyData(buffer);

        return buffer.r();
    }

    /// <summary>
    /// Adds the public ring, then the secret ring, to one list and writes them together; an empty
    /// key leaves output untouched.
    /// </summary>
    public void WriteKeyData(ByteBuffer3 output)
    {
        EntryList list = new EntryList();

        if (HasPublicKey()) {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(list, GetPublicKeyStore(), 916, '\u0382');
        }

        if (HasSecretKey()) {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(list, GetSecretKeyStore(), 975, '\u03d9');
        }

        if (list.GetCount() > 0) {
            PgpKeyRing.WriteKeyRingList(list, output);
        }
    }

    public void LoadBytes(byte[] data)
    {
        LoadBytes(data, 0, data.Length);
    }

    /// <summary>
    /// A null array or a non-positive length is ignored. Otherwise the selector is always "*", so
    /// the first match in the supplied bytes is used; no match throws 114.
    /// </summary>
    public void LoadBytes(byte[] data, int offset, int length)
    {
        if (data != null && length > 0) {
            keySelector.x("*");
            CreateKeyring();
            LoadKeyringData(BufferHelper.F(data, offset, length), length);
            PgpKey2 key = FindKey("*");

            if (key == null) {
                throw new OpmlException(114, CryptoHelper4.UR(114));
            }

            CopyKeysFrom(key);
        }
    }

    /// <summary>
    /// These three skip the IsEmpty check, so on an empty key GetKeyRing throws error 508.
    /// </summary>
    public void WriteUserId(ByteBuffer3 output)
    {
        GetKeyRing(true).WriteUserIdData(output);
    }

    public void WriteSignature(ByteBuffer3 output)
    {
        GetKeyRing(true).WriteUserIdInfo(output);
    }

    public void WriteTrust(ByteBuffer3 output)
    {
        GetKeyRing(true).WriteUserIdName(output);
    }

    /// <summary>
    /// Also unguarded, so it throws 508 on an empty key; it prefers the public ring.
    /// </summary>
    public bool IsExpired()
    {
        return GetKeyRing(false).HasRevocationCert();
    }

    public string GetRevocationReason()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteRevocation(buffer);

        return buffer.o();
    }

    public void WriteRevocation(ByteBuffer3 output)
    {
        if (!IsEmpty()) {
            GetKeyRing(false).WriteRevokerNames(output);
        }
    }

    public int GetAlgorithm()
    {
        if (IsEmpty()) {
            return 0;
        }

        return GetKeyRing(false).GetRevocationState();
    }

    public string GetUserName()
    {
        ByteBuffer3 buffer = new ByteBuffer3();

        WriteUserName(buffer);

        return buffer.o();
    }

    public void WriteUserName(ByteBuffer3 output)
    {
        if (!IsEmpty()) {
            GetKeyRing(false).WriteRevocationState(output);
        }
    }

    /// <summary>
    /// True only when both rings are null; the keyring, monitor and options do not count.
    /// </summary>
    public bool IsEmpty()
    {
        return null == state.Kernel && null == publicKey;
    }

    /// <summary>
    /// Drops both rings, the keyring, the monitor and the options, and calls l on the Header and
    /// description buffers.
    /// </summary>
    public void Reset()
    {
        publicKey = null;
        state.Kernel = null;
        keyring = null;
        state.Info = null;
        state.Data = null; state.Header.l(); description.l();
    }

    /// <summary>
    /// Refreshes both rings first so the packet is written from current key data; without a secret
    /// ring it throws 114.
    /// </summary>
    public void WriteSecretKeyPacket(byte tag, OnePassSignaturePacket packet)
    {
        RefreshKeys();

        if (!HasSecretKey()) {
            throw new OpmlException(114,
                "The secret key is not available in the current key.");
        }

        GetSecretKeyStore().WriteSecretKeyPacket(tag, packet);
    }

    /// <summary>
    /// A null hash returns quietly before the secret-key check, so a missing secret ring is
    /// reported only when a hash is given. ExportSecretBlock unlocks the secret ring, and its
    /// output text is passed on as the passphrase.
    /// </summary>
    public void WriteKeyPacketHeader(HashAlgorithm hash, byte tag, SignaturePacket signature)
    {
        RefreshKeys();

        if (null == hash) {
            return;
        }

        if (!HasSecretKey()) {
            throw new OpmlException(114,
                "The secret key is not available in the current key.");
        }

        ByteBuffer3 passphrase = new ByteBuffer3();

        ExportSecretBlock(passphrase);

        GetSecretKeyStore().WriteKeyPacketHeader(hash, tag, passphrase.o(), signature);
    }

    /// <summary>
    /// A null signature or hash returns false without error, while a key with neither ring throws
    /// 114. Verification always uses the public ring, derived from the secret one when only that
    /// exists.
    /// </summary>
    public bool VerifySignature(SignaturePacket signature, string userId, HashAlgorithm hash)
    {
        RefreshKeys();

        if (signature == null || hash == null) {
            return false;
        }

        if (!(HasPublicKey() || HasSecretKey())) {
            throw new OpmlException(114,
                "The public key is not available in the current key.");
        }

        return GetPublicKeyStore().VerifySignature(signature, userId, hash);
    }

    /// <summary>
    /// Unlike FindKey, returns null instead of throwing when no keyring is loaded.
    /// </summary>
    internal PgpKey2 FindSubKey(string userId)
    {
        if (null == keyring) {
            return null;
        }

        return FindKey(userId);
    }

    /// <summary>
    /// Reads packet with the secret ring and the unlocked passphrase; a null packet returns before
    /// the secret-key check.
    /// </summary>
    internal void SignKey(EncryptedSessionKeyPacket packet)
    {
        RefreshKeys();

        if (null == packet) {
            return;
        }

        if (!HasSecretKey()) {
            throw new OpmlException(114,
                "The secret key is not available in the current key.");
        }

        ByteBuffer3 passphrase = new ByteBuffer3();

        ExportSecretBlock(passphrase);

        GetSecretKeyStore().ReadEncryptedSecretKey(packet, passphrase.o());
    }

    /// <summary>
    /// Needs only one ring of either kind; the public ring, derived if necessary, writes into
    /// packet.
    /// </summary>
    internal void VerifyKey(EncryptedSessionKeyPacket packet)
    {
        RefreshKeys();

        if (null == packet) {
            return;
        }

        if (!(HasPublicKey() || HasSecretKey())) {
            throw new OpmlException(114,
                "The public key is not available in the current key.");
        }

        GetPublicKeyStore().WriteEncryptedSecretKey(packet);
    }

    /// <summary>
    /// The issuer's secret ring and passphrase sign userId on each ring this key has, and the
    /// issuer is refreshed through its ExportSecretBlock call. A secret-only key then gets a new
    /// public ring filled from its secret ring, so both rings stay in step.
    /// </summary>
    internal void AddRevoker(string userId, PgpKey2 issuer, byte level)
    {
        RefreshKeys();

        if (!issuer.HasSecretKey()) {
            throw new OpmlException(114,
                "The secret key is not available in the issuer key.");
        }

        ByteBuffer3 passphrase = new ByteBuffer3();

        issuer.ExportSecretBlock(passphrase);

        if (HasPublicKey()) {
            GetPublicKeyStore().SignUserIds(issuer.GetSecretKeyStore(), passphrase.o(),
                level, userId);
        }

        if (HasSecretKey()) {
            GetSecretKeyStore().SignUserIds(issuer.GetSecretKeyStore(), passphrase.o(),
                level, userId);

            if (!HasPublicKey()) {
                // SetRevocationStore installs an empty ring first. GetPublicKeyStore then returns
                // that ring unchanged, because it derives only when the field is null, and CopyTo
                // fills it.
                SetRevocationStore(new PgpKeyRing());
                GetSecretKeyStore().CopyTo(GetPublicKeyStore());
            }
        }
    }

    /// <summary>
    /// Needs a monitor, otherwise it throws 508. Sends one SendMessage row per subkey of the
    /// secret-preferred ring, with the flags, creation time and expiry rendered as text.
    /// </summary>
    internal void ListSignatures()
    {
        RefreshKeys();

        if (null == state.Info) {
            throw new OpmlException(508, "No UserIdSetMonitor, should not happen!");
        }

        ByteBuffer3 dateText = new ByteBuffer3();
        ByteBuffer3 expiryText = new ByteBuffer3();
        ByteBuffer3 flagsText = new ByteBuffer3();
        EntryList subkeys = (EntryList) GetKeyRing(true).GetDivFlag();

        for (int index = 0; index < subkeys.GetCount(); index++) {
            PgpSubkey subkey = (PgpSubkey) subkeys.PeekItem(index);
            long created = subkey.GetSubkeyCreation();

            // Reset on each pass so text from the previous subkey is not carried into this row.
            dateText.l(); expiryText.l(); flagsText.l();

            CryptoHelper4.Ut(subkey.GetSubkeyFlags(), flagsText);

            CryptoHelper4.hV(created, "dd-MMM-yyyy HH:mm:ss", dateText);

            CryptoHelper4.hi(subkey.GetSubkeyLength(), created, expiryText);

            state.Info.SendMessage(subkey.GetSubkeyName(),
                subkey.GetFingerprintString(),
                CryptoHelper4.UJ(subkey.GetSubkeyVersion()),
                subkey.GetSubkeyExpiry(),
                subkey.GetSubkeyFlags(),
                flagsText.o(),
                dateText.o(),
                expiryText.o(),
                subkey.HasEncryptionUsage());
        }
    }

    /// <summary>
    /// Needs a monitor. It first reports each revocation on the public-preferred ring, verifying it
    /// against the revoking key. It then reports each user id and its certifications, verifying
    /// those whose status is still 0. Status codes set here are 1 for failed verification, 2 for
    /// success and 3 when no signing key is found.
    /// </summary>
    internal void UpdateUserIds()
    {
        RefreshKeys();

        if (null == state.Info) {
            throw new OpmlException(508, "No UserIdSetMonitor, should not happen!");
        }

        ByteBuffer3 dateText = new ByteBuffer3();
        ByteBuffer3 userText = new ByteBuffer3();
        ByteBuffer3 keyIdText = new ByteBuffer3();
        PgpKeyRing ring = GetKeyRing(false);
        EntryList revocations = (EntryList) ring.GetPassword();

        for (int index = 0; index < revocations.GetCount(); index++) {
            userText.l(); keyIdText.l();
            PgpRevocation revocation = (PgpRevocation) revocations.PeekItem(index);
            // The monitor is asked first; the keyring is searched only when the monitor returns
            // null and a keyring is loaded.
            KeyBase revoker = state.Info.FindEndpoint(revocation.GetFingerprintHex());

            if (!((PgpKey2) revoker != null || keyring == null)) {
                revoker = FindKey(revocation.GetFingerprintHex());
            }

            // An unknown revoker marks the entry 3, and only its fingerprint is reported as the
            // key id.
            if (!(revoker is PgpKey2)) {
                keyIdText.x(revocation.GetFingerprintHex());
                revocation.SetRevocationState(3);
            } else {
                PgpKey2 revokerKey = (PgpKey2) revoker;

                revokerKey.WriteUserIdInfo(userText);
                revokerKey.WriteKeyIdentity(keyIdText);

                // Entries already at 2 or 4 are not verified again.
                if (!(revocation.GetRevocationState() == 2 || revocation.GetRevocationState() == 4)) {
                    object packet = revocation.GetRevocationPacket();
                    object signature = revocation.GetRevocationSignature();

                    if (GetPublicKeyStore().VerifyCertification(revokerKey.GetPublicKeyStore(),
                            (SignaturePacket) packet,
                            signature as PublicKeyPacket)) {
                        revocation.SetRevocationState(2);
                    } else {
                        revocation.SetRevocationState(1);
                    }
                }
            }

            // When a revoker was found, userText already holds its info, and this key's
            // WriteUserIdInfo output is written into the same buffer before the row is sent.
            dateText.l(); CryptoHelper4.hV(revocation.GetRoot(),
                "dd-MMM-yyyy HH:mm:ss", dateText);
            WriteUserIdInfo(userText);

            state.Info.Connect(userText.o(),
                keyIdText.o(),
                userText.o(),
                CryptoHelper4.UJ(revocation.GetRevocationCode()),
                CryptoHelper4.Uq(revocation.GetRevocationReason()),
                dateText.o(),
                revocation.GetRevocationAlgorithm(),
                revocation.GetRevocationState());
        }

        EntryList keys = (EntryList) ring.GetUserIds();

        for (int index = 0; index < keys.GetCount(); index++) {
            PgpKey key = (PgpKey) keys.PeekItem(index);
            string userId = key.GetPassword();

            // A user id with a primary key gets its own row for this key, with the fixed values 19
            // and 2.
            if (key.HasPrimaryKey()) {
                keyIdText.l(); WriteKeyId(keyIdText);
                userText.l(); WriteUserIdInfo(userText);

                dateText.l(); CryptoHelper4.hV(key.GetRoot(),
                    "dd-MMM-yyyy HH:mm:ss", dateText);

                state.Info.Connect(userId,
                    keyIdText.o(),
                    userText.o(),
                    CryptoHelper4.UJ(key.GetKeyType()),
                    CryptoHelper4.Uq(key.GetKeyAlgorithm()),
                    dateText.o(),
                    19, 2);
            }

            for (int subIndex = 0; subIndex < key.GetSubkeyCount(); subIndex++) {
                // Only certifications with status 0 are looked up and verified; the others keep
                // their recorded status and signer text.
                if (key.GetAlgorithmAt(subIndex) == 0) {
                    KeyBase signer = state.Info.FindEndpoint(key.GetFingerprintHex(subIndex));

                    // Same lookup order as for revocations: the monitor first, then the keyring if
                    // one exists.
                    if (!(signer is PgpKey2 || keyring == null)) {
                        signer = FindKey(key.GetFingerprintHex(subIndex));
                    }

                    if (!(signer is PgpKey2)) {
                        key.SetAlgorithmAt(subIndex, 3);
                    } else {
                        PgpKey2 signerKey = (PgpKey2) signer;
                        object subkey = key.GetSubkey(subIndex);
                        object packets = key.GetPackets();

                        if (GetPublicKeyStore().VerifyCertification(signerKey.GetPublicKeyStore(),
                                subkey as SignaturePacket,
                                packets as UserIdPacket)) {
                            key.SetAlgorithmAt(subIndex, 2);
                        } else {
                            key.SetAlgorithmAt(subIndex, 1);
                        }

                        userText.l();

                        signerKey.WriteUserIdInfo(userText);

                        // Stores the signer's info on the certification, so later listings show it
                        // without another lookup.
                        key.SetUserIdAt(subIndex, userText.o());
                    }
                }

                dateText.l(); CryptoHelper4.hV(
                    key.GetSubkeyExpiry(subIndex),
                    "dd-MMM-yyyy HH:mm:ss", dateText);

                state.Info.Connect(userId,
                    key.GetFingerprintHex(subIndex),
                    key.GetUserIdAt(subIndex),
                    CryptoHelper4.UJ(key.GetSubkeyAlgorithm(subIndex)),
                    CryptoHelper4.Uq(key.GetSubkeyVersion(subIndex)),
                    dateText.o(),
                    key.GetSubkeyUsage(subIndex),
                    key.GetAlgorithmAt(subIndex));
            }
        }
    }

    /// <summary>
    /// The status message goes out before the secret-key check, so the monitor sees it even when
    /// the call then throws 114. The secret ring certifies itself with seconds. The public ring is
    /// then updated with the same change, or rebuilt from the secret ring when missing.
    /// </summary>
    internal void ChangeExpiration(int seconds)
    {
        ByteBuffer3 message = new ByteBuffer3();
        RefreshKeys();
        message.x("Changing expiration time to \"");
        message.d(seconds);
        message.l(" sec\"");
        NotifyStatus(message.o());

        if (!HasSecretKey()) {
            throw new OpmlException(114, "The secret key is not available in the current key.");
        }

        ByteBuffer3 passphrase = new ByteBuffer3();

        ExportSecretBlock(passphrase);

        GetSecretKeyStore().ApplyCertifications(GetSecretKeyStore(), passphrase.o(), seconds);

        if (HasPublicKey()) {
            GetPublicKeyStore().ApplyCertifications(GetSecretKeyStore(), passphrase.o(), seconds);
        } else {
            SetRevocationStore(new PgpKeyRing());
            GetSecretKeyStore().CopyTo(GetPublicKeyStore());
        }

        NotifyStatus("The expiration time is changed");
    }

    /// <summary>
    /// After the secret-key check, a userId for which CryptoHelper4.J returns false is rejected
    /// with error 121.
    /// </summary>
    internal void ChangePassphraseAlgorithm(string userId, byte level)
    {
        RefreshKeys();

        if (!HasSecretKey()) {
            throw new OpmlException(114,
                "The secret key is not available in the current key.");
        }

        if (!CryptoHelper4.J(userId)) {
            throw new OpmlException(121, CryptoHelper4.UR(121));
        }

        ByteBuffer3 passphrase = new ByteBuffer3();

        ExportSecretBlock(passphrase);
        GetSecretKeyStore().SignCertification(GetSecretKeyStore(), passphrase.o(),
            level, userId);

        if (HasPublicKey()) {
            GetPublicKeyStore().SignCertification(GetSecretKeyStore(), passphrase.o(),
                level, userId);
        } else {
            SetRevocationStore(new PgpKeyRing());
            GetSecretKeyStore().CopyTo(GetPublicKeyStore());
        }
    }

    /// <summary>
    /// Both keys are refreshed, and the revoker's identity is captured before the checks. A revoker
    /// already present on the secret ring throws 114, so a key cannot be designated twice.
    /// </summary>
    internal void DesignateRevoker(PgpKey2 revoker, bool sensitive, byte algorithm)
    {
        ByteBuffer3 revokerId = new ByteBuffer3();
        RefreshKeys();
        revoker.RefreshKeys();
        revoker.WriteKeyIdentity(revokerId);

        if (!HasSecretKey()) {
            throw new OpmlException(114,
                "The secret key is not available in the current key.");
        }

        if (GetSecretKeyStore().ContainsRevoker(revokerId.o())) {
            throw new OpmlException(114,
                "This key has already been designated as a revoker");
        }

        ByteBuffer3 passphrase = new ByteBuffer3();
        ExportSecretBlock(passphrase);
        GetSecretKeyStore().AddRevoker(GetSecretKeyStore(),
            passphrase.o(), algorithm,
            revokerId.o(), sensitive);

        if (HasPublicKey()) {
            GetPublicKeyStore().AddRevoker(GetSecretKeyStore(),
                passphrase.o(), algorithm,
                revokerId.o(), sensitive);
        } else {
            SetRevocationStore(new PgpKeyRing());
            GetSecretKeyStore().CopyTo(GetPublicKeyStore());
        }
    }

    /// <summary>
    /// Accepts only a key for which both IsRevocationCert and HasPublicKey hold, otherwise it
    /// throws 508. Its public ring is imported into each ring this key has; a key with neither ring
    /// does not change.
    /// </summary>
    internal void CheckRevocation(PgpKey2 certificate)
    {
        if (!(certificate.IsRevocationCert() && certificate.HasPublicKey())) {
            throw new OpmlException(508, "Not revocation cert key, should not happen!");
        }

        if (HasPublicKey()) {
            publicKey.ImportRevocation(certificate.GetPublicKeyStore());
        }

        if (HasSecretKey()) {
            state.Kernel.ImportRevocation(certificate.GetPublicKeyStore());
        }
    }

    /// <summary>
    /// The issuer's secret ring, unlocked with the issuer's passphrase, signs the revocation on
    /// each ring of this key. A secret-only key then gets a public ring filled from its secret one.
    /// </summary>
    internal void RevokeKey(PgpKey2 issuer, string userId, byte reasonCode, int flags, string reason)
    {
        RefreshKeys();
        issuer.RefreshKeys();

        if (!issuer.HasSecretKey()) {
            throw new OpmlException(114,
                "The secret key is not available in the current key.");
        }

        ByteBuffer3 passphrase = new ByteBuffer3();

        issuer.ExportSecretBlock(passphrase);

        if (HasPublicKey()) {
            GetPublicKeyStore().RevokeKey(issuer.GetSecretKeyStore(),
                passphrase.o(), userId, reasonCode,
                flags, reason);
        }

        if (HasSecretKey()) {
            GetSecretKeyStore().RevokeKey(issuer.GetSecretKeyStore(),
                passphrase.o(), userId, reasonCode,
                flags, reason);

            if (!HasPublicKey()) {
                SetRevocationStore(new PgpKeyRing());
                GetSecretKeyStore().CopyTo(GetPublicKeyStore());
            }
        }
    }

    /// <summary>
    /// keyId must name a subkey on either ring, otherwise this throws 508; the certificate is
    /// always written from the public ring.
    /// </summary>
    internal void WriteRevocationCertificate(string keyId, ByteBuffer3 output)
    {
        if (!HasRevocationFor(keyId)) {
            throw new OpmlException(508,
                "Cannot generate revocation cert, should not happen!");
        }

        GetPublicKeyStore().WriteRevocationCertificate(keyId, output);
    }

    /// <summary>
    /// Sends an empty status first, unlocks the ring with the current passphrase, then sets
    /// newPassphrase on the secret ring.
    /// </summary>
    internal void ChangePassphrase(string newPassphrase)
    {
        RefreshKeys();
        NotifyStatus("");

        if (!HasSecretKey()) {
            throw new OpmlException(114, "The secret key is not available in the current key.");
        }

        ByteBuffer3 passphrase = new ByteBuffer3();

        ExportSecretBlock(passphrase);

        GetSecretKeyStore().SetSecretKeyPassword(passphrase.o(), newPassphrase);

        NotifyStatus("The passphrase is changed");
    }

    /// <summary>
    /// Unlocks the secret ring and leaves the text used as the passphrase in output. Without
    /// options that text is the Header. With options, the Header goes into output and its o() value
    /// fills a one-element array. ApplyProtection then receives this key's WriteUserIdInfo and
    /// WriteKeyId text and may replace the array element, which unlocks the ring and is written to
    /// output.
    /// </summary>
    internal void ExportSecretBlock(ByteBuffer3 output)
    {
        RefreshKeys();

        if (null != state.Data) {
            output.x(GetKeyIdText());
            string[] passphrase = new string[1] { output.o() };
            ByteBuffer3 userText = new ByteBuffer3();
            ByteBuffer3 keyIdText = new ByteBuffer3();

            WriteUserIdInfo(userText);
            WriteKeyId(keyIdText);
            state.Data.ApplyProtection(userText.o(), keyIdText.o(), passphrase);

            GetSecretKeyStore().ProtectSecretKey(passphrase[0]);
            output.x(passphrase[0]);
        } else {
            GetSecretKeyStore().ProtectSecretKey(GetKeyIdText());
            output.x(GetKeyIdText());
        }
    }

    /// <summary>
    /// Any exception from ProtectSecretKey, like a missing secret ring, gives false; true only
    /// means the call completed.
    /// </summary>
    internal bool TryPassphrase(string passphrase)
    {
        RefreshKeys();

        if (null == GetSecretKeyStore()) {
            return false;
        }

        try {
            GetSecretKeyStore().ProtectSecretKey(passphrase);
        } catch (Exception) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// When only the secret ring exists, lazily builds and caches a public ring copied from it;
    /// returns null when both rings are null.
    /// </summary>
    internal PgpKeyRing GetPublicKeyStore()
    {
        if (null == publicKey && HasSecretKey()) {
            publicKey = new PgpKeyRing();
            GetSecretKeyStore().CopyTo(publicKey);
        }

        return publicKey;
    }

    /// <summary>
    /// Replaces the public ring reference without copying anything.
    /// </summary>
    internal void SetRevocationStore(PgpKeyRing ring)
    {
        publicKey = ring;
    }

    internal PgpKeyRing GetSecretKeyStore()
    {
        return state.Kernel;
    }

    internal void SetSecretKeyStore(PgpKeyRing ring)
    {
        state.Kernel = ring;
    }

    internal void SetMonitor(SenderBase monitor)
    {
        state.Info = monitor;
    }

    internal void SetOptions(KeyOptions options)
    {
        state.Data = options;
    }

    /// <summary>
    /// Searches the secret ring, then the public ring; gives false when both are null.
    /// </summary>
    internal bool HasUserKey(string userId)
    {
        if (null != state.Kernel && state.Kernel.ContainsUserId(userId)) {
            return true;
        }

        if (null != publicKey && publicKey.ContainsUserId(userId)) {
            return true;
        }

        return false;
    }

    internal bool HasRevocationFor(string keyId)
    {
        if (null != state.Kernel && state.Kernel.ContainsSubkey(keyId)) {
            return true;
        }

        if (null != publicKey && publicKey.ContainsSubkey(keyId)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Needs both rings. Direction 1 copies subkeys from the secret ring into the public ring and 2
    /// copies the other way; any other value does nothing.
    /// </summary>
    internal void LinkKeys(int direction)
    {
        if (HasPublicKey() && HasSecretKey()) {
            if (1 == direction) {
                publicKey.CopySubKeysFrom(state.Kernel);
            } else if (2 == direction) {
                state.Kernel.CopySubKeysFrom(publicKey);
            }
        }
    }

    /// <summary>
    /// With preferSecret the order is secret then public; without it the public ring comes first.
    /// Throws 508 only when both rings are null, which the IsEmpty guards prevent in most callers.
    /// </summary>
    private PgpKeyRing GetKeyRing(bool preferSecret)
    {
        if (preferSecret && null != state.Kernel) {
            return state.Kernel;
        }

        if (null != publicKey) {
            return publicKey;
        }

        if (null != state.Kernel) {
            return state.Kernel;
        }

        throw new OpmlException(508, "No PGPKey, should not happen!");
    }

    /// <summary>
    /// Shares the source's ring objects rather than copying them, so later changes made through
    /// either key affect both.
    /// </summary>
    private void CopyKeysFrom(PgpKey2 source)
    {
        SetSecretKeyStore(source.state.Kernel); SetRevocationStore(source.publicKey);
    }

    /// <summary>
    /// Called at the start of most operations so both rings refresh their packet keys before use.
    /// </summary>
    private void RefreshKeys()
    {
        if (null != publicKey) {
            publicKey.RefreshPacketKeys();
        }

        if (null != state.Kernel) {
            state.Kernel.RefreshPacketKeys();
        }
    }

    /// <summary>
    /// Skipped silently when no monitor is set.
    /// </summary>
    private void NotifyStatus(string message)
    {
        if (null != state.Info) {
            state.Info.Disconnect(message);
        }
    }

    /// <summary>
    /// Each call discards the previous manager. The listener is whatever monitor is set at this
    /// moment, so SetMonitor must come first for load messages to reach it.
    /// </summary>
    internal void CreateKeyring()
    {
        keyring = new KeyringManager();
        keyring.SetListener(state.Info);
    }

    /// <summary>
    /// Checks the paths before loading and requires CreateKeyring to have run.
    /// </summary>
    internal void LoadKeyringFiles(string path, string publicFile, string secretFile)
    {
        if (null == keyring) {
            throw new OpmlException(508, "keyring is null, should not happen!");
        }

        keyring.CheckKeyringPaths(path, publicFile, secretFile);
        keyring.LoadKeysFromFiles(path, publicFile, secretFile);
    }

    internal void LoadKeyringData(byte[] data, int length)
    {
        if (null == keyring) {
            throw new OpmlException(508, "keyring is null, should not happen!");
        }

        keyring.LoadKeysFromData(data, length);
    }

    internal PgpKey2 FindKey(string userId)
    {
        if (null == keyring) {
            throw new OpmlException(508, "keyring is null, should not happen!");
        }

        return keyring.FindKey(userId);
    }

    /// <summary>
    /// Starts by calling l on the shared description buffer, then writes a KeyId header. After that
    /// come packet listings of the requested rings, or a "No ... Key" line when a requested ring is
    /// missing. The public section reads the field directly, so a secret-only key reports no public
    /// key.
    /// </summary>
    public string DescribeKeys(bool detailed, bool includePublic, bool includeSecret)
    {
        description.l();
        description.l("[KeyId: ");
        WriteKeyId(description);
        description.l("]\r\n");

        if (includeSecret) {
            if (null != state.Kernel) {
                description.l(">Secret Key:\r\n");

                EntryList packets = new EntryList();

                PgpKeyRing.CollectKeyPackets(state.Kernel,
                    false, packets);

                OpenPgpPacket.WriteList(description,
                    packets, detailed);
            }
            else {
                description.l(">No Secret Key\r\n");
            }
        }

        if (includePublic) {
            if (null != publicKey && includePublic) {
                description.l(">Public Key:\r\n");

                EntryList packets = new EntryList();

                PgpKeyRing.CollectKeyPackets(publicKey,
                    false, packets);

                OpenPgpPacket.WriteList(description,
                    packets, detailed);
            } else {
                description.l(">No Public Key\r\n");
            }
        }

        return description.o();
    }

    /// <summary>
    /// Describes both rings in full detail.
    /// </summary>
    public override string ToString()
    {
        return (DescribeKeys(true, true, true));
    }

    /// <summary>
    /// Builds a fresh key whose secret ring comes from PgpKeyRing.CreateKey and stores passphrase
    /// in Header for later unlocking. A new public ring is then filled from the secret ring, so the
    /// result holds both rings.
    /// </summary>
    public static PgpKey2 CreateNewKey(
        string userId, string passphrase, int keySize, 
        byte keyAlgorithm, byte cipherAlgorithm, byte hashAlgorithm, 
        int expirationDays, int subkeySize, int keyUsage, 
        bool protect)
    {
        PgpKey2 key = new PgpKey2();

        key.publicKey = new PgpKeyRing();

        key.state.Kernel = 
            PgpKeyRing.CreateKey(userId, passphrase, keySize, 
            keyAlgorithm, cipherAlgorithm, hashAlgorithm, expirationDays, subkeySize, keyUsage, protect);

        key.state.Header.x(passphrase);
        key.state.Kernel.CopyTo(key.publicKey);

        return key;
    }
}


internal abstract partial class KeyOptions: SessionBase
{
    internal EntryList userIds;
    internal EntryList subkeys;
    internal EntryList signatures;
    internal bool E;
    internal bool O;
    internal ByteBuffer3 F;
    internal ByteBuffer3 J;
    internal ByteBuffer3 Y;
    internal ByteBuffer3 h;
    internal bool T;
    internal bool U;
    internal bool g;
    internal StreamAdapter cipherChoice;
    internal bool k;
    internal bool w;
    internal bool y;
    internal bool H;
    internal ByteBuffer3 i;
    internal ByteBuffer3 r;
    internal int hh;
    internal bool I;
    internal bool R;
    internal bool a;
    internal bool b;
    internal ByteBuffer3 s;
    internal ByteBuffer3 L;
    internal ByteBuffer3 jgy;
    internal bool jgx;
    internal bool jhb;
    internal bool q;
    internal ByteBuffer3 jgz;

    /// <summary>
    /// Passes owner on to SessionBase.
    /// </summary>
    public KeyOptions(object owner)
        : base(owner) {
    }

    /// <summary>
    /// Called by PgpKey2.ExportSecretBlock with the key's user id info and key id. passphrase has
    /// one element holding the current passphrase, and whatever the implementation leaves there is
    /// used to unlock the secret ring.
    /// </summary>
    public abstract void ApplyProtection(string userId, string keyId, string[] passphrase);
}


} //end of root namespace
