/*
 * Holds the numeric codes and default preference tables for OpenPGP-style packet handling, and
 * four record types built on KeyBase: a user-ID record, a subkey record, a user-attribute record
 * and a revocation record. Each record copies incoming packets into packet objects of its own
 * through Append, and Clone rebuilds every packet from its bytes. The key and subkey records
 * append their signatures to a caller's EntryList with the main signature first. The key, subkey
 * and revocation records each keep an integer state that starts at 1 and becomes 2 when a
 * signature verifies or 4 when there is none; both values are final. A failed check throws
 * OpmlException 119 and leaves the state unchanged, while encoded IDs and fingerprints are built
 * in per-instance buffers that are cleared on each call.
 */
using System;
using System.Collections;
namespace Asn1Codec {
    internal sealed class PgpConstants {
        /// <summary>
        /// Numeric codes 100 through 141, each equal to the number in its name.
        /// </summary>
        public const int Code100 = 100;
        public const int Code101 = 101;
        public const int Code102 = 102;
        public const int Code103 = 103;
        public const int Code104 = 104;
        public const int Code105 = 105;
        public const int Code106 = 106;
        public const int Code107 = 107;
        public const int Code108 = 108;
        public const int Code109 = 109;
        public const int Code110 = 110;
        public const int Code111 = 111;
        public const int Code112 = 112;
        public const int Code113 = 113;
        public const int Code114 = 114;
        public const int Code115 = 115;
        public const int Code116 = 116;
        public const int Code117 = 117;
        public const int Code118 = 118;
        public const int Code119 = 119;
        public const int Code120 = 120;
        public const int Code121 = 121;
        public const int Code122 = 122;
        public const int Code123 = 123;
        public const int Code124 = 124;
        public const int Code125 = 125;
        public const int Code126 = 126;
        public const int Code127 = 127;
        public const int Code128 = 128;
        public const int Code129 = 129;
        public const int Code130 = 130;
        public const int Code131 = 131;
        public const int Code132 = 132;
        public const int Code133 = 133;
        public const int Code134 = 134;
        public const int Code135 = 135;
        public const int Code136 = 136;
        public const int Code137 = 137;
        public const int Code138 = 138;
        public const int Code139 = 139;
        public const int Code140 = 140;
        public const int Code141 = 141;
        public const string ProductTag = "IPWorks! OpenPGP 2016";
        public const int ProductRevision = 0;
        /// <summary>
        /// .NET custom date format: two-digit day, abbreviated month name, four-digit year and
        /// 24-hour clock time with seconds.
        /// </summary>
        public const string DateFormat = "dd-MMM-yyyy HH:mm:ss";
        public const string Wildcard = "*";
        public const string PublicKeyRingFile = "pubring.gpg";
        public const string SecretKeyRingFile = "secring.gpg";
        /// <summary>
        /// Packet tag values; SetBinding and CopyTo below compare a packet's tag with 7, the
        /// TagSecretSubkey value.
        /// </summary>
        public const int TagReserved = 0;
        public const int TagPublicKeyEncryptedSessionKey = 1;
        public const int TagSignature = 2;
        public const int TagSymmetricKeyEncryptedSessionKey = 3;
        public const int TagOnePassSignature = 4;
        public const int TagSecretKey = 5;
        public const int TagPublicKey = 6;
        public const int TagSecretSubkey = 7;
        public const int TagCompressedData = 8;
        public const int TagSymmetricallyEncryptedData = 9;
        public const int TagMarker = 10;
        public const int TagLiteralData = 11;
        public const int TagTrust = 12;
        public const int TagUserId = 13;
        public const int TagPublicSubkey = 14;
        public const int TagUserAttribute = 17;
        public const int TagIntegrityProtectedData = 18;
        public const int TagModificationDetectionCode = 19;
        public const int TagAeadEncryptedData = 20;
        public const int SubpacketReserved = 0;
        public const int SubpacketCreationTime = 2;
        public const int SubpacketSignatureExpiration = 3;
        public const int SubpacketExportable = 4;
        public const int SubpacketTrust = 5;
        public const int SubpacketRegularExpression = 6;
        public const int SubpacketRevocable = 7;
        public const int SubpacketKeyExpiration = 9;
        public const int SubpacketPlaceholder = 10;
        public const int SubpacketPreferredSymmetric = 11;
        public const int SubpacketRevocationKey = 12;
        public const int SubpacketIssuer = 16;
        public const int SubpacketNotation = 20;
        public const int SubpacketPreferredHash = 21;
        public const int SubpacketPreferredCompression = 22;
        public const int SubpacketKeyServerPreferences = 23;
        public const int SubpacketPreferredKeyServer = 24;
        public const int SubpacketPrimaryUserId = 25;
        public const int SubpacketPolicyUri = 26;
        public const int SubpacketKeyFlags = 27;
        public const int SubpacketSignerUserId = 28;
        public const int SubpacketRevocationReason = 29;
        public const int SubpacketFeatures = 30;
        public const int SubpacketSignatureTarget = 31;
        public const int SubpacketEmbeddedSignature = 32;
        /// <summary>
        /// Signature type values; the classes below use the literals 19 (SignKey), 32 (IsRevoked)
        /// and 40 (HasEncryptionUsage), which equal SignaturePositiveCertification,
        /// SignatureKeyRevocation and SignatureSubkeyRevocation.
        /// </summary>
        public const int SignatureBinary = 0;
        public const int SignatureText = 1;
        public const int SignatureStandalone = 2;
        public const int SignatureGenericCertification = 16;
        public const int SignaturePersonaCertification = 17;
        public const int SignatureCasualCertification = 18;
        public const int SignaturePositiveCertification = 19;
        public const int SignatureSubkeyBinding = 24;
        public const int SignaturePrimaryKeyBinding = 25;
        public const int SignatureDirectKey = 31;
        public const int SignatureKeyRevocation = 32;
        public const int SignatureSubkeyRevocation = 40;
        public const int SignatureCertificationRevocation = 48;
        public const int SignatureTimestamp = 64;
        public const int SignatureThirdPartyConfirmation = 80;
        /// <summary>
        /// Hash algorithm IDs are typed as byte so they fit packet bytes directly;
        /// HashAlgorithmCount is 7, matching the seven IDs listed.
        /// </summary>
        public const byte HashMd5 = 1;
        public const byte HashSha1 = 2;
        public const byte HashRipemd160 = 3;
        public const byte HashSha256 = 8;
        public const byte HashSha384 = 9;
        public const byte HashSha512 = 10;
        public const byte HashSha224 = 11;
        public const int HashAlgorithmCount = 7;
        /// <summary>
        /// PublicKeyUnknown takes 255, the largest byte value.
        /// </summary>
        public const byte PublicKeyRsa = 1;
        public const byte PublicKeyRsaEncryptOnly = 2;
        public const byte PublicKeyRsaSignOnly = 3;
        public const byte PublicKeyElGamal = 16;
        public const byte PublicKeyDsa = 17;
        public const byte PublicKeyUnknown = 255;
        public const int PublicKeyAlgorithmCount = 3;
        public const byte SymmetricPlaintext = 0;
        public const byte SymmetricIdea = 1;
        public const byte SymmetricTripleDes = 2;
        public const byte SymmetricCast5 = 3;
        public const byte SymmetricBlowfish = 4;
        public const byte SymmetricAes128 = 7;
        public const byte SymmetricAes192 = 8;
        public const byte SymmetricAes256 = 9;
        public const byte SymmetricTwofish = 10;
        /// <summary>
        /// The count of 8 equals the number of symmetric IDs listed here other than
        /// SymmetricPlaintext.
        /// </summary>
        public const int SymmetricAlgorithmCount = 8;
        public const byte CompressionNone = 0;
        public const byte CompressionZip = 1;
        public const byte CompressionZlib = 2;
        public const byte CompressionBzip2 = 3;
        public const int CompressionAlgorithmCount = 4;
        /// <summary>
        /// Key-flag bits meant to be ORed together; SignKey sets 15 = 1|2|4|8, that is certify,
        /// sign and both encryption bits.
        /// </summary>
        public const int KeyFlagCertify = 1;
        public const int KeyFlagSign = 2;
        public const int KeyFlagEncryptCommunications = 4;
        public const int KeyFlagEncryptStorage = 8;
        /// <summary>
        /// KeyFlagEncrypt is 12 = KeyFlagEncryptCommunications (4) | KeyFlagEncryptStorage (8).
        /// </summary>
        public const int KeyFlagEncrypt = 12;
        public const int KeyFlagSplit = 16;
        public const int KeyFlagAuthentication = 32;
        public const int KeyFlagShared = 128;
        /// <summary>
        /// Literal data format values are the ASCII codes of 'b', 't', 'u' and 'l'.
        /// </summary>
        public const int LiteralBinary = 98;
        public const int LiteralText = 116;
        public const int LiteralUtf8 = 117;
        public const int LiteralLocal = 108;
        /// <summary>
        /// Lengths in bytes; the 8-byte key ID length matches the 8 passed to AppendEncodedData and
        /// to the byte comparisons in the classes below.
        /// </summary>
        public const int ShortKeyIdLength = 4;
        public const int KeyIdLength = 8;
        public const int FingerprintLength = 20;
        /// <summary>
        /// 131072 is 1 &lt;&lt; 17, tying it to BufferSizeShift, and MaxBufferSize 1572864 is
        /// twelve such blocks.
        /// </summary>
        public const int DefaultBufferSize = 131072;
        public const int MaxBufferSize = 1572864;
        public const int BufferSizeShift = 17;
        public const int ChunkSize = 131072;
        /// <summary>
        /// The classes below store these states as literals: 1 on creation, 2 after a signature
        /// verifies, 4 when there is no signature to check, and 0 in PgpRevocation when the issuer
        /// ID does not match.
        /// </summary>
        public const int ValidityUnknown = 0;
        public const int ValidityUnchecked = 1;
        public const int ValidityValid = 2;
        public const int ValidityInvalid = 3;
        public const int ValidityMissing = 4;
        public const int Crc24Init = 11994318;
        public const int OutputBinary = 0;
        public const int OutputArmored = 1;
        public const int S2kSimple = 0;
        public const int S2kSalted = 1;
        public const int S2kReserved = 2;
        public const int S2kIteratedSalted = 3;
        public const int TrustUnknown = 0;
        public const int TrustNone = 1;
        public const int TrustMarginal = 2;
        public const int TrustFull = 3;
        public const int TrustLevelLimit = 32;
        public const int CertificationGeneric = 0;
        public const int CertificationPersona = 1;
        public const int CertificationCasual = 2;
        public const int CertificationPositive = 3;
        public const int OptionNone = 0;
        public const int OptionPartial = 1;
        public const int OptionFull = 2;
        public PgpConstants() {
        }
        /// <summary>
        /// Default preference lists; PgpKey writes the cipher, hash and compression lists at their
        /// full lengths 7, 8 and 4 when it has no main signature, and SignKey reads the first
        /// cipher entry, 2.
        /// </summary>
        public static byte[] CipherPreferences = new byte[] { 2, 8, 9, 10, 11, 1, 3 };
        public static byte[] AeadPreferences = new byte[] { 1, 16, 17 };
        public static byte[] HashPreferences = new byte[] { 3, 2, 9, 8, 7, 4, 10, 1 };
        public static byte[] CompressionPreferences = new byte[] { 1, 2, 3, 0 };
    }
    /// <summary>
    /// A user-ID record: the user-ID packet, its main signature in storage.D, further signatures in
    /// storage.x, plus a per-signature byte in storage.k and a string in storage.J at the same
    /// index.
    /// </summary>
    internal sealed class PgpKey : KeyBase, ICloneable {
        /// <summary>
        /// The packet that SignKey signs over and VerifyUserId checks against; filled by
        /// CopyPackets.
        /// </summary>
        private UserIdPacket userId;
        /// <summary>
        /// Starts at 1; VerifyUserId or SignKey settle it, and SetKeyPacket can set it from its z
        /// argument.
        /// </summary>
        private int validity;
        /// <summary>
        /// AddSubkey grows x, k and J together, so index i names the same signature in each; C is
        /// scratch space for GetFingerprintHex.
        /// </summary>
        private ConnectionScope.KeyStorage storage;
        public PgpKey() {
            this.userId = new UserIdPacket();
            this.storage.D = new SignaturePacket();
            this.storage.x = new EntryList();
            this.storage.k = new ByteBuffer3();
            this.storage.J = new StringList();
            this.storage.C = new ByteBuffer3();
            this.validity = 1;
            // Reset leaves D empty, and IsEmptyPacket(D) is the test every getter uses to choose
            // its default.
            this.storage.D.Reset();
        }
        public void CopyPackets(UserIdPacket p) {
            // Copies p's bytes into this key's own packet and drops validity back to 1 so the new
            // content is checked again.
            this.userId.Append(p.GetRoot(), ((OpenPgpPacket)p).GetLength());
            this.validity = 1;
        }
        public UserIdPacket GetPackets() {
            return this.userId;
        }
        public string GetPassword() {
            // UserIdPacket's own GetLength yields a string here, while the copy calls cast to
            // OpenPgpPacket to get the length instead.
            return this.userId.GetLength();
        }
        public int GetKeyVersion() {
            // Returns 0 when there is no main signature, otherwise that signature's
            // KeyExpirationTime.
            return PacketFactory.IsEmptyPacket(this.storage.D) ? 0 : this.storage.D.KeyExpirationTime();
        }
        public void AddHashPreferences(ByteBuffer3 p) {
            // With a main signature, its WritePreferredSymmetricAlgorithms output goes into p;
            // without one, all 8 bytes of HashPreferences are written.
            if (!PacketFactory.IsEmptyPacket(this.storage.D)) {
                this.storage.D.WritePreferredSymmetricAlgorithms(p);
            } else {
                p.S(PgpConstants.HashPreferences, 8);
            }
        }
        public void AddCipherPreferences(ByteBuffer3 p) {
            // With a main signature, its WritePreferredHashAlgorithms output goes into p; without
            // one, all 7 bytes of CipherPreferences are written.
            if (!PacketFactory.IsEmptyPacket(this.storage.D)) {
                this.storage.D.WritePreferredHashAlgorithms(p);
            } else {
                p.S(PgpConstants.CipherPreferences, 7);
            }
        }
        public void AddCompressionPreferences(ByteBuffer3 p) {
            // With a main signature its compression list is written; without one, all 4 bytes of
            // CompressionPreferences, ending with 0.
            if (!PacketFactory.IsEmptyPacket(this.storage.D)) {
                this.storage.D.WritePreferredCompressionAlgorithms(p);
            } else {
                p.S(PgpConstants.CompressionPreferences, 4);
            }
        }
        public int GetValidityDays() {
            // Returns 0 when there is no main signature, otherwise its KeyFlags value.
            return PacketFactory.IsEmptyPacket(this.storage.D) ? 0 : this.storage.D.KeyFlags();
        }
        public int GetKeyStrength() {
            return PacketFactory.IsEmptyPacket(this.storage.D) ? 0 : this.storage.D.Features();
        }
        public bool IsEncrypted() {
            // False when there is no main signature; otherwise whether that signature carries key
            // flags.
            return !PacketFactory.IsEmptyPacket(this.storage.D) && this.storage.D.HasKeyFlags();
        }
        public void SetKeyPacket(SignaturePacket p, int z) {
            // Keeps the newest signature as main: if the current main signature is later than p
            // (or p is empty), p becomes an extra entry tagged with z; otherwise p is written into
            // D and z becomes the validity. Example: main created at 2000 and p at 1500 sends p to
            // AddSubkey, while p at 2500 goes into D.
            if (!PacketFactory.IsEmptyPacket(this.storage.D) && this.IsNewerThan(p)) {
                this.AddSubkey(p, z);
            } else {
                this.validity = z;
                this.storage.D.Append(((OpenPgpPacket)p).GetRoot(), ((OpenPgpPacket)p).GetLength());
            }
        }
        public void AddSubkey(SignaturePacket p, int z) {
            // Builds its own SignaturePacket from p's bytes before listing it.
            SignaturePacket p2 = new SignaturePacket();
            ((OpenPgpPacket)p2).Append(((OpenPgpPacket)p).GetRoot(), ((OpenPgpPacket)p).GetLength());
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.storage.x, p2, 890, 'ͬ');
            // Only the low 8 bits of z are kept, so 258 is stored as 2; the matching entry in J
            // starts empty and can be set with SetUserIdAt.
            this.storage.k.P((byte)(z & 255));
            this.storage.J.P("");
        }
        public bool IsSameKey(PgpKey p) {
            // True when this key's main signature is strictly newer than p's, or when this key has
            // one and p does not.
            return this.IsNewerThan(p.storage.D);
        }
        public bool IsNewerThan(SignaturePacket p) {
            // Always false when this key has no main signature; the comparison is strict, so equal
            // creation times such as 100 and 100 give false.
            return !PacketFactory.IsEmptyPacket(this.storage.D)
                       ? PacketFactory.IsEmptyPacket(p) || this.storage.D.CreationTime() > p.CreationTime()
                       : false;
        }
        public void CollectSubkeys(EntryList p) {
            // The main signature goes first, skipped if empty, then the extra signatures in
            // insertion order.
            if (!PacketFactory.IsEmptyPacket(this.storage.D)) {
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p, this.storage.D, 413, 'Ƌ');
            }
            for (int i = 0; i < this.storage.x.GetCount(); i++) {
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p, (OpenPgpPacket)this.storage.x.PeekItem(i), 147, '\u0085');
            }
        }
        public void SignKey(SecretKeyPacket p, string z, int ac) {
            // With no main signature yet, it is set up as type 19 with its default subpackets, key
            // flags 15 and the first cipher preference (2), and validity becomes 2 so VerifyUserId
            // will not check it again.
            if (PacketFactory.IsEmptyPacket(this.storage.D)) {
                this.storage.D.SetSignatureType(19);
                this.storage.D.AddDefaultSubpackets(19);
                this.storage.D.SetKeyFlags(15);
                this.storage.D.EnsureAvailable((int)PgpConstants.CipherPreferences[0]);
                this.validity = 2;
            }
            // The expiration is set on every call, including when a main signature already exists,
            // and the signature is made over userId.
            this.storage.D.SetKeyExpirationTime(ac);
            this.storage.D.SignWithSigner(p, z, (OpenPgpPacket)this.userId);
        }
        public bool HasPrimaryKey() {
            return !PacketFactory.IsEmptyPacket(this.storage.D);
        }
        public long GetRoot() {
            // Falls back to the current Unix time from CryptoHelper4 when there is no main
            // signature.
            return PacketFactory.IsEmptyPacket(this.storage.D) ? CryptoHelper4.UnixTimeNow() : this.storage.D.CreationTime();
        }
        public int GetKeyType() {
            // Defaults to 1 with no main signature.
            return PacketFactory.IsEmptyPacket(this.storage.D) ? 1 : this.storage.D.PublicKeyAlgorithm();
        }
        public int GetKeyAlgorithm() {
            // Defaults to 2 with no main signature.
            return PacketFactory.IsEmptyPacket(this.storage.D) ? 2 : this.storage.D.IsCritical();
        }
        public int GetSubkeyCount() {
            return this.storage.x.GetCount();
        }
        public SignaturePacket GetSubkey(int p) {
            // Valid indexes run from 0 to count − 1; any other index throws OpmlException code
            // 508.
            if (p < 0 || p >= this.storage.x.GetCount()) {
                throw new OpmlException(508, "Invalid index, should not happen!");
            }
            return (SignaturePacket)this.storage.x.PeekItem(p);
        }
        public int GetAlgorithmAt(int p) {
            if (p < 0 || p >= this.storage.k.Q()) {
                throw new OpmlException(508, "Invalid index, should not happen!");
            }
            // The stored byte widens to int, so values read back in 0..255.
            return (int)this.storage.k.r()[p];
        }
        public void SetAlgorithmAt(int p, int z) {
            if (p < 0 || p >= this.storage.k.Q()) {
                throw new OpmlException(508, "Invalid index, should not happen!");
            }
            // Keeps the low 8 bits; 300 is stored as 44.
            this.storage.k.x(p, (byte)(z & 255));
        }
        public string GetFingerprintHex(int p) {
            // C is shared across calls and cleared first, so the result holds only the first 8
            // bytes of the chosen signature's IsComplete data; a bad index throws 508 from
            // GetSubkey.
            this.storage.C.l();
            CryptoHelper4.AppendEncodedData(this.GetSubkey(p).IsComplete(), 8,
                  this.storage.C);
            return this.storage.C.o();
        }
        public string GetUserIdAt(int p) {
            // Bounded by J's own count, which AddSubkey keeps equal to the count of x.
            if (p < 0 || p >= this.storage.J.v()) {
                throw new OpmlException(508, "Invalid index, should not happen!");
            }
            return this.storage.J.J(p);
        }
        public void SetUserIdAt(int p, string z) {
            if (p < 0 || p >= this.storage.J.v()) {
                throw new OpmlException(508, "Invalid index, should not happen!");
            }
            this.storage.J.B(p, z);
        }
        public long GetSubkeyExpiry(int p) {
            // Returns the CreationTime of the p-th extra signature.
            return ((SignaturePacket)this.GetSubkey(p)).CreationTime();
        }
        public int GetSubkeyUsage(int p) {
            return this.GetSubkey(p).SignatureType();
        }
        public int GetSubkeyAlgorithm(int p) {
            return this.GetSubkey(p).PublicKeyAlgorithm();
        }
        public int GetSubkeyVersion(int p) {
            return this.GetSubkey(p).IsCritical();
        }
        public void VerifyUserId(PublicKeyPacket p) {
            // Once validity is 2 or 4 nothing is rechecked; 1, or any other value given to
            // SetKeyPacket, leads to a check.
            if (this.validity != 2 && this.validity != 4) {
                if (PacketFactory.IsEmptyPacket(this.storage.D)) {
                    this.validity = 4;
                } else {
                    if (!this.storage.D.VerifyWithKey(p, this.userId)) {
                        // The throw leaves validity as it was, so a later call retries the check.
                        throw new OpmlException(119, "UserId signature is not valid!");
                    }
                    this.validity = 2;
                }
            }
        }
        public override Object Clone() {
            PgpKey p = new PgpKey();
            // A fresh key has an empty D, so SetKeyPacket always takes its copy branch and carries
            // the validity across.
            p.CopyPackets(this.userId);
            p.SetKeyPacket(this.storage.D, this.validity);
            for (int i = 0; i < this.storage.x.GetCount(); i++) {
                SignaturePacket p2;
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p.storage.x, p2 = new SignaturePacket(), 975,
                                               'ϙ');
                ((OpenPgpPacket)p2).Append(((OpenPgpPacket)this.storage.x.PeekItem(i)).GetRoot(),
                            ((OpenPgpPacket)this.storage.x.PeekItem(i)).GetLength());
            }
            // The per-signature bytes are copied using Q() as the count, and each J entry is
            // copied with both its J(i) and o(i) values.
            p.storage.k.B(this.storage.k.r(), this.storage.k.Q());
            for (int i = 0; i < this.storage.J.v(); i++) {
                p.storage.J.F(this.storage.J.J(i), this.storage.J.o(i));
            }
            p.storage.C.B(this.storage.C.r(), this.storage.C.Q());
            return p;
        }
    }
    internal sealed partial class PgpSubkey : KeyBase, ICloneable {
        /// <summary>
        /// Null until SetBinding; holds a SecretSubkeyPacket for tag-7 sources and an
        /// ElGamalEncryptPacket otherwise.
        /// </summary>
        private PublicKeyPacket keyPacket;
        /// <summary>
        /// The signature that VerifySubkeys requires to verify over keyPacket; other signatures
        /// live in state.a.
        /// </summary>
        private SignaturePacket bindingSignature;
        private ByteBuffer3 keyIdBuffer;
        /// <summary>
        /// a lists the other signatures, O is scratch space for GetFingerprintString, and y is the
        /// validity state starting at 1.
        /// </summary>
        private Keccak384.NodeLink state;
        public PgpSubkey() {
            this.state = new Keccak384.NodeLink();
            this.bindingSignature = new SignaturePacket();
            this.state.a = new EntryList();
            this.keyIdBuffer = new ByteBuffer3();
            this.state.O = new ByteBuffer3();
            this.state.y = 1;
            this.bindingSignature.Reset();
            this.keyPacket = null;
        }
        public void SetBinding(PublicKeyPacket p) {
            // Tag 7 equals TagSecretSubkey; the packet class chosen here decides how keyPacket is
            // later read.
            if (p.GetTag() == 7) {
                this.keyPacket = new SecretSubkeyPacket();
            } else {
                this.keyPacket = new ElGamalEncryptPacket();
            }
            this.keyPacket.Append(p.GetRoot(), ((OpenPgpPacket)p).GetLength());
        }
        public PublicKeyPacket GetBinding() {
            // Returns null until SetBinding has been called.
            return (PublicKeyPacket)(OpenPgpPacket)this.keyPacket;
        }
        public void AddKeyPacket(SignaturePacket p) {
            this.bindingSignature.Append(((OpenPgpPacket)p).GetRoot(), ((OpenPgpPacket)p).GetLength());
        }
        public bool HasFlag() {
            return this.bindingSignature.HasKeyFlags();
        }
        public int GetSubkeyFlags() {
            return this.bindingSignature.KeyFlags();
        }
        public void AddSubkeyPacket(SignaturePacket p) {
            // p itself is handed to AddToList with no copy made here, whereas CopyTo builds new
            // packets first.
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.state.a, p, 1, '\u0017');
        }
        public void CopySubkeys(EntryList p) {
            // The binding signature goes first, skipped if empty, then the others in insertion
            // order.
            if (!PacketFactory.IsEmptyPacket(this.bindingSignature)) {
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p, this.bindingSignature, 626, 'ɤ');
            }
            for (int i = 0; i < this.state.a.GetCount(); i++) {
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p, (OpenPgpPacket)this.state.a.PeekItem(i), 932, 'β');
            }
        }
        public void SignSubkey(SecretKeyPacket p, string z, int ac) {
            // The signature covers GetBinding's result, so SetBinding must come first.
            this.bindingSignature.SetKeyExpirationTime(ac);
            this.bindingSignature.SignWithSigner(p, z, (OpenPgpPacket)this.GetBinding());
        }
        public string GetSubkeyName() {
            // The buffer is cleared, then filled with the encoded form of keyPacket's key ID
            // written into a temporary buffer.
            this.keyIdBuffer.l();
            ByteBuffer3 p = new ByteBuffer3();
            this.keyPacket.WriteKeyId(p);
            CryptoHelper4.AppendEncodedData(p.r(), p.Q(), this.keyIdBuffer);
            return this.keyIdBuffer.o();
        }
        public string GetFingerprintString() {
            // Same pattern as GetSubkeyName, but with keyPacket's fingerprint and state.O as the
            // output buffer.
            this.state.O.l();
            ByteBuffer3 p = new ByteBuffer3();
            this.keyPacket.ComputeFingerprint(p);
            CryptoHelper4.AppendEncodedData(p.r(), p.Q(), this.state.O);
            return this.state.O.o();
        }
        public int GetSubkeyVersion() {
            return this.keyPacket.GetAlgorithm();
        }
        public int GetSubkeyExpiry() {
            return this.keyPacket.IsCritical();
        }
        public long GetSubkeyCreation() {
            return this.keyPacket.StartReading();
        }
        public int GetSubkeyLength() {
            return this.bindingSignature.KeyExpirationTime();
        }
        public void VerifySubkeys(PublicKeyPacket p) {
            // The binding signature must verify with p. Of the others, only signatures whose
            // 8-byte issuer ID matches p are verified; the rest are skipped, and the state still
            // becomes 2 if none fail.
            if (this.state.y != 2 && this.state.y != 4) {
                ByteBuffer3 p2;
                // With no binding signature the state becomes 4 and nothing is checked.
                if (PacketFactory.IsEmptyPacket(this.bindingSignature)) {
                    this.state.y = 4;
                } else {
                    p2 = new ByteBuffer3();
                    // p2 receives p's key ID, which z compares against the first 8 bytes of each
                    // extra signature's IsComplete data.
                    p.WriteKeyId(p2);
                    if (!this.bindingSignature.VerifyWithKey(p, this.keyPacket)) {
                        throw new OpmlException(119,
                                      "Subkey signature is not valid!");
                    }
                    for (int i = 0; i < this.state.a.GetCount(); i++) {
                        SignaturePacket p3;
                        if (p2.z(
                                (p3 = (SignaturePacket)this.state.a.PeekItem(i)).IsComplete(),
                                8) &&
                            !p3.VerifyWithKey(p, this.keyPacket)) {
                            throw new OpmlException(119,
                                          "Subkey signature is not valid!");
                        }
                    }
                    // Reached only when every checked signature verified; a throw leaves y
                    // unchanged, so the next call runs the checks again.
                    this.state.y = 2;
                }
            }
        }
        public bool HasEncryptionUsage() {
            for (int i = 0; i < this.state.a.GetCount(); i++) {
                // Returns true at the first extra signature of type 40; the binding signature is
                // not examined.
                if (((SignaturePacket)this.state.a.PeekItem(i)).SignatureType() == 40) {
                    return true;
                }
            }
            return false;
        }
        public void CopyFromSubkey(PgpSubkey p) {
            // Copies from this subkey into p: p's list is cleared first, then this subkey's
            // entries are added as they are.
            TableInfoCollection.ClearList<ArrayList>(p.state.a, 802, 773);
            for (int i = 0; i < this.state.a.GetCount(); i++) {
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p.state.a,
                                               (OpenPgpPacket)this.state.a.PeekItem(i), 613,
                                               'ɳ');
            }
        }
        public override Object Clone() {
            PgpSubkey p = new PgpSubkey();
            // False keeps a tag-7 key packet in its secret form in the clone.
            this.CopyTo(p, false);
            return p;
        }
        public void CopyTo(PgpSubkey p, bool z) {
            // The state is copied, so a verified subkey stays verified in the copy.
            p.state.y = this.state.y;
            if (this.keyPacket != null) {
                // When z is true or the tag is not 7, a new ElGamalEncryptPacket is built with
                // GetBodyLength rather than GetLength, and SetBinding copies it once more,
                // choosing the class by that copy's tag; otherwise SetBinding receives keyPacket
                // and builds a SecretSubkeyPacket.
                if (z || this.keyPacket.GetTag() != 7) {
                    PublicKeyPacket copy;
                    ((PublicKeyPacket)(copy = new ElGamalEncryptPacket())).Append(this.keyPacket.GetRoot(),
                                              this.keyPacket.GetBodyLength());
                    p.SetBinding((ElGamalEncryptPacket)copy);
                } else {
                    p.SetBinding(this.keyPacket);
                }
            }
            // p's binding signature and list are appended to rather than cleared, so a target that
            // already holds signatures keeps them; Clone always passes a new one.
            p.AddKeyPacket(this.bindingSignature);
            for (int i = 0; i < this.state.a.GetCount(); i++) {
                SignaturePacket p2;
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p.state.a,
                                               p2 = new SignaturePacket(), 620, 'ɺ');
                ((OpenPgpPacket)p2).Append(((OpenPgpPacket)this.state.a.PeekItem(i)).GetRoot(),
                            ((OpenPgpPacket)this.state.a.PeekItem(i)).GetLength());
            }
        }
    }
    internal sealed class PgpUserAttributes : KeyBase, ICloneable {
        /// <summary>
        /// Reset in the constructor, so it stays empty until CopyAttributes is called.
        /// </summary>
        private DsaKeyPacket attributes = new DsaKeyPacket();
        private EntryList subpackets = new EntryList();
        public PgpUserAttributes() {
            this.attributes.Reset();
        }
        internal void CopyAttributes(DsaKeyPacket p) {
            this.attributes.Append(p.GetRoot(), ((OpenPgpPacket)p).GetLength());
        }
        public DsaKeyPacket GetAttributes() {
            return (DsaKeyPacket)(OpenPgpPacket)this.attributes;
        }
        public void AddSubpacket(SignaturePacket p) {
            // p itself is listed here; Clone is where new packets are built.
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.subpackets, p, 927, 'Ή');
        }
        public void CopySubpackets(EntryList p) {
            // Appends after whatever p already holds, in insertion order.
            for (int i = 0; i < this.subpackets.GetCount(); i++) {
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p,
                                               (OpenPgpPacket)this.subpackets.PeekItem(i), 997, 'ϳ');
            }
        }
        public override Object Clone() {
            PgpUserAttributes p = new PgpUserAttributes();
            p.CopyAttributes(this.attributes);
            for (int i = 0; i < this.subpackets.GetCount(); i++) {
                SignaturePacket p2;
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p.subpackets,
                                               p2 = new SignaturePacket(), 319, 'ĩ');
                ((OpenPgpPacket)p2).Append(((OpenPgpPacket)this.subpackets.PeekItem(i)).GetRoot(),
                            ((OpenPgpPacket)this.subpackets.PeekItem(i)).GetLength());
            }
            return p;
        }
    }
    /// <summary>
    /// A revocation record: an optional key packet in revocation.Header, the revocation signature
    /// in Payload, and a state in revocation.Length.
    /// </summary>
    internal sealed class PgpRevocation : KeyBase, ICloneable {
        public PgpRevocation() {
            this.revocation = new RollingFileWriter.PendingBlock();
            this.revocation.Header = new PublicKeyPacket();
            this.revocation.Payload = new SignaturePacket();
            this.revocationKeyBuffer = new ByteBuffer3();
            this.fingerprintBuffer = new ByteBuffer3();
            // Length serves as the validity state rather than a byte count, starting at 1.
            this.revocation.Length = 1;
            this.revocation.Payload.Reset();
            ((OpenPgpPacket)this.revocation.Header).Reset();
        }
        internal void SetRevocation(PublicKeyPacket p, SignaturePacket z) {
            // A null p leaves Header as the empty packet set by the constructor.
            if (p != null) {
                this.revocation.Header.Append(p.GetRoot(), ((OpenPgpPacket)p).GetLength());
            }
            this.revocation.Payload.Append(((OpenPgpPacket)z).GetRoot(), ((OpenPgpPacket)z).GetLength());
            // Any new signature resets the state to 1, so it must be checked again.
            this.revocation.Length = 1;
        }
        public bool IsRevoked() {
            // True only for type 32; other revocation types such as 40 give false.
            return this.revocation.Payload.SignatureType() == 32;
        }
        public SignaturePacket GetRevocationPacket() {
            return (SignaturePacket)this.revocation.Payload;
        }
        public PublicKeyPacket GetRevocationSignature() {
            return this.revocation.Header;
        }
        public long GetRoot() {
            // Falls back to the current Unix time when there is no signature.
            return PacketFactory.IsEmptyPacket(this.revocation.Payload)
                       ? CryptoHelper4.UnixTimeNow()
                       : this.revocation.Payload.CreationTime();
        }
        public int GetRevocationCode() {
            // Defaults to 1 when there is no signature.
            return PacketFactory.IsEmptyPacket(this.revocation.Payload) ? 1 : this.revocation.Payload.PublicKeyAlgorithm();
        }
        public int GetRevocationReason() {
            return PacketFactory.IsEmptyPacket(this.revocation.Payload) ? 2 : this.revocation.Payload.IsCritical();
        }
        public int GetRevocationAlgorithm() {
            // Defaults to 31, the SignatureDirectKey value, when there is no signature.
            return PacketFactory.IsEmptyPacket(this.revocation.Payload)
                       ? 31
                       : this.revocation.Payload.SignatureType();
        }
        public string GetRevocationHex() {
            this.revocationKeyBuffer.l();
            ByteBuffer3 p;
            (p = new ByteBuffer3()).F(this.revocation.Payload.RevocationKey());
            CryptoHelper4.AppendEncodedData(p.r(), p.Q(), this.revocationKeyBuffer);
            return this.revocationKeyBuffer.o();
        }
        public int GetRevocationState() {
            return this.revocation.Length;
        }
        public void SetRevocationState(int p) {
            this.revocation.Length = p;
        }
        public string GetFingerprintHex() {
            this.fingerprintBuffer.l();
            // Encodes the first 8 bytes of the signature's IsComplete data into the cleared
            // fingerprintBuffer.
            CryptoHelper4.AppendEncodedData(this.revocation.Payload.IsComplete(), 8,
                  this.fingerprintBuffer);
            return this.fingerprintBuffer.o();
        }
        public int GetRevocationLength() {
            return this.revocation.Payload.RevocationReasonCode();
        }
        public void WriteRevocationTo(ByteBuffer3 p) {
            p.l(this.revocation.Payload.RevocationReason());
        }
        public bool IsRevokedAfter(long p) {
            // Strict comparison: a creation time equal to p returns false.
            return this.revocation.Payload.CreationTime() > p;
        }
        public void ProcessRevocation(PublicKeyPacket p) {
            // States 2 and 4 are final; 0 and 1 are checked again on each call.
            if (this.revocation.Length != 2 &&
                this.revocation.Length != 4) {
                if (PacketFactory.IsEmptyPacket(this.revocation.Payload)) {
                    this.revocation.Length = 4;
                } else {
                    ByteBuffer3 p2 = new ByteBuffer3();
                    p.WriteKeyId(p2);
                    // Only a signature whose first 8 issuer bytes equal p's key ID is verified,
                    // over Header; any other issuer sets state 0, so a later call with the
                    // matching key can still check it.
                    if (p2.z(this.revocation.Payload.IsComplete(), 8)) {
                        if (!this.revocation.Payload.VerifyWithKey(p, this.revocation.Header)) {
                            throw new OpmlException(119,
                                          "Revocation signature is not valid!");
                        }
                        this.revocation.Length = 2;
                    } else {
                        this.revocation.Length = 0;
                    }
                }
            }
        }
        public override Object Clone() {
            PgpRevocation p = new PgpRevocation();
            // SetRevocation resets the state to 1, so the original state is restored afterwards.
            p.SetRevocation(this.revocation.Header, this.revocation.Payload);
            p.SetRevocationState(this.revocation.Length);
            return p;
        }
        /// <summary>
        /// Scratch buffers that GetRevocationHex and GetFingerprintHex clear and refill on each
        /// call.
        /// </summary>
        private ByteBuffer3 revocationKeyBuffer;
        private ByteBuffer3 fingerprintBuffer;
        private RollingFileWriter.PendingBlock revocation;
    }
}
