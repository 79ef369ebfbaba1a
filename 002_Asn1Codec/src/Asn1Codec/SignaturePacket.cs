/*
 * Models an OpenPGP signature packet of version 3 or 4. ParseBody reads the body into fields and
 * subpacket lists, WriteBody rebuilds the body from them, and the getters and setters read or
 * change those fields in between. Version 4 keeps most data in hashed and unhashed subpacket
 * lists, which FindSubpacket searches and the Set methods add to. Version 3 keeps the creation
 * time and issuer key ID in fixed fields instead. Signing and verifying first compute a digest,
 * either over the packet's own hashed portion (ComputeDigest) or over a key plus a user ID, subkey
 * or literal data target (ComputeBindingDigest), and then check or produce the two quick-check
 * bytes and the MPI values. Counter is set while writing or parsing, marks where the hashed
 * portion ends, and ties the encoded body to both digest routines.
 */
namespace Asn1Codec {
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Collections;
    using System.Data;
    using System.Net.Mime;
    using System.Runtime.Remoting;
    using System.Web;
    using System.Web.Security;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    /// <summary>
    /// Field roles, as the code uses them: state.c is the version and state.U the signature type.
    /// state.S is the version 3 creation time. state.n holds the hashed subpackets and Children the
    /// unhashed ones. state.O holds the two quick-check bytes, and state.A and Staging hold the
    /// first and second signature MPIs. Marker is the hash algorithm byte, and Counter is the end
    /// of the hashed portion.
    /// </summary>
    internal sealed class SignaturePacket : OpenPgpPacket {
        private int publicKeyAlgorithm;
        /// <summary>
        /// Written and parsed only for version 3. SetIssuerKeyId also updates it alongside the
        /// subpacket, so the fixed field and the subpacket hold the same ID after that call.
        /// </summary>
        private ByteBuffer3 issuerKeyId;
        private RevocationKeyPacket.SignatureState state;
        /// <summary>
        /// A new packet starts as version 4 with signature type 0, public-key algorithm 1 and hash
        /// algorithm byte 2. Its lists and buffers start empty, and the current time is taken as
        /// the version 3 creation time. Counter stays 0 until a write or parse sets it.
        /// </summary>
        public SignaturePacket() {
            state.n = new EntryList();
            this.Children = new EntryList();
            state.O = new ByteBuffer3();
            state.A = new ByteBuffer3();
            Staging = new ByteBuffer3();
            issuerKeyId = new ByteBuffer3();
            SetLength(2);
            state.c = 4;
            state.U = 0;
            publicKeyAlgorithm = 1;
            Marker = 2;
            Counter = 0;
            state.S = CryptoHelper4.UnixTimeNow();
        }
        public int ContributorUri() {
            // Each getter below calls ReadPacket before touching a field, and each setter calls
            // StartReading after a change. ContributorUri returns the version, which most other
            // members test for 3 or 4.
            this.ReadPacket();
            return state.c;
        }
        public void SetVersion(int version) {
            // Validation is skipped when the value is unchanged. A new value other than 3 or 4
            // throws in CheckVersion before any field changes, so a failed call leaves the packet
            // as it was.
            if (state.c != version) {
                this.CheckVersion(version);
                state.c = version;
                // Version 3 switches the base class's enabled state off through SetEnabled(false).
                if (state.c <= 3) {
                    base.SetEnabled(false);
                }
                StartReading();
            }
        }
        public int SignatureType() {
            this.ReadPacket();
            return state.U;
        }
        /// <summary>
        /// The signature type is read again at digest time by CheckSignatureType, so it decides
        /// which targets ComputeBindingDigest accepts.
        /// </summary>
        public void SetSignatureType(int signatureType) {
            if (state.U != signatureType) {
                state.U = signatureType;
                StartReading();
            }
        }
        public int PublicKeyAlgorithm() {
            this.ReadPacket();
            return publicKeyAlgorithm;
        }
        /// <summary>
        /// Algorithm 17 is the only value SignDigest treats specially, by splitting the signature
        /// bytes into two MPIs.
        /// </summary>
        public void SetPublicKeyAlgorithm(int algorithm) {
            if (publicKeyAlgorithm != algorithm) {
                publicKeyAlgorithm = algorithm;
                StartReading();
            }
        }
        /// <summary>
        /// Returns Marker, the byte written after the public-key algorithm. GetHashAlgorithmName
        /// and CreateHashAlgorithm both take it as the hash algorithm.
        /// </summary>
        public int IsCritical() {
            this.ReadPacket();
            return Marker;
        }
        /// <summary>
        /// Sets Marker, the hash algorithm byte. The base class's EnsureAvailable called from
        /// ReadSubpackets is a separate member.
        /// </summary>
        public void EnsureAvailable(int hashAlgorithm) {
            if (Marker != hashAlgorithm) {
                Marker = hashAlgorithm;
                StartReading();
            }
        }
        /// <summary>
        /// Returns the hashed subpacket list, which is the part covered by the digest.
        /// UnhashedSubpackets returns the list written after Counter is taken.
        /// </summary>
        public EntryList GetLength() {
            this.ReadPacket();
            return state.n;
        }
        public EntryList UnhashedSubpackets() {
            this.ReadPacket();
            return this.Children;
        }
        /// <summary>
        /// Returns the two quick-check bytes, either stored by SignDigest from the digest or read
        /// by ParseBody. GetRoot returns their count, which VerifyDigest requires to be exactly 2.
        /// </summary>
        public byte[] MarkComplete() {
            this.ReadPacket();
            return state.O.r();
        }
        public int GetRoot() {
            this.ReadPacket();
            return state.O.Q();
        }
        /// <summary>
        /// Only the first length bytes of the digest are kept; SignDigest passes 2.
        /// </summary>
        public void SetLeft16BitsHash(byte[] hash, int length) {
            state.O.B(hash, length);
            StartReading();
        }
        /// <summary>
        /// For public-key algorithm 17, SignedData1 and SignedData2 hold the two halves of the
        /// signature. Otherwise SignDigest puts the whole signature in SignedData1 and leaves
        /// SignedData2 empty.
        /// </summary>
        public byte[] SignedData1() {
            this.ReadPacket();
            return state.A.r();
        }
        public int SignedData1Length() {
            this.ReadPacket();
            return state.A.Q();
        }
        public byte[] SignedData2() {
            this.ReadPacket();
            return Staging.r();
        }
        public int SignedData2Length() {
            this.ReadPacket();
            return Staging.Q();
        }
        /// <summary>
        /// Counter is the output length right after the hashed subpackets, or the read position
        /// there when parsing. It is 0 on a fresh packet until WriteBody or ParseBody runs. The
        /// result of base.GetRoot() is discarded.
        /// </summary>
        public int HashedDataLength() {
            this.ReadPacket();
            base.GetRoot();
            return Counter;
        }
        public void AddDefaultSubpackets(int keyAlgorithm) {
            // A creation time subpacket (tag 2) stamped with the current time is always added to
            // the hashed list. Calling this twice leaves two of them, and FindSubpacket returns
            // the first.
            ConnectionScope creationTime = (ConnectionScope)CreateSubpacket(2, false);
            creationTime.WriteTime(CryptoHelper4.UnixTimeNow());
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.n, creationTime, 500, 'Ǣ');
            // Only key algorithm values 16 to 19 add the preference, features and key server
            // subpackets. Any other value adds only the creation time.
            if (keyAlgorithm <= 19 && keyAlgorithm >= 16) {
                PreferredSymmetricAlgorithmsPacket symmetric = (PreferredSymmetricAlgorithmsPacket)CreateSubpacket(11, false);
                symmetric.WriteBytes(CryptoHelper4.ReadKeyBytes(), CryptoHelper4.GetKeyBufferLength());
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.n, symmetric, 538, 'Ȍ');
                PreferredHashAlgorithmsPacket hashes = (PreferredHashAlgorithmsPacket)CreateSubpacket(21, false);
                hashes.WriteBytes(CryptoHelper4.ReadIvBytes(), CryptoHelper4.IvBufferLength());
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.n, hashes, 717, '˛');
                PreferredCompressionAlgorithmsPacket compression = (PreferredCompressionAlgorithmsPacket)CreateSubpacket(22, false);
                compression.WriteBytes(CryptoHelper4.ReadTrailerBytes(), CryptoHelper4.TrailerBufferLength());
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.n, compression, 122, 'l');
                FeaturesPacket features = (FeaturesPacket)CreateSubpacket(30, false);
                // The features subpacket is given the single byte 1 and the key server subpacket
                // the single byte 128, both through the same one-byte array.
                byte[] flags = new byte[1];
                flags[0] = 1;
                features.WriteBytes(flags, 1);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(state.n, features, 738, '˴');
                KeyServerPreferencesPacket keyServer = (KeyServerPreferencesPacket)CreateSubpacket(23, false);
                flags[0] = 128;
                keyServer.WriteBytes(flags, 1);
                state.n.Add(keyServer);
            }
        }
        /// <summary>
        /// The caller's hash is expected to already hold the signed data. ComputeDigest adds the
        /// hashed portion and trailer and finalises the digest, and the result is then checked
        /// against this packet's signature.
        /// </summary>
        public bool VerifyWithHash(PublicKeyPacket key, System.Security.Cryptography.HashAlgorithm hash) {
            ByteBuffer3 digest = new ByteBuffer3();
            ComputeDigest(hash, digest);
            return VerifyDigest(key, digest.r(), digest.Q());
        }
        /// <summary>
        /// The same key supplies the hashed key material and the public key that checks the
        /// signature.
        /// </summary>
        public bool VerifyWithKey(PublicKeyPacket key, OpenPgpPacket target) {
            ByteBuffer3 digest = new ByteBuffer3();
            ComputeBindingDigest(key, target, digest);
            return VerifyDigest(key, digest.r(), digest.Q());
        }
        /// <summary>
        /// subject is hashed together with target, but key checks the resulting signature.
        /// </summary>
        public bool VerifyBinding(PublicKeyPacket key, PublicKeyPacket subject, OpenPgpPacket target) {
            ByteBuffer3 digest = new ByteBuffer3();
            ComputeBindingDigest(subject, target, digest);
            return VerifyDigest(key, digest.r(), digest.Q());
        }
        /// <summary>
        /// The version is taken from the key first so the digest follows the matching layout. A key
        /// version other than 3 or 4 throws in SetVersion.
        /// </summary>
        public void SignWithHash(SecretKeyPacket key, string password, System.Security.Cryptography.HashAlgorithm hash) {
            ByteBuffer3 digest = new ByteBuffer3();
            SetVersion(key.GetVersion());
            ComputeDigest(hash, digest);
            SignDigest(key, password, digest.r(), digest.Q());
        }
        /// <summary>
        /// The signing key is also the key hashed in front of the target.
        /// </summary>
        public void SignWithSigner(SecretKeyPacket key, string password, OpenPgpPacket target) {
            ByteBuffer3 digest = new ByteBuffer3();
            SetVersion(key.GetVersion());
            ComputeBindingDigest(key, target, digest);
            SignDigest(key, password, digest.r(), digest.Q());
        }
        /// <summary>
        /// Like SignWithSigner, except the subject key is hashed while key produces the signature.
        /// </summary>
        public void SignBinding(SecretKeyPacket key, PublicKeyPacket subject, string password, OpenPgpPacket target) {
            ByteBuffer3 digest = new ByteBuffer3();
            SetVersion(key.GetVersion());
            ComputeBindingDigest(subject, target, digest);
            SignDigest(key, password, digest.r(), digest.Q());
        }
        /// <summary>
        /// Version 3 returns the fixed issuer field. Version 4 looks for subpacket 16 in either
        /// list and falls back to Defaults.gfk when none exists.
        /// </summary>
        public byte[] IsComplete() {
            if (this.ContributorUri() == 3) {
                return issuerKeyId.r();
            }
            IssuerKeyIdPacket issuer = (IssuerKeyIdPacket)this.FindSubpacket(16);
            return issuer == null ? Defaults.gfk : issuer.ReadKeyId();
        }
        /// <summary>
        /// A missing issuer subpacket is created in the unhashed list, and an existing one found in
        /// either list is overwritten in place. The ID is also copied into issuerKeyId so a version
        /// 3 write has it.
        /// </summary>
        public void SetIssuerKeyId(byte[] keyId, int length) {
            IssuerKeyIdPacket issuer = (IssuerKeyIdPacket)this.FindSubpacket(16);
            if (issuer == null) {
                issuer = (IssuerKeyIdPacket)CreateSubpacket(16, false);
                issuer.WriteKeyId(keyId, length);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(UnhashedSubpackets(), issuer, 744, '˾');
            } else {
                issuer.WriteKeyId(keyId, length);
            }
            issuerKeyId.B(keyId, length);
            StartReading();
        }
        /// <summary>
        /// Version 3 returns state.S, which the constructor sets to the current time. Version 4
        /// reads subpacket 2 through its GetLength, or returns 0 when that subpacket is absent.
        /// </summary>
        public long CreationTime() {
            if (this.ContributorUri() == 3) {
                return state.S;
            }
            ConnectionScope creationTime = this.FindSubpacket(2) as ConnectionScope;
            return creationTime == null ? 0L : creationTime.GetLength();
        }
        /// <summary>
        /// Returns 0 for version 3 and also when subpacket 9 is absent.
        /// </summary>
        public int KeyExpirationTime() {
            if (this.ContributorUri() == 3) {
                return 0;
            }
            MessageFormatter2 expiration = (MessageFormatter2)this.FindSubpacket(9);
            return expiration == null ? 0 : expiration.StartReading();
        }
        /// <summary>
        /// A positive value creates or overwrites subpacket 9 in the hashed list, and zero or below
        /// removes an existing one. For example, passing 0 when no subpacket exists changes no list
        /// but still calls StartReading.
        /// </summary>
        public void SetKeyExpirationTime(int seconds) {
            MessageFormatter2 expiration = (MessageFormatter2)this.FindSubpacket(9);
            if (expiration == null && seconds > 0) {
                expiration = (MessageFormatter2)CreateSubpacket(9, false);
                expiration.WriteSeconds(seconds);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(GetLength(), expiration, 518, 'Ȑ');
            } else if (expiration != null) {
                if (seconds <= 0) {
                    CountResetter.RemoveFromList<object, System.Collections.ArrayList>(GetLength(), expiration, 968, 975);
                } else {
                    expiration.WriteSeconds(seconds);
                }
            }
            StartReading();
        }
        /// <summary>
        /// False for version 3 even though KeyFlags then reports 15, so this tells a stored flags
        /// byte apart from that default.
        /// </summary>
        public bool HasKeyFlags() {
            return this.ContributorUri() != 3 && this.FindSubpacket(27) != null;
        }
        public int KeyFlags() {
            // 15 is returned for version 3 and for a missing subpacket 27. Otherwise only the
            // first byte is read, masked into 0..255.
            if (this.ContributorUri() == 3) {
                return 15;
            }
            KeyFlagsPacket keyFlags = (KeyFlagsPacket)this.FindSubpacket(27);
            if (keyFlags == null) {
                return 15;
            }
            return keyFlags.ReadBytes()[0] & 255;
        }
        /// <summary>
        /// No version test here: the first byte of subpacket 30 is returned, or 0 when that
        /// subpacket is missing.
        /// </summary>
        public int Features() {
            FeaturesPacket features = (FeaturesPacket)this.FindSubpacket(30);
            if (features == null) {
                return 0;
            }
            return features.ReadBytes()[0] & 255;
        }
        /// <summary>
        /// Only the low 8 bits are kept, so 0x10F is stored as 0x0F. The subpacket is created in
        /// the hashed list if absent and overwritten otherwise.
        /// </summary>
        public void SetKeyFlags(int flags) {
            byte[] value = new byte[1];
            value[0] = (byte)(flags & 255);
            KeyFlagsPacket keyFlags = (KeyFlagsPacket)this.FindSubpacket(27);
            if (keyFlags == null) {
                keyFlags = (KeyFlagsPacket)CreateSubpacket(27, false);
                keyFlags.WriteBytes(value, 1);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(GetLength(), keyFlags, 476, 'Ǌ');
            } else {
                keyFlags.WriteBytes(value, 1);
            }
            StartReading();
        }
        /// <summary>
        /// Returns the raw bytes of subpacket 12, or Defaults.gfk for version 3 or when the
        /// subpacket is absent.
        /// </summary>
        public byte[] RevocationKey() {
            if (this.ContributorUri() == 3) {
                return Defaults.gfk;
            }
            RevocationKeyPacket revocationKey = (RevocationKeyPacket)this.FindSubpacket(12);
            return revocationKey == null ? Defaults.gfk : revocationKey.ReadBytes();
        }
        public void SetRevocationKey(byte[] key, int length) {
            RevocationKeyPacket revocationKey = (RevocationKeyPacket)this.FindSubpacket(12);
            if (revocationKey == null) {
                revocationKey = (RevocationKeyPacket)CreateSubpacket(12, false);
                revocationKey.WriteBytes(key, length);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(GetLength(), revocationKey, 794, '̌');
            } else {
                revocationKey.WriteBytes(key, length);
            }
            StartReading();
        }
        /// <summary>
        /// False for version 3 and when subpacket 4 is absent. Otherwise the subpacket's
        /// HasSubpacketFlag result decides.
        /// </summary>
        public bool IsExportable() {
            if (this.ContributorUri() == 3) {
                return false;
            }
            ExportablePacket exportable = this.FindSubpacket(4) as ExportablePacket;
            return exportable != null && exportable.HasSubpacketFlag();
        }
        public void SetExportable(bool exportable) {
            ExportablePacket subpacket = (ExportablePacket)this.FindSubpacket(4);
            if (subpacket == null) {
                subpacket = (ExportablePacket)CreateSubpacket(4, false);
                subpacket.WriteBool(exportable);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(GetLength(), subpacket, 969, 'ϟ');
            } else {
                subpacket.WriteBool(exportable);
            }
            StartReading();
        }
        /// <summary>
        /// Version 3 and an absent subpacket 7 both read as revocable.
        /// </summary>
        public bool IsRevocable() {
            if (this.ContributorUri() == 3) {
                return true;
            }
            RevocablePacket revocable = this.FindSubpacket(7) as RevocablePacket;
            return revocable == null || revocable.HasSubpacketFlag();
        }
        public void SetRevocable(bool revocable) {
            RevocablePacket subpacket = (RevocablePacket)this.FindSubpacket(7);
            if (subpacket == null) {
                // Absence already reads as revocable, so a subpacket is created only to record
                // false. An existing one is always overwritten.
                if (!revocable) {
                    subpacket = (RevocablePacket)CreateSubpacket(7, false);
                    subpacket.WriteBool(revocable);
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(GetLength(), subpacket, 627, 'ɥ');
                }
            } else {
                subpacket.WriteBool(revocable);
            }
            StartReading();
        }
        /// <summary>
        /// Code and text share subpacket 29. Setting either one creates the subpacket if absent,
        /// and the other part keeps whatever a new subpacket starts with.
        /// </summary>
        public int RevocationReasonCode() {
            if (this.ContributorUri() == 3) {
                return 0;
            }
            RevocationReasonPacket reason = this.FindSubpacket(29) as RevocationReasonPacket;
            return reason == null ? 0 : reason.r();
        }
        public void SetRevocationReasonCode(int code) {
            RevocationReasonPacket reason = (RevocationReasonPacket)this.FindSubpacket(29);
            if (reason == null) {
                reason = (RevocationReasonPacket)CreateSubpacket(29, false);
                reason.r(code);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(GetLength(), reason, 658, 'ʄ');
            } else {
                reason.r(code);
            }
            StartReading();
        }
        /// <summary>
        /// Returns an empty string for version 3 or when subpacket 29 is missing.
        /// </summary>
        public string RevocationReason() {
            if (this.ContributorUri() == 3) {
                return "";
            }
            RevocationReasonPacket reason = (RevocationReasonPacket)this.FindSubpacket(29);
            return reason == null ? "" : reason.e();
        }
        public void SetRevocationReason(string text) {
            RevocationReasonPacket reason = (RevocationReasonPacket)this.FindSubpacket(29);
            if (reason == null) {
                reason = (RevocationReasonPacket)CreateSubpacket(29, false);
                reason.e(text);
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(GetLength(), reason, 592, 'Ɇ');
            } else {
                reason.e(text);
            }
            StartReading();
        }
        /// <summary>
        /// Writes the stored bytes of subpacket 11, with the count taken from the subpacket's
        /// ReadPacket. For version 3 or a missing subpacket, it writes 8 bytes of a PgpConstants
        /// default instead.
        /// </summary>
        public void WritePreferredSymmetricAlgorithms(ByteBuffer3 output) {
            if (this.ContributorUri() == 3) {
                output.S(PgpConstants.HashPreferences, 8);
                return;
            }
            PreferredSymmetricAlgorithmsPacket preferences = (PreferredSymmetricAlgorithmsPacket)this.FindSubpacket(11);
            if (preferences == null) {
                output.S(PgpConstants.HashPreferences, 8);
            } else {
                output.S(preferences.ReadBytes(), preferences.ReadPacket());
            }
        }
        /// <summary>
        /// Same pattern for subpacket 21, with a 7-byte default.
        /// </summary>
        public void WritePreferredHashAlgorithms(ByteBuffer3 output) {
            if (this.ContributorUri() == 3) {
                output.S(PgpConstants.CipherPreferences, 7);
                return;
            }
            PreferredHashAlgorithmsPacket preferences = (PreferredHashAlgorithmsPacket)this.FindSubpacket(21);
            if (preferences == null) {
                output.S(PgpConstants.CipherPreferences, 7);
            } else {
                output.S(preferences.ReadBytes(), preferences.ReadPacket());
            }
        }
        /// <summary>
        /// Same pattern for subpacket 22, with a 4-byte default.
        /// </summary>
        public void WritePreferredCompressionAlgorithms(ByteBuffer3 output) {
            if (this.ContributorUri() == 3) {
                output.S(PgpConstants.CompressionPreferences, 4);
                return;
            }
            PreferredCompressionAlgorithmsPacket preferences = (PreferredCompressionAlgorithmsPacket)this.FindSubpacket(22);
            if (preferences == null) {
                output.S(PgpConstants.CompressionPreferences, 4);
            } else {
                output.S(preferences.ReadBytes(), preferences.ReadPacket());
            }
        }
        /// <summary>
        /// Only versions 3 and 4 pass. Anything else throws OpmlException 108 with a message that
        /// names the rejected version.
        /// </summary>
        private void CheckVersion(int version) {
            if (version != 3 && version != 4) {
                ByteBuffer3 message = new ByteBuffer3();
                message.x("Do not support version ");
                message.d(version);
                message.l("  signature packet");
                throw new OpmlException(108, message.o());
            }
        }
        /// <summary>
        /// Searches the hashed list first, then the unhashed one, and returns the first subpacket
        /// with the tag. A hashed entry therefore hides an unhashed one with the same tag. Returns
        /// null when neither list has it.
        /// </summary>
        private OpenPgpPacket FindSubpacket(int tag) {
            EntryList subpackets = GetLength();
            for (int index = 0; index < subpackets.GetCount(); index++) {
                OpenPgpPacket subpacket = (OpenPgpPacket)subpackets.PeekItem(index);
                if (subpacket.GetTag() == tag) {
                    return subpacket;
                }
            }
            subpackets = UnhashedSubpackets();
            for (int index = 0; index < subpackets.GetCount(); index++) {
                OpenPgpPacket subpacket = (OpenPgpPacket)subpackets.PeekItem(index);
                if (subpacket.GetTag() == tag) {
                    return subpacket;
                }
            }
            return null;
        }
        /// <summary>
        /// Rejects before any public-key work. A quick-check length other than 2, a digest shorter
        /// than 2 bytes, or a mismatch in the first two digest bytes each return false. The length
        /// test runs first, which keeps digest[1] in range.
        /// </summary>
        private bool VerifyDigest(PublicKeyPacket key, byte[] digest, int length) {
            this.CheckVersion(this.ContributorUri());
            if (length < 2 || this.GetRoot() != 2) {
                return false;
            }
            if (digest[0] != MarkComplete()[0] || digest[1] != MarkComplete()[1]) {
                return false;
            }
            var keyParameters = key.GetPublicKeyParameters();
            // The key's public parameters, both MPIs, the digest and the hash name derived from
            // Marker go to CryptoHelper4.VerifyDsaSignature, and its result is returned.
            return CryptoHelper4.VerifyDsaSignature(keyParameters, SignedData1(), SignedData1Length(), SignedData2(), SignedData2Length(), digest, length, CryptoHelper4.GetHashAlgorithmName(IsCritical()));
        }
        /// <summary>
        /// The quick-check bytes are stored before the try block, so they hold the new digest's
        /// first two bytes even when signing then throws.
        /// </summary>
        private void SignDigest(SecretKeyPacket key, string password, byte[] digest, int length) {
            this.CheckVersion(this.ContributorUri());
            SetLeft16BitsHash(digest, 2);
            try {
                var keyParameters = key.ToPublicKeyParameters(password);
                ByteBuffer3 signature = new ByteBuffer3();
                CryptoHelper4.SignDsaHash(keyParameters, digest, length, CryptoHelper4.GetHashAlgorithmName(IsCritical()), signature);
                // For algorithm 17 the signature is split at half its length: 40 bytes give 20 and
                // 20, and 41 bytes give 20 and 21. Other algorithms keep a single MPI and clear
                // Staging.
                if (PublicKeyAlgorithm() == 17) {
                    int half = signature.Q() / 2;
                    state.A.B(signature.r(), half);
                    Staging.B(signature.hs(half), signature.Q() - half);
                } else {
                    state.A.B(signature.r(), signature.Q());
                    Staging.l();
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new OpmlException(ex, 120, CryptoHelper4.GetErrorMessage(120));
            }
            // The signing key's ID becomes the issuer. For version 4 this creates or updates the
            // unhashed issuer subpacket as well.
            ByteBuffer3 keyId = new ByteBuffer3();
            key.WriteKeyId(keyId);
            SetIssuerKeyId(keyId.r(), keyId.Q());
        }
        private void ComputeDigest(System.Security.Cryptography.HashAlgorithm hash, ByteBuffer3 digest) {
            // A null hash throws OpmlException 508 before any work.
            if (hash == null) {
                throw new OpmlException(508, "hash is null, should not happen!");
            }
            this.CheckVersion(this.ContributorUri());
            byte[] trailer = new byte[2];
            try {
                ByteBuffer3 buffer = new ByteBuffer3();
                // Version 4 feeds body bytes 0 to Counter, then 04 FF, then Counter as a 4-byte
                // number; with Counter 16 the trailer bytes are 04 FF 00 00 00 10. Version 3 feeds
                // the signature type byte and the creation time instead.
                if (this.ContributorUri() == 4) {
                    trailer[0] = 4;
                    trailer[1] = 255;
                    CryptoHelper4.HashRange(hash, base.GetRoot(), 0, this.HashedDataLength());
                    CryptoHelper4.HashBlock(hash, trailer, 2);
                    OpenPgpPacket.WriteNumber(buffer, this.HashedDataLength(), 4);
                } else if (this.ContributorUri() == 3) {
                    OpenPgpPacket.WriteNumber(buffer, this.SignatureType(), 1);
                    OpenPgpPacket.WriteTimestamp(buffer, this.CreationTime());
                }
                CryptoHelper4.ApplyHashTransform(hash, buffer.r(), buffer.Q());
                CryptoHelper4.WriteHashDigest(hash, digest);
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new OpmlException(ex);
            }
        }
        /// <summary>
        /// A fresh hash is created from Marker. The pieces are fed in a fixed order, first the key,
        /// then the target, then the trailer, and signer and verifier must both follow it for
        /// digests to match.
        /// </summary>
        private void ComputeBindingDigest(PublicKeyPacket key, OpenPgpPacket target, ByteBuffer3 digest) {
            this.CheckVersion(this.ContributorUri());
            ByteBuffer3 buffer = new ByteBuffer3();
            try {
                int[] allowedTypes = new int[5];
                byte[] header = new byte[2];
                System.Security.Cryptography.HashAlgorithm hash = CryptoHelper4.CreateHashAlgorithm(IsCritical());
                // Every target except literal data (tag 11) starts with the key framed as 153
                // (0x99), a 2-byte body length and the key body.
                if (target.GetTag() != 11) {
                    header[0] = 153;
                    CryptoHelper4.HashBlock(hash, header, 1);
                    buffer.l();
                    OpenPgpPacket.WriteNumber(buffer, key.GetBodyLength(), 2);
                    CryptoHelper4.HashBlock(hash, buffer.r(), buffer.Q());
                    CryptoHelper4.HashBlock(hash, key.GetRoot(), key.GetBodyLength());
                }
                // User ID targets (tag 13) accept types 16 to 19. Version 4 frames the ID with 180
                // (0xB4) and a 4-byte length, while version 3 feeds only the bare ID bytes.
                if (target.GetTag() == 13) {
                    allowedTypes[0] = 16;
                    allowedTypes[1] = 17;
                    allowedTypes[2] = 18;
                    allowedTypes[3] = 19;
                    header[0] = 180;
                    CheckSignatureType(allowedTypes, 4);
                    if (this.ContributorUri() == 4) {
                        CryptoHelper4.HashBlock(hash, header, 1);
                        buffer.l();
                        OpenPgpPacket.WriteNumber(buffer, target.GetLength(), 4);
                        CryptoHelper4.HashBlock(hash, buffer.r(), buffer.Q());
                    }
                    CryptoHelper4.HashBlock(hash, target.GetRoot(), target.GetLength());
                } else if (target.GetTag() == 6 || target.GetTag() == 14 || target.GetTag() == 5 || target.GetTag() == 7) {
                    allowedTypes[0] = 24;
                    allowedTypes[1] = 25;
                    allowedTypes[2] = 40;
                    allowedTypes[3] = 32;
                    allowedTypes[4] = 31;
                    CheckSignatureType(allowedTypes, 5);
                    if (this.SignatureType() == 24 || this.SignatureType() == 25 || this.SignatureType() == 40) {
                        header[0] = 153;
                        PublicKeyPacket subkey = (PublicKeyPacket)target;
                        CryptoHelper4.HashBlock(hash, header, 1);
                        buffer.l();
                        OpenPgpPacket.WriteNumber(buffer, subkey.GetBodyLength(), 2);
                        CryptoHelper4.HashBlock(hash, buffer.r(), buffer.Q());
                        CryptoHelper4.HashBlock(hash, subkey.GetRoot(), subkey.GetBodyLength());
                    }
                } else if (target.GetTag() == 11) {
                    allowedTypes[0] = 0;
                    allowedTypes[1] = 1;
                    LiteralDataPacket literal = (LiteralDataPacket)target;
                    CheckSignatureType(allowedTypes, 2);
                    CryptoHelper4.HashBlock(hash, literal.GetData(), literal.GetDataLength());
                } else {
                    // Any other target tag throws OpmlException 112 before the trailer is fed.
                    throw new OpmlException(112, "Unsupported signature type.");
                }
                // The trailer is built exactly as in ComputeDigest: hashed portion, 04 FF and the
                // 4-byte Counter for version 4, or type byte and creation time for version 3.
                if (this.ContributorUri() == 4) {
                    header[0] = 4;
                    header[1] = 255;
                    CryptoHelper4.HashBlock(hash, base.GetRoot(), this.HashedDataLength());
                    CryptoHelper4.HashBlock(hash, header, 2);
                    buffer.l();
                    OpenPgpPacket.WriteNumber(buffer, this.HashedDataLength(), 4);
                } else if (this.ContributorUri() == 3) {
                    buffer.l();
                    OpenPgpPacket.WriteNumber(buffer, this.SignatureType(), 1);
                    OpenPgpPacket.WriteTimestamp(buffer, this.CreationTime());
                }
                CryptoHelper4.ApplyHashTransform(hash, buffer.r(), buffer.Q());
                CryptoHelper4.WriteHashDigest(hash, digest);
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new OpmlException(ex);
            }
        }
        /// <summary>
        /// Returns quietly when the current signature type matches one of the first count entries.
        /// Otherwise it throws OpmlException 111, and a null array throws the same way.
        /// </summary>
        private void CheckSignatureType(int[] allowedTypes, int count) {
            if (allowedTypes != null) {
                for (int index = 0; index < count; index++) {
                    if (this.SignatureType() == allowedTypes[index]) {
                        return;
                    }
                }
            }
            throw new OpmlException(111, "Unexpected signature type.");
        }
        /// <summary>
        /// Version 3 layout: version, the byte 5, type, creation time, issuer key ID, public-key
        /// algorithm, hash algorithm. Version 4 layout: version, type, both algorithms, hashed
        /// subpackets, unhashed subpackets. Both end with the quick-check bytes and up to two MPIs.
        /// </summary>
        protected internal override void WriteBody(ByteBuffer3 output) {
            this.CheckVersion(state.c);
            OpenPgpPacket.WriteNumber(output, state.c, 1);
            if (state.c == 3) {
                OpenPgpPacket.WriteNumber(output, 5, 1);
            }
            OpenPgpPacket.WriteNumber(output, state.U, 1);
            if (state.c == 3) {
                OpenPgpPacket.WriteTimestamp(output, state.S);
                OpenPgpPacket.WriteKeyId(output, issuerKeyId.r(), issuerKeyId.Q());
            }
            OpenPgpPacket.WriteNumber(output, publicKeyAlgorithm, 1);
            OpenPgpPacket.WriteNumber(output, Marker, 1);
            if (state.c == 4) {
                WriteSubpackets(output, state.n);
                // Counter is taken after the hashed list and before the unhashed one, which is
                // exactly the range the digest routines feed from the body. Reordering these
                // writes would change what gets signed.
                Counter = output.Q();
                WriteSubpackets(output, this.Children);
            }
            output.S(state.O.r(), state.O.Q());
            // Empty MPIs are skipped, so an unsigned packet ends right after the quick-check
            // bytes.
            if (state.A.Q() > 0) {
                OpenPgpPacket.WriteMpiWithBytes(output, state.A.r(), state.A.Q());
            }
            if (Staging.Q() > 0) {
                OpenPgpPacket.WriteMpiWithBytes(output, Staging.r(), Staging.Q());
            }
        }
        /// <summary>
        /// Mirrors WriteBody field by field. A version other than 3 or 4, or a version 3 body whose
        /// second byte isn't 5, throws before anything more is read.
        /// </summary>
        protected internal override void ParseBody() {
            state.c = ReadOctets(1);
            this.CheckVersion(state.c);
            if (state.c == 3) {
                if (ReadOctets(1) != 5) {
                    throw new OpmlException(105, "Unexpected data.");
                }
            }
            state.U = ReadOctets(1);
            if (state.c == 3) {
                state.S = ReadTimestamp();
                // The fixed issuer field is emptied before reading so no earlier ID remains.
                issuerKeyId.l();
                ReadKeyId(issuerKeyId);
            }
            publicKeyAlgorithm = ReadOctets(1);
            Marker = ReadOctets(1);
            if (state.c == 4) {
                // Both lists are cleared before reading so a second parse doesn't append
                // duplicates. Counter is taken from the read position between the two lists.
                TableInfoCollection.ClearList<System.Collections.ArrayList>(state.n, 194, 229);
                this.ReadSubpackets(state.n);
                Counter = GetPosition();
                TableInfoCollection.ClearList<System.Collections.ArrayList>(this.Children, 870, 833);
                this.ReadSubpackets(this.Children);
            }
            // The quick-check field always takes 2 bytes. Each MPI is read only while data
            // remains, so a body that stops after the quick check leaves both empty.
            state.O.l();
            ReadBytesTo(state.O, 2);
            state.A.l();
            if (this.HasMoreData()) {
                this.ReadMpiTrimmed(state.A);
            }
            Staging.l();
            if (this.HasMoreData()) {
                this.ReadMpiTrimmed(Staging);
            }
        }
        /// <summary>
        /// Reads a 2-byte total, then subpackets until that many bytes are used. A length is one
        /// byte below 192, two bytes for a first byte of 192 to 223, or 255 followed by 4 bytes; C5
        /// 10 gives (5 &lt;&lt; 8) + 16 + 192 = 1488. A first byte of 224 to 254 is taken as a
        /// one-byte length.
        /// </summary>
        private void ReadSubpackets(EntryList subpackets) {
            base.EnsureAvailable(2);
            int length = ReadOctets(2);
            if (length > 0) {
                base.EnsureAvailable(length);
                int end = Position + length;
                while (Position < end) {
                    int size = base.GetRoot()[Position++] & 255;
                    if (size >= 192 && size <= 223) {
                        size = (size - 192 << 8) + (base.GetRoot()[Position++] & 255) + 192;
                    } else if (size == 255) {
                        size = CryptoHelper4.ComputeChecksumValue(base.GetRoot(), Position, 4);
                        Position += 4;
                    }
                    byte type = base.GetRoot()[Position++];
                    // The low 7 bits of the type byte give the tag and bit 7 the critical flag.
                    // The length includes the type byte, hence the decrement before the body is
                    // copied.
                    OpenPgpPacket subpacket = CreateSubpacket(type & 127, CryptoHelper4.IsBitSet(type, 7));
                    size--;
                    subpacket.Append(BufferHelper.F(base.GetRoot(), Position, size), size);
                    Position += size;
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(subpackets, subpacket, 41, '?');
                }
            }
        }
        /// <summary>
        /// Each subpacket is encoded as length, then the type byte (with bit 7 set when critical),
        /// then the body, and the whole run is prefixed with its 2-byte total. A null or empty list
        /// writes just a zero total. A subpacket whose HasSubpacketFlag is false throws
        /// OpmlException 106.
        /// </summary>
        private static void WriteSubpackets(ByteBuffer3 output, EntryList subpackets) {
            ByteBuffer3 buffer = new ByteBuffer3();
            ByteBuffer3 body = new ByteBuffer3();
            for (int index = 0; subpackets != null && index < subpackets.GetCount(); index++) {
                OpenPgpPacket subpacket = (OpenPgpPacket)subpackets.PeekItem(index);
                if (!subpacket.HasSubpacketFlag()) {
                    throw new OpmlException(106, CryptoHelper4.GetErrorMessage(106));
                }
                body.B(subpacket.GetRoot(), subpacket.GetLength());
                // The length counts the type byte. Up to 191 fits in one byte; 192 to 8383 takes
                // two, so 1000 gives remainder 808 and bytes 195, 40. Anything above 8383 takes
                // 255 and four bytes.
                int size = body.Q() + 1;
                if (size > 8383) {
                    buffer.P((byte)255);
                    CryptoHelper4.AppendLongBytes(buffer, (long)size, 4);
                } else if (size >= 192) {
                    int remainder = size - 192;
                    buffer.P((byte)((remainder >> 8) + 192));
                    buffer.P((byte)(remainder & 255));
                } else {
                    buffer.P((byte)(size & 255));
                }
                byte type = (byte)(subpacket.GetTag() & 255);
                if (subpacket.IsCritical()) {
                    type |= 128;
                }
                buffer.P(type);
                buffer.S(body.r(), body.Q());
            }
            OpenPgpPacket.WriteNumber(output, buffer.Q(), 2);
            output.S(buffer.r(), buffer.Q());
        }
        /// <summary>
        /// Maps a tag to its subpacket class. Known tags ignore the critical argument. Unknown tags
        /// get a plain OpenPgpPacket, which receives the tag and flag through SetLengthAndFlag.
        /// </summary>
        private static OpenPgpPacket CreateSubpacket(int tag, bool critical) {
            KeyBase packet = null;
            switch (tag) {
                case 2:
                    packet = new ConnectionScope();
                    break;
                case 3:
                    packet = new ExpirationTimePacket();
                    break;
                case 4:
                    packet = new ExportablePacket();
                    break;
                case 5:
                    packet = new TrustPacket();
                    break;
                case 6:
                    packet = new RegularExpressionPacket();
                    break;
                case 7:
                    packet = new RevocablePacket();
                    break;
                case 9:
                    packet = new MessageFormatter2();
                    break;
                case 10:
                    packet = new PreferredSymmetricPacket();
                    break;
                case 11:
                    packet = new PreferredSymmetricAlgorithmsPacket();
                    break;
                case 12:
                    packet = new RevocationKeyPacket();
                    break;
                case 16:
                    packet = new IssuerKeyIdPacket();
                    break;
                case 20:
                    packet = new NotationDataPacket();
                    break;
                case 21:
                    packet = new PreferredHashAlgorithmsPacket();
                    break;
                case 22:
                    packet = new PreferredCompressionAlgorithmsPacket();
                    break;
                case 23:
                    packet = new KeyServerPreferencesPacket();
                    break;
                case 24:
                    packet = new PreferredKeyServerPacket();
                    break;
                case 25:
                    packet = new PrimaryUserIdPacket();
                    break;
                case 26:
                    packet = new ColumnFinder();
                    break;
                case 27:
                    packet = new KeyFlagsPacket();
                    break;
                case 28:
                    packet = new DsaSigner();
                    break;
                case 29:
                    packet = new RevocationReasonPacket();
                    break;
                case 30:
                    packet = new FeaturesPacket();
                    break;
                case 31:
                    packet = new TargetSignaturePacket();
                    break;
                case 32:
                    packet = new EmbeddedSignaturePacket();
                    break;
                default:
                    OpenPgpPacket generic = new OpenPgpPacket();
                    generic.SetLengthAndFlag(tag, critical);
                    packet = generic;
                    break;
            }
            return (OpenPgpPacket)packet;
        }
        /// <summary>
        /// Appends the version, type and algorithms to Builder, then either both subpacket lists
        /// (version 4) or the creation time and issuer key ID (version 3). The quick-check bytes
        /// and any non-empty MPIs follow. The return value of base.ToString() is discarded, and the
        /// text returned comes from Builder.o().
        /// </summary>
        public override string ToString() {
            base.ToString();
            Builder.l("\r\n\tVersion: ");
            Builder.d(this.ContributorUri());
            Builder.l("\r\n\tSignature Type: ");
            Builder.d(this.SignatureType());
            Builder.l(", ");
            Builder.l(CryptoHelper4.GetSignatureTypeName(this.SignatureType()));
            Builder.l("\r\n\tPublic-key Algorithm: ");
            Builder.l(CryptoHelper4.GetPublicKeyAlgorithmName(this.PublicKeyAlgorithm()));
            Builder.l("\r\n\tHash Algorithm: ");
            Builder.l(CryptoHelper4.GetHashAlgorithmName(IsCritical()));
            if (this.ContributorUri() == 4) {
                OpenPgpPacket.WriteNamedList("Hashed Subpacket", GetLength(), Builder);
                OpenPgpPacket.WriteNamedList("Unhashed Subpacket", UnhashedSubpackets(), Builder);
            } else if (this.ContributorUri() == 3) {
                Builder.l("\r\n\tCreation Time: ");
                CryptoHelper4.AppendFormattedDate(this.CreationTime(), "dd-MMM-yyyy HH:mm:ss", Builder);
                Builder.l("\r\n\tIssuer KeyId: ");
                CryptoHelper4.AppendEncodedData(IsComplete(), 8, Builder);
            }
            Builder.l("\r\n\tLeft 16 bits Hash: ");
            CryptoHelper4.AppendEncodedData(MarkComplete(), this.GetRoot(), Builder);
            if (SignedData1Length() > 0) {
                Builder.l("\r\n\tSigned Data1: ");
                CryptoHelper4.AppendEncodedData(this.SignedData1(), SignedData1Length(), Builder);
            }
            if (SignedData2Length() > 0) {
                Builder.l("\r\n\tSigned Data2: ");
                CryptoHelper4.AppendEncodedData(SignedData2(), SignedData2Length(), Builder);
            }
            return Builder.o();
        }
    }
}
