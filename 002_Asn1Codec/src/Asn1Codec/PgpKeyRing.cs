/*
 * Maintains one key ring in memory: a primary key packet held in context.Source, user id entries
 * in base.Entries, user attribute entries in context.Target, subkeys and revocation entries.
 * ParseKeyPackets builds rings from a packet stream with a state machine, and CollectKeyPackets
 * flattens a ring back into packets in the same group order for writing. The signing, encryption,
 * certification and revocation methods first reject rings that CheckRevoked treats as revoked,
 * then pick a capable key through FindKey and CanUse. The user id summary text is built on demand
 * by BuildUserIdSummary and kept in two buffers until a forced rebuild.
 */
using System; 
using System.Security.Cryptography;
using System.Collections;
namespace Asn1Codec
{
	internal sealed partial class PgpKeyRing : KeyBase {
		private const int StateStart = 0;
		private const int StateKeyRevocations = 1;
		private const int StateUserIdExpected = 2;
		private const int StateUserIds = 3;
		private const int StateAttributes = 4;
		private const int StateSubkeys = 5;
		private const int StateRevocationOnly = 6;
		/// <summary>
		/// Subkey entries (PgpSubkey). FindKeyIndex numbers them from 1, so key index n maps to
		/// subkeys[n - 1].
		/// </summary>
		private EntryList subkeys;
		/// <summary>
		/// Revocation entries (PgpRevocation). Those whose IsRevoked is true drive
		/// HasRevocationCert, GetRevocationState and CheckRevoked; the rest are treated as revoker
		/// records by WriteRevokerNames.
		/// </summary>
		private EntryList revocations;
		private bool changed = false;
		/// <summary>
		/// Cached summary text filled by BuildUserIdSummary; a first call stores it here and later
		/// unforced calls reuse it.
		/// </summary>
		private ByteBuffer3 primaryUserId;
		private ByteBuffer3 otherUserIds;
		/// <summary>
		/// Source holds the primary key packet (null for a ring parsed from revocations alone), and
		/// Target holds the user attribute entries.
		/// </summary>
		private NextMonthsRange.ControlContext context;
		/// <summary>
		/// Every list starts empty and Source starts null, so a new ring counts as having no
		/// primary key until ParseKeyPackets, CreateKey or CopyTo sets one.
		/// </summary>
		public PgpKeyRing() {
			context = new NextMonthsRange.ControlContext();
			subkeys = new EntryList();
			base.Entries = new EntryList();
			revocations = new EntryList();
			context.Target = new EntryList();
			primaryUserId = new ByteBuffer3();
			otherUserIds = new ByteBuffer3();
			context.Source = null;
			this.changed = false;
		}
		/// <summary>
		/// The secret form is recognised from the primary packet's tag, 5; a ring with no primary
		/// packet yields false rather than throwing.
		/// </summary>
		public bool HasSecretKey() {
			return (context.Source != null) && (context.Source.GetTag() == 5);
		}
		public bool HasNoPrimaryKey() {
			return (context.Source == null);
		}
		/// <summary>
		/// True only for a ring without a primary packet that still carries an entry with IsRevoked
		/// set. WriteKeyIdentity and WriteRevokerInfo use it to take their text from that
		/// revocation instead of from a key.
		/// </summary>
		public bool ContributorUri() {
			return (context.Source == null) && (FindRevocationIndex() >= 0);
		}
		public void WriteCreationDate(ByteBuffer3 p) {
			CryptoHelper4.hV(context.Source.StartReading(), "dd-MMM-yyyy HH:mm:ss", p);
		}
		/// <summary>
		/// Version 4 passes the first user id's GetKeyVersion value and version 3 passes a value
		/// derived from the packet itself; any other version throws 508. An empty user id list
		/// makes the version 4 branch fail at PeekItem(0).
		/// </summary>
		public void WriteFingerprint(ByteBuffer3 p) {
			if (context.Source.GetVersion() == 4)
				CryptoHelper4.hi(((PgpKey)base.Entries.PeekItem(0)).GetKeyVersion(), context.Source.StartReading(), p);
			else if (context.Source.GetVersion() == 3)
				CryptoHelper4.hi(CryptoHelper4.e(context.Source.ContributorUri()), context.Source.StartReading(), p);
			else
				throw new OpmlException(508, "Unknown version, should not happen!");
		}
		/// <summary>
		/// When ContributorUri holds there is no primary packet to compute a fingerprint from, so
		/// the revoker text is written instead.
		/// </summary>
		public void WriteKeyIdentity(ByteBuffer3 p) {
			ByteBuffer3 fingerprint = new ByteBuffer3();
			if (ContributorUri())
				WriteRevokerInfo(p);
			else {
				context.Source.ComputeFingerprint(fingerprint);
				CryptoHelper4.hL(fingerprint.r(), fingerprint.Q(), p);
			}
		}
		/// <summary>
		/// With a primary packet present, the key id comes from WriteKeyId on that packet;
		/// otherwise the first IsRevoked revocation supplies its fingerprint hex.
		/// </summary>
		public void WriteRevokerInfo(ByteBuffer3 p) {
			ByteBuffer3 keyId = new ByteBuffer3();
			if (ContributorUri())
				p.x(((PgpRevocation)revocations.PeekItem(FindRevocationIndex())).GetFingerprintHex());
			else {
				context.Source.WriteKeyId(keyId);
				CryptoHelper4.hL(keyId.r(), keyId.Q(), p);
			}
		}
		/// <summary>
		/// Writes the user ids other than the primary one, joined by ", ", from the cached summary.
		/// </summary>
		public void WriteRevokerList(ByteBuffer3 p) {
			BuildUserIdSummary(false);
			p.h(otherUserIds.o(), otherUserIds.Q());
		}
		/// <summary>
		/// Packets of version 3 or lower map through the fixed value 255 instead of their own
		/// algorithm number.
		/// </summary>
		public string GetAlgorithmName() {
			if (context.Source.GetVersion() <= 3)
				return CryptoHelper4.UJ(255);
			else
				return CryptoHelper4.UJ(context.Source.GetAlgorithm());
		}
		public Int32 GetKeyVersion() {
			return context.Source.IsCritical();
		}
		/// <summary>
		/// The byte count is scaled to bits; for example 256 bytes gives 2048.
		/// </summary>
		public Int32 GetKeyBitLength() {
			return context.Source.GetSubprimeByteCount() * 8;
		}
		/// <summary>
		/// ORs the first user id's GetValidityDays value with every subkey's GetSubkeyFlags; for
		/// example 0x03 and one subkey with 0x0C give 0x0F. SignCertification passes this result on
		/// as the new user id's flags.
		/// </summary>
		public Int32 GetCombinedKeyFlags() {
			int flags = ((PgpKey)base.Entries.PeekItem(0)).GetValidityDays();
			for (int i = 0; (i < subkeys.GetCount()); i++)
				flags |= ((PgpSubkey)subkeys.PeekItem(i)).GetSubkeyFlags();
			return flags;
		}
		public Int32 GetPrimaryUserFlags() {
			return ((PgpKey)base.Entries.PeekItem(0)).GetKeyStrength();
		}
		/// <summary>
		/// Writes only the primary user id from the cached summary.
		/// </summary>
		public void WriteFingerprintBuffer(ByteBuffer3 p) {
			BuildUserIdSummary(false);
			p.h(primaryUserId.o(), primaryUserId.Q());
		}
		public void WriteUserIdData(ByteBuffer3 p) {
			((PgpKey)base.Entries.PeekItem(0)).AddHashPreferences(p);
		}
		public void WriteUserIdInfo(ByteBuffer3 p) {
			((PgpKey)base.Entries.PeekItem(0)).AddCipherPreferences(p);
		}
		public void WriteUserIdName(ByteBuffer3 p) {
			((PgpKey)base.Entries.PeekItem(0)).AddCompressionPreferences(p);
		}
		/// <summary>
		/// Entries with IsRevoked set are skipped, and a ", " separator is added only once p
		/// already holds content, so the names come out as one comma-joined list.
		/// </summary>
		public void WriteRevokerNames(ByteBuffer3 p) {
			ByteBuffer3 buffer = new ByteBuffer3();
			for (int i = 0; (i < revocations.GetCount()); i++) {
				PgpRevocation revocation = ((PgpRevocation)revocations.PeekItem(i));
				if (revocation.IsRevoked())
					continue;
				if (p.Q() > 0)
					p.l(", ");
				buffer.x(revocation.GetRevocationHex());
				CryptoHelper4.g(buffer);
				p.l(buffer.o());
			}
		}
		public bool HasRevocationCert() {
			return FindRevocationIndex() >= 0;
		}
		/// <summary>
		/// Returns 0 when no entry has IsRevoked set, otherwise the first such entry's
		/// GetRevocationLength value, which CheckRevoked reads as a state.
		/// </summary>
		public Int32 GetRevocationState() {
			if (!HasRevocationCert())
				return 0;
			else
				return ((PgpRevocation)revocations.PeekItem(FindRevocationIndex())).GetRevocationLength();
		}
		/// <summary>
		/// p is reset through l() before the early return, so it ends up emptied even when there is
		/// nothing to write.
		/// </summary>
		public void WriteRevocationState(ByteBuffer3 p) {
			p.l();
			if (!HasRevocationCert())
				return ;
			((PgpRevocation)revocations.PeekItem(FindRevocationIndex())).WriteRevocationTo(p);
		}
		/// <summary>
		/// Returns the live subkey list, not a copy; CopySubKeysFrom reads another ring's subkeys
		/// through it.
		/// </summary>
		public EntryList GetDivFlag() {
			return subkeys;
		}
		public EntryList GetUserIds() {
			return base.Entries;
		}
		/// <summary>
		/// Returns the live revocation list; CopySubKeysFrom clears and refills another ring's list
		/// through it.
		/// </summary>
		public EntryList GetPassword() {
			return revocations;
		}
		/// <summary>
		/// Fills p from this ring. The primary packet is rebuilt as a new PublicKeyPacket from the
		/// root bytes, subkeys are copied with CopyTo(copy, true), and user ids, revocations and
		/// attributes are cloned. p's lists are added to, not cleared, so p should be a fresh ring.
		/// </summary>
		public void CopyTo(PgpKeyRing p) {
			p.context.Source = new PublicKeyPacket();
			p.context.Source.Append(context.Source.GetRoot(), context.Source.GetBodyLength());
			try {
				for (int i = 0; (i < subkeys.GetCount()); i++) {
					PgpSubkey copy = new PgpSubkey();
					((PgpSubkey)subkeys.PeekItem(i)).CopyTo(copy, true);
					EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)p.subkeys, copy, 740, '˲');
				}
				for (int i = 0; i < base.Entries.GetCount(); i++)		{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)((KeyBase)p).Entries, ((PgpKey)base.Entries.PeekItem(i)).Clone(), 942, 'θ'); }
				for (int i = 0; i < revocations.GetCount(); i++)		{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)p.revocations, ((PgpRevocation)revocations.PeekItem(i)).Clone(), 374, 'Š'); }
				for (int i = 0; i < context.Target.GetCount(); i++)		{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)p.context.Target, ((PgpUserAttributes)context.Target.PeekItem(i)).Clone(), 981, 'σ'); }
			} catch (Exception ex) {
				// Any failure during copying is rethrown wrapped as an OpmlException, so p may be
				// left partly filled.
				throw new OpmlException(ex);
			}
		}
		public bool ContainsUserId(string p) {
			return FindUserIdIndex(p) > -1;
		}
		public bool ContainsSubkey(string p) {
			return FindKeyIndex(p) > -1;
		}
		public void ProtectSecretKey(string p) {
			if (!HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			((SecretKeyPacket)context.Source).Decrypt(p);
		}
		/// <summary>
		/// Order matters: the key is decrypted with the current password p before being encrypted
		/// with the new password r, so a wrong p fails before anything is re-encrypted.
		/// </summary>
		public void SetSecretKeyPassword(string p, string r) {
			if (!HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			((SecretKeyPacket)context.Source).Decrypt(p);
			((SecretKeyPacket)context.Source).Encrypt(r);
		}
		/// <summary>
		/// The signer is p's secret key, while the new user id is added to this ring. AddUserId
		/// throws 508 unless the combined flags include 0x02.
		/// </summary>
		public void SignCertification(PgpKeyRing p, string password, byte hashAlgorithm, string userId) {
			if ((p == null) || !p.HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			AddUserId(userId, (SecretKeyPacket)p.context.Source, password, GetCombinedKeyFlags(), hashAlgorithm, ((PgpKey)base.Entries.PeekItem(0)).GetKeyVersion());
			// Forced, because the new user id would otherwise be missing from the cached summary.
			BuildUserIdSummary(true);
		}
		/// <summary>
		/// p is checked against its own revocation before FindKey picks a signing-capable key, and
		/// that key then signs every user id and every subkey of this ring at the given level.
		/// </summary>
		public void ApplyCertifications(PgpKeyRing p, string password, int level) {
			if ((p == null) || !p.HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			p.CheckRevoked(0L);
			SecretKeyPacket signer = (SecretKeyPacket)p.FindKey("*", false, true);
			if (signer == null)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			for (int i = 0; (i < base.Entries.GetCount()); i++) {
				PgpKey key = (PgpKey)base.Entries.PeekItem(i);
				key.SignKey(signer, password, level);
			}
			for (int i = 0; (i < subkeys.GetCount()); i++) {
				PgpSubkey subkey = (PgpSubkey)subkeys.PeekItem(i);
				subkey.SignSubkey(signer, password, level);
			}
		}
		/// <summary>
		/// Fills a one-pass header with signature type 0, the hash id, the signer's algorithm and
		/// the signer's key id; it signs nothing itself.
		/// </summary>
		public void WriteSecretKeyPacket(byte hashAlgorithm, OnePassSignaturePacket x) {
			if (!HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			CheckRevoked(0L);
			SecretKeyPacket signer = (SecretKeyPacket)FindKey("*", false, true);
			if (signer == null)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			ByteBuffer3 keyId = new ByteBuffer3();
			x.SetHashAlgorithm((Int32)hashAlgorithm);
			x.ReadOctets((Int32)((PublicKeyPacket)signer).GetAlgorithm());
			x.SetSignatureType(0);
			signer.WriteKeyId(keyId);
			x.SetKeyId(keyId.r(), keyId.Q());
		}
		/// <summary>
		/// The signature gets type 0, default subpackets for that type, the hash id and the
		/// signer's algorithm before SignWithHash, so those values are in place when the signature
		/// is computed.
		/// </summary>
		public void WriteKeyPacketHeader(HashAlgorithm hash, byte hashAlgorithm, string password, SignaturePacket signature) {
			if (!HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			CheckRevoked(0L);
			SecretKeyPacket signer = (SecretKeyPacket)FindKey("*", false, true);
			if (signer == null)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			signature.SetSignatureType(0);
			signature.AddDefaultSubpackets(0);
			signature.EnsureAvailable((Int32)hashAlgorithm);
			signature.SetPublicKeyAlgorithm(((PublicKeyPacket)signer).GetAlgorithm());
			signature.SignWithHash(signer, password, hash);
		}
		/// <summary>
		/// Passing the signature's creation time lets CheckRevoked accept a signature made before a
		/// revocation of state 1 or 3.
		/// </summary>
		public bool VerifySignature(SignaturePacket p, string keyId, HashAlgorithm hash) {
			CheckRevoked(p.CreationTime());
			PublicKeyPacket key = FindKey(keyId, false, true);
			if (key == null)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			return p.VerifyWithHash(key, hash);
		}
		public void WriteEncryptedSecretKey(EncryptedSessionKeyPacket p) {
			CheckRevoked(0L);
			// Asks FindKey for an encryption-capable key, which may be a subkey when the primary
			// cannot encrypt.
			PublicKeyPacket key = FindKey("*", true, false);
			if (key == null)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			ByteBuffer3 keyId = new ByteBuffer3();
			key.WriteKeyId(keyId);
			p.SetKeyId(keyId.r(), keyId.Q());
			p.SetPublicKeyAlgorithm((Int32)key.GetAlgorithm());
			try {
				Object parameters = key.GetPublicKeyParameters();
				p.EncryptSessionKey(parameters);
			} catch (CryptographicException ex) {
				throw new OpmlException(ex, 123, "Cannot encrypt secret key.");
			}
		}
		/// <summary>
		/// keyId is read from the session key packet and used to find the matching
		/// decryption-capable key; a failure while decrypting is rethrown with code 130.
		/// </summary>
		public void ReadEncryptedSecretKey(EncryptedSessionKeyPacket p, string password) {
			if (!HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			ByteBuffer3 keyId = new ByteBuffer3();
			CryptoHelper4.hL(p.StartReading(), 8, keyId);
			CheckRevoked(0L);
			SecretKeyPacket key = (SecretKeyPacket)FindKey(keyId.o(), true, false);
			if (key == null)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			try {
				Object parameters = key.ToPublicKeyParameters(password);
				p.DecryptSessionKey(parameters);
			} catch (CryptographicException ex) {
				throw new OpmlException(ex, 130, "Cannot decrypt secret key.");
			}
		}
		/// <summary>
		/// userId "*" selects every user id, giving the range 0 to count; any other id must match
		/// through FindUserIdIndex or 508 is thrown, and only that one entry is signed. For
		/// example, a match at 2 gives first 2 and last 3.
		/// </summary>
		public void SignUserIds(PgpKeyRing p, string password, byte hashAlgorithm, string userId) {
			if ((p == null) || !p.HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			p.CheckRevoked(0L);
			int index, first = 0;
			int last = 0;
			ByteBuffer3 buffer = new ByteBuffer3();
			buffer.x(userId);
			if (!buffer.c("*")) {
				first = FindUserIdIndex(userId);
				if (first <= -1)
					throw new OpmlException(508, "No user id, should not happen!");
				last = first + 1;
			} else {
				first = 0;
				last = base.Entries.GetCount();
			}
			p.CheckRevoked(0L);
			SecretKeyPacket signer = (SecretKeyPacket)p.FindKey("*", false, true);
			if (signer == null)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			// Each selected user id gets its own signature of type 16, bound between the signer
			// and this ring's primary packet over that user id's packets.
			for (index = first; (index < last); index++) {
				PgpKey key = (PgpKey)base.Entries.PeekItem(index);
				SignaturePacket signature = new SignaturePacket();
				signature.SetSignatureType(16);
				signature.AddDefaultSubpackets(16);
				signature.EnsureAvailable((Int32)hashAlgorithm);
				signature.SetPublicKeyAlgorithm(((PublicKeyPacket)signer).GetAlgorithm());
				signature.SignBinding(signer, context.Source, password, key.GetPackets());
				key.AddSubkey(signature, 2);
			}
		}
		/// <summary>
		/// Returns false instead of throwing: when the signature is null, when p counts as revoked
		/// at the signature's creation time, when p's key id does not match, or when verification
		/// throws.
		/// </summary>
		public bool VerifyCertification(PgpKeyRing p, SignaturePacket signature, OpenPgpPacket target) {
			if (signature == null)
				return false;
			try {
				p.CheckRevoked(signature.CreationTime());
			} catch (Exception) { return false; }
			ByteBuffer3 keyId = new ByteBuffer3();
			p.context.Source.WriteKeyId(keyId);
			if (!keyId.z(signature.IsComplete(), keyId.Q()))
				return false;
			try {
				return signature.VerifyBinding(p.context.Source, context.Source, target);
			} catch (Exception) {}
			return false;
		}
		/// <summary>
		/// Re-evaluates revocations, user id signatures and subkey signatures against the current
		/// primary packet, in that order.
		/// </summary>
		public void RefreshPacketKeys() {
			for (int i = 0; (i < revocations.GetCount()); i++)
				((PgpRevocation)revocations.PeekItem(i)).ProcessRevocation(context.Source);
			for (int i = 0; (i < base.Entries.GetCount()); i++)
				((PgpKey)base.Entries.PeekItem(i)).VerifyUserId(context.Source);
			for (int i = 0; (i < subkeys.GetCount()); i++)
				((PgpSubkey)subkeys.PeekItem(i)).VerifySubkeys(context.Source);
		}
		/// <summary>
		/// Rejects a ring that already has an active revocation. The signer must either own keyId
		/// as one of its own keys or be listed through ContainsRevoker under its key identity. The
		/// target comes from FindKeyIndex: index 0 is the primary and gets type 0x20, while index n
		/// of 1 or more is subkeys[n - 1] and gets type 0x28.
		/// </summary>
		public void RevokeKey(PgpKeyRing p, string password, string keyId, byte hashAlgorithm, Int32 reasonCode, string reason) {
			if (FindRevocationIndex() >= 0)
				throw new OpmlException(139, "The key is revoked already.");
			p.CheckRevoked(0L);
			if ((p == null) || !p.HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			// When keyId is not one of p's own keys, p is acting on another key's behalf and must
			// be registered as a revoker of this ring.
			if (!p.ContainsSubkey(keyId)) {
				ByteBuffer3 identity = new ByteBuffer3();
				p.WriteKeyIdentity(identity);
				if (!ContainsRevoker(identity.o()))
					throw new OpmlException(140, "The secret key is not revoker of target key.");
			}
			SecretKeyPacket signer = (SecretKeyPacket)p.FindKey("*", false, true);
			if (signer == null)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			SignaturePacket signature = new SignaturePacket();
			int index = FindKeyIndex(keyId);
			if (index < 0)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			bool isSubkey = (index >= 1);
			signature.SetSignatureType(isSubkey ? 0x28 : 0x20);
			signature.AddDefaultSubpackets(isSubkey ? 0x28 : 0x20);
			signature.EnsureAvailable((Int32)hashAlgorithm);
			signature.SetPublicKeyAlgorithm(((PublicKeyPacket)signer).GetAlgorithm());
			signature.SetRevocationReasonCode(reasonCode);
			signature.SetRevocationReason(reason);
			OpenPgpPacket target = null;
			if (isSubkey) {
				PgpSubkey subkey = (PgpSubkey)subkeys.PeekItem(index - 1);
				target = subkey.GetBinding();
			} else {
				target = context.Source;
			}
			// For a subkey the signature covers that subkey's binding packet, and for the primary
			// it covers the primary packet itself.
			signature.SignBinding(signer, context.Source, password, target);
			if (isSubkey) {
				PgpSubkey subkey = (PgpSubkey)subkeys.PeekItem(index - 1);
				subkey.AddSubkeyPacket(signature);
				return ;
			}
			// A primary key revocation is stored as a new revocation entry with state 2, tied to
			// the signer's primary packet; a subkey revocation went onto the subkey and returned
			// above.
			PgpRevocation revocation = new PgpRevocation();
			revocation.SetRevocation(p.context.Source, signature);
			revocation.SetRevocationState(2);
			EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)revocations, revocation, 406, 'ƀ');
		}
		/// <summary>
		/// Throws 508 when p matches no key, when a primary target has no active revocation, or
		/// when a subkey target does not have HasEncryptionUsage set. Subkey targets always write
		/// the whole key block. For the primary, only the last revocation packet is written when
		/// its fingerprint matches one of this ring's own keys; otherwise the whole block is
		/// written.
		/// </summary>
		public void WriteRevocationCertificate(string p, ByteBuffer3 q) {
			int index = FindKeyIndex(p);
			bool isSubkey = (index >= 1);
			PgpSubkey subkey = null;
			if (isSubkey)
				subkey = (PgpSubkey)subkeys.PeekItem(index - 1);
			if ((index < 0) || ((!isSubkey) && (!HasRevocationCert())) || (isSubkey && (!subkey.HasEncryptionUsage())))
				throw new OpmlException(508, "Cannot generate revocation cert, should not happen!");
			bool wholeKey = true;
			if (!isSubkey)
				wholeKey = !ContainsSubkey(((PgpRevocation)revocations.PeekItem(revocations.GetCount() - 1)).GetFingerprintHex());
			if (wholeKey)
				WriteKeyBlock(this, q);
			else {
				PgpRevocation revocation = (PgpRevocation)revocations.PeekItem(revocations.GetCount() - 1);
				EntryList packets = new EntryList();
				EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)packets, revocation.GetRevocationPacket(), 269, 'ě');
				PacketFactory.WriteAll(packets, q);
			}
		}
		/// <summary>
		/// Builds a type 31 signature carrying the revoker key, marked as not revocable, with
		/// exportability set by the caller and signed over this ring's primary packet. It is stored
		/// as a revocation entry with state 2. An id that Uc flags or that already exists throws
		/// 508 before any signing.
		/// </summary>
		public void AddRevoker(PgpKeyRing p, string password, byte hashAlgorithm, string revoker, bool exportable) {
			if ((p == null) || !p.HasSecretKey())
				throw new OpmlException(508, "No secret key, should not happen!");
			if (CryptoHelper4.Uc(revoker))
				throw new OpmlException(508, "Revoker is empty, should not happen!");
			if (ContainsRevoker(revoker))
				throw new OpmlException(508, "Revoker already exist, should not happen!");
			p.CheckRevoked(0L);
			SecretKeyPacket signer = (SecretKeyPacket)p.FindKey("*", false, true);
			if (signer == null)
				throw new OpmlException(128, CryptoHelper4.UR(128));
			SignaturePacket signature = new SignaturePacket();
			ByteBuffer3 revokerKey = new ByteBuffer3();
			CryptoHelper4.UU(revoker, revokerKey);
			signature.SetSignatureType(31);
			signature.AddDefaultSubpackets(31);
			signature.EnsureAvailable((Int32)hashAlgorithm);
			signature.SetPublicKeyAlgorithm(((PublicKeyPacket)signer).GetAlgorithm());
			signature.SetRevocationKey(revokerKey.r(), revokerKey.Q());
			signature.SetExportable(exportable);
			signature.SetRevocable(false);
			signature.SignWithSigner(signer, password, (OpenPgpPacket)context.Source);
			PgpRevocation revocation = new PgpRevocation();
			revocation.SetRevocation(context.Source, signature);
			revocation.SetRevocationState(2);
			{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)revocations, revocation, 7, '\u0011'); }
		}
		/// <summary>
		/// Compares p against each revocation entry's GetRevocationHex text through J, whatever the
		/// entry's IsRevoked value; a p that Uc flags returns false at once.
		/// </summary>
		public bool ContainsRevoker(string p) {
			if (CryptoHelper4.Uc(p))
				return false;
			ByteBuffer3 buffer = new ByteBuffer3();
			for (int i = 0; (i < revocations.GetCount()); i++) {
				PgpRevocation revocation = (PgpRevocation)revocations.PeekItem(i);
				buffer.x(revocation.GetRevocationHex());
				if (buffer.J(p))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Copies the first active revocation packet of r into a new entry of this ring, then
		/// processes it against this ring's primary packet. It throws 508 when r has no active
		/// revocation.
		/// </summary>
		public void ImportRevocation(PgpKeyRing r) {
			int index = r.FindRevocationIndex();
			if (index < 0)
				throw new OpmlException(508, "Not revocation cert key, should not happen!");
			PgpRevocation source = (PgpRevocation)r.revocations.PeekItem(index);
			PgpRevocation revocation = null;
			revocation = new PgpRevocation();
			{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)revocations, revocation, 698, 'ʬ'); }
			// For a secret ring the revocation is tied to a public copy rebuilt from the primary's
			// root bytes, not to the secret packet itself.
			if (HasSecretKey()) {
				PublicKeyPacket publicKey = new PublicKeyPacket();
				publicKey.Append(context.Source.GetRoot(), context.Source.GetBodyLength());
				revocation.SetRevocation(publicKey, source.GetRevocationPacket());
			} else
				revocation.SetRevocation(context.Source, source.GetRevocationPacket());
			revocation.ProcessRevocation(context.Source);
		}
		/// <summary>
		/// Replaces r's revocation list with this ring's revocation entries, which are the same
		/// objects and not clones. Subkeys are then merged by position, so r must have at least as
		/// many subkeys as this ring.
		/// </summary>
		public void CopySubKeysFrom(PgpKeyRing r) {
			EntryList targetRevocations = r.GetPassword();
			EntryList ownRevocations = revocations;
			TableInfoCollection.ClearList<ArrayList>(targetRevocations, 187, 156);
			for (int i = 0; (i < ownRevocations.GetCount()); i++)
				{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)targetRevocations, (PgpRevocation)ownRevocations.PeekItem(i), 652, 'ʚ'); }
			EntryList otherSubkeys = r.GetDivFlag();
			for (int i = 0; (i < subkeys.GetCount()); i++)
				((PgpSubkey)subkeys.PeekItem(i)).CopyFromSubkey((PgpSubkey)otherSubkeys.PeekItem(i));
		}
		/// <summary>
		/// Returns the first entry with IsRevoked set, or -1; every "has revocation" check in this
		/// class goes through it.
		/// </summary>
		private int FindRevocationIndex() {
			for (int i = 0; i < revocations.GetCount(); i++) {
				PgpRevocation revocation = (PgpRevocation)revocations.PeekItem(i);
				if (revocation.IsRevoked())
					return i;
			}
			return -1;
		}
		/// <summary>
		/// Builds a user id packet and a type 19 signature that carries the flags, hash and
		/// expiration, signs it with the signer, and adds the result as a new user id entry. Flags
		/// without 0x02 throw 508.
		/// </summary>
		private void AddUserId(string userId, SecretKeyPacket signer, string password, Int32 keyFlags, byte hashAlgorithm, Int32 expiration) {
			if (((keyFlags & 0x02)) == 0)
				throw new OpmlException(508, "The key cannot be used to signature, should not happen!");
			CheckRevoked(0L);
			UserIdPacket userIdPacket = new UserIdPacket();
			userIdPacket.WriteUserId(userId);
			PgpKey key = new PgpKey();
			key.CopyPackets(userIdPacket);
			SignaturePacket signature = new SignaturePacket();
			signature.SetSignatureType(19);
			signature.AddDefaultSubpackets(19);
			signature.SetKeyFlags(keyFlags);
			signature.EnsureAvailable((Int32)hashAlgorithm);
			signature.SetKeyExpirationTime(expiration);
			signature.SetPublicKeyAlgorithm(((PublicKeyPacket)signer).GetAlgorithm());
			signature.SignWithSigner(signer, password, (OpenPgpPacket)userIdPacket);
			key.SetKeyPacket(signature, 2);
			{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)base.Entries, key, 911, 'Ι'); }
		}
		/// <summary>
		/// flags above 0 decide alone: encryption needs 0x04 or 0x08, and signing needs 0x02. For
		/// example, flags 0x02 with forEncryption yields false.
		/// </summary>
		private bool CanUse(int algorithm, int flags, bool forEncryption, bool forSigning) {
			if (flags > 0) {
				if (forEncryption && ((flags & 0x04) == 0) && ((flags & 0x08) == 0))
					return false;
				if (forSigning && ((flags & 0x02) == 0))
					return false;
			} else {
				// With no flags (callers pass -1), the algorithm decides instead: 17 and 3 are
				// refused for encryption, and 16 and 2 for signing.
				if (forEncryption && ((algorithm == 17) || (algorithm == 3)))
					return false;
				if (forSigning && ((algorithm == 16) || (algorithm == 2)))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Returns the chosen key packet, or null when no candidate passes CanUse. Flags are only
		/// taken into account when the entry reports them (IsEncrypted or HasFlag); otherwise -1
		/// lets CanUse fall back to the algorithm number.
		/// </summary>
		private PublicKeyPacket FindKey(string p, bool forEncryption, bool forSigning) {
			ByteBuffer3 buffer = new ByteBuffer3();
			buffer.x(p);
			PgpKey key = null;
			PgpSubkey subkey = null;
			// An empty id or "*" means any key: the primary is tried first, then each subkey in
			// order, skipping those with HasEncryptionUsage set.
			if ((buffer.Q() == 0) || (buffer.c("*"))) {
				key = (PgpKey)base.Entries.PeekItem(0);
				if (CanUse((Int32)context.Source.GetAlgorithm(), (key.IsEncrypted()) ? key.GetValidityDays() : (-1), forEncryption, forSigning))
					return context.Source;
				for (int i = 0; i < subkeys.GetCount(); i++) {
					subkey = (PgpSubkey)subkeys.PeekItem(i);
					if (!((subkey.HasEncryptionUsage()) || (!CanUse(subkey.GetSubkeyVersion(), (subkey.HasFlag()) ? subkey.GetSubkeyFlags() : (-1), forEncryption, forSigning))))
						return subkey.GetBinding();
				}
				return null;
			}
			// A matching user id selects the primary (index 0); otherwise FindKeyIndex maps the id
			// to 0 for the primary or n for subkeys[n - 1].
			int index = (!ContainsUserId(p)) ? (-1) : 0;
			if (index <= -1)
				index = FindKeyIndex(p);
			if (0 == index) {
				key = (PgpKey)base.Entries.PeekItem(0);
				if (CanUse((Int32)context.Source.GetAlgorithm(), (key.IsEncrypted()) ? key.GetValidityDays() : (-1), forEncryption, forSigning))
					return context.Source;
			} else if (index > 0) {
				subkey = (PgpSubkey)subkeys.PeekItem(index - 1);
				if (!(subkey.HasEncryptionUsage() || (!CanUse(subkey.GetSubkeyVersion(), (subkey.HasFlag()) ? subkey.GetSubkeyFlags() : (-1), forEncryption, forSigning))))
					return subkey.GetBinding();
			}
			return (PublicKeyPacket)null;
		}
		/// <summary>
		/// Throws 139 when the ring counts as revoked at time p. With an active revocation and p of
		/// 0, it always throws. With a nonzero p it only tolerates states 1 and 3, and then only
		/// when IsRevokedAfter(p) holds.
		/// </summary>
		private void CheckRevoked(long p) {
			if (!HasRevocationCert())
				return ;
			Int32 state = GetRevocationState();
			bool revoked = false;
			if ((p != 0) && ((state == 1) || (state == 3))) {
				PgpRevocation revocation = (PgpRevocation)revocations.PeekItem(FindRevocationIndex());
				revoked = !revocation.IsRevokedAfter(p);
			} else
				revoked = true;
			if (revoked)
				throw new OpmlException(139, "The key is revoked.");
		}
		/// <summary>
		/// Signs p's binding packet with a type 24 signature that carries the flags, hash and
		/// expiration, attaches the signature to the subkey, then adds the subkey to the ring.
		/// </summary>
		private void AddSubkey(PgpSubkey p, SecretKeyPacket signer, string password, Int32 keyFlags, byte hashAlgorithm, Int32 expiration) {
			SignaturePacket signature;
			signature = new SignaturePacket();
			signature.SetSignatureType(24);
			signature.AddDefaultSubpackets(24);
			signature.SetKeyFlags(keyFlags);
			signature.EnsureAvailable((Int32)hashAlgorithm);
			signature.SetKeyExpirationTime(expiration);
			signature.SetPublicKeyAlgorithm(((PublicKeyPacket)signer).GetAlgorithm());
			signature.SignWithSigner(signer, password, (OpenPgpPacket)p.GetBinding());
			p.AddKeyPacket(signature);
			EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)subkeys, p, 335, 'ř');
		}
		/// <summary>
		/// p true forces a rebuild. Both buffers are cleared first, so an empty user id list leaves
		/// them empty, and a single entry fills only the primary text.
		/// </summary>
		private void BuildUserIdSummary(bool p) {
			if ((!p) && (primaryUserId.Q() > 0))
				return ;
			primaryUserId.l();
			otherUserIds.l();
			if (base.Entries.GetCount() <= 0)
				return ;
			PgpKey key = null;
			if (base.Entries.GetCount() == 1) {
				key = (PgpKey)base.Entries.PeekItem(0);
				primaryUserId.x(key.GetPassword());
				return ;
			}
			PgpKey primary = null;
			// The scan starts at index 0 and keeps replacing the candidate whenever IsSameKey
			// holds against it.
			for (int i = 0; i < base.Entries.GetCount(); i++) {
				key = (PgpKey)base.Entries.PeekItem(i);
				if ((primary == null) || (key.IsSameKey(primary)))
					primary = key;
			}
			if (primary == null)
				return ;
			primaryUserId.x(primary.GetPassword());
			// The primary entry is skipped by reference, so an entry whose text equals the
			// primary's still appears among the other ids.
			for (int i = 0; i < base.Entries.GetCount(); i++) {
				key = (PgpKey)base.Entries.PeekItem(i);
				if (((object)key) == ((object)primary))
					continue;
				if (otherUserIds.Q() > 0)
					otherUserIds.l(", ");
				otherUserIds.l(key.GetPassword());
			}
		}
		/// <summary>
		/// Returns the first user id index that matches p through hl. When isEmail holds, a user id
		/// also matches if its text gives a positive hi for p wrapped in angle brackets. A p that
		/// Uc flags returns -1.
		/// </summary>
		private int FindUserIdIndex(string p) {
			if (CryptoHelper4.Uc(p))
				return -1;
			ByteBuffer3 bracketed = new ByteBuffer3();
			bracketed.Y('<');
			bracketed.l(p);
			bracketed.Y('>');
			ByteBuffer3 buffer = new ByteBuffer3();
			buffer.x(p);
			bool isEmail = (buffer.hi("@") > 0);
			for (int i = 0; i < base.Entries.GetCount(); i++) {
				PgpKey key = (PgpKey)base.Entries.PeekItem(i);
				buffer.x(key.GetPassword());
				if (buffer.hl(p))
					return i;
				if (isEmail && (buffer.hi(bracketed.o()) > 0))
					return i;
			}
			return -1;
		}
		/// <summary>
		/// The primary matches on either its WriteKeyIdentity text or its WriteRevokerInfo text and
		/// gives 0. Subkey i matches on its fingerprint string or its name and gives i + 1; for
		/// example the second subkey gives 2.
		/// </summary>
		private int FindKeyIndex(string p) {
			if (CryptoHelper4.Uc(p))
				return -1;
			ByteBuffer3 identity = new ByteBuffer3();
			WriteKeyIdentity(identity);
			ByteBuffer3 keyId = new ByteBuffer3();
			WriteRevokerInfo(keyId);
			if (identity.z(p) || keyId.z(p))
				return 0;
			for (int i = 0; i < subkeys.GetCount(); i++) {
				PgpSubkey subkey = (PgpSubkey)subkeys.PeekItem(i);
				identity.x(subkey.GetFingerprintString());
				keyId.x(subkey.GetSubkeyName());
				if (identity.z(p) || keyId.z(p))
					return i + 1;
			}
			return -1;
		}
		/// <summary>
		/// Only signature types 24, 25, 40 and 32 are handled, all others are ignored; each one
		/// attaches to the most recently added subkey.
		/// </summary>
		private void AddSubkeySignature(SignaturePacket p) {
			if (!((p.SignatureType() == 24) || (p.SignatureType() == 25) || (p.SignatureType() == 40) || (p.SignatureType() == 32)))
				return ;
			if (context.Source == null)
				throw new OpmlException(119, "Missing Primary key packet.");
			if (subkeys.GetCount() <= 0)
				throw new OpmlException(119, "Missing User Id packet.");
			PgpSubkey subkey = (PgpSubkey)subkeys.PeekItem(subkeys.GetCount() - 1);
			// Types 24 and 25 go through AddKeyPacket, and 40 and 32 through AddSubkeyPacket.
			if ((p.SignatureType() == 24) || (p.SignatureType() == 25))
				subkey.AddKeyPacket(p);
			else
				subkey.AddSubkeyPacket(p);
		}
		/// <summary>
		/// Only signature types 16 to 19 are handled, all others are ignored; each one attaches to
		/// the most recently added user id.
		/// </summary>
		private void AddUserIdSignature(SignaturePacket p) {
			if ((p.SignatureType() < 16) || (p.SignatureType() > 19))
				return ;
			if (context.Source == null)
				throw new OpmlException(119, "Missing Primary key packet.");
			if (base.Entries.GetCount() <= 0)
				throw new OpmlException(119, "Missing User Id packet.");
			PgpKey key = (PgpKey)base.Entries.PeekItem(base.Entries.GetCount() - 1);
			ByteBuffer3 keyId = new ByteBuffer3();
			context.Source.WriteKeyId(keyId);
			// When this ring's key id and the signature agree through z, the signature is stored
			// as the user id's own key packet; otherwise it is added as a further signature.
			if (keyId.z(p.IsComplete(), 8))
				key.SetKeyPacket(p, 0);
			else
				key.AddSubkey(p, 0);
		}
		/// <summary>
		/// Splits the packets into rings with a state machine whose values match the State
		/// constants: 0 start, 1 after the primary, 6 and 5 for rings made only of revocations, 2
		/// and 3 for user ids, 4 for attributes, 5 for subkeys. A case that cannot handle a packet
		/// changes state and does index-- so the next state sees the same packet again. Packets
		/// with tag 12 are skipped.
		/// </summary>
		public static void ParseKeyPackets(byte[] data, Int32 length, EntryList keyRings, bool lenient, StringList errorLog) {
			if ((data == null) || (length <= 0))
				return ;
			EntryList packets = new EntryList();
			PacketFactory.ReadAll(packets, data, length);
			if (packets.GetCount() <= 0)
				return ;
			// Example: tags 6, 2, 13, 2, 14, 2 move through states 0, 1, 1, 2 then 3, 3, 4 then 5,
			// and 5, ending with one ring.
			int state = 0;
			PgpKeyRing ring = null;
			ByteBuffer3 errors = new ByteBuffer3();
			for (int index = 0; index < packets.GetCount(); index++) {
				OpenPgpPacket packet = (OpenPgpPacket)packets.PeekItem(index);
				if (packet.GetTag() == 12)
					continue;
				try {
					switch (state) {
						// Each visit to state 0 closes the previous ring and opens a new one. A
						// key packet (tag 6 or 5) becomes the primary, and a tag 2 packet starts a
						// ring with no primary in state 6.
						case 0 :
							if (ring != null)		{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)keyRings, ring, 43, '='); }
							ring = new PgpKeyRing();
							if ((packet.GetTag() == 6) || (packet.GetTag() == 5)) {
								OpenPgpPacket keyPacket = null;
								if (packet.GetTag() == 6)
									keyPacket = new PublicKeyPacket();
								else
									keyPacket = new SecretKeyPacket();
								ring.context.Source = (PublicKeyPacket)keyPacket;
								ring.context.Source.Append(packet.GetRoot(), packet.GetLength());
								state = 1;
								break;
							}
							if (packet.GetTag() == 2) {
								state = 6;
								index--;
							} else {
								errors.x("Invalid key data. Unexpected packet type.");
								if (lenient)
									break;
								throw new OpmlException(117, errors.o());
							}
							break;
						// Signatures directly after the primary, or at the start of a
						// revocation-only ring, become revocation entries. A ring in state 6 moves
						// to subkey handling (state 5) after its first signature.
						case 1 :
						case 6 :
							if (packet.GetTag() == 2) {
								PgpRevocation revocation = new PgpRevocation();
								revocation.SetRevocation(ring.context.Source, (SignaturePacket)packet);
								EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)ring.revocations, revocation, 936, 'ξ');
								if (state == 6)
									state = 5;
							} else {
								state = 2;
								index--;
							}
							break;
						// A tag 13 packet opens a user id entry. Signatures in state 3 attach to
						// the latest user id. Any other packet is an error in state 2, since at
						// least one user id must come first, and in state 3 it hands over to the
						// attribute state.
						case 2 :
						case 3 :
							if (packet.GetTag() == 13) {
								PgpKey key = new PgpKey();
								key.CopyPackets((UserIdPacket)packet);
								EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)((KeyBase)ring).Entries, key, 937, 'ο');
								state = 3;
							} else if ((state != 2) && (packet.GetTag() == 2))
								ring.AddUserIdSignature((SignaturePacket)packet);
							else {
								if (state == 2) {
									errors.x("Invalid key data. Expected User Id packet.");
									if (lenient)
										break;
									throw new OpmlException(117, errors.o());
								}
								state = 4;
								index--;
							}
							break;
						// Tag 17 packets open attribute entries and signatures attach to the
						// latest one. A user id returns to state 3, and anything else moves on to
						// the subkey state.
						case 4 :
							if (packet.GetTag() == 17) {
								PgpUserAttributes attributes = new PgpUserAttributes();
								attributes.CopyAttributes((DsaKeyPacket)packet);
								EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)ring.context.Target, attributes, 696, 'ʮ');
							} else if (packet.GetTag() == 2) {
								PgpUserAttributes attributes = (PgpUserAttributes)ring.context.Target.PeekItem(ring.context.Target.GetCount() - 1);
								attributes.AddSubpacket((SignaturePacket)packet);
							} else if (packet.GetTag() == 13) {
								state = 3;
								index--;
							} else {
								state = 5;
								index--;
							}
							break;
						// Tags 14 and 7 open subkey entries and signatures attach to the latest
						// subkey. Any other packet ends this ring and is seen again by state 0.
						case 5 :
							if ((packet.GetTag() == 14) || (packet.GetTag() == 7)) {
								PgpSubkey subkey = new PgpSubkey();
								subkey.SetBinding((PublicKeyPacket)packet);
								EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)ring.subkeys, subkey, 423, 'Ʊ');
							} else if (packet.GetTag() == 2)
								ring.AddSubkeySignature((SignaturePacket)packet);
							else {
								state = 0;
								index--;
							}
							break;
					} // switch
				} catch (OpmlException ex) {
					// In lenient mode the exception text is collected instead of stopping the
					// parse.
					if (!lenient)
						throw;
					errors.l(ex.FormatMessage());
				}
				// After an error in lenient mode, packets are skipped up to the next key packet
				// (tag 6 or 5). The index-- makes the loop's increment land on that packet. The
				// broken ring is reported and dropped only when such a packet was found, and
				// parsing then restarts in state 0.
				if ((lenient) && (errors.Q() > 0)) {
					for (index++; (index < packets.GetCount()); index++) {
						packet = (OpenPgpPacket)packets.PeekItem(index);
						if ((packet.GetTag() == 6) || (packet.GetTag() == 5)) {
							index--;
							break;
						}
					}
					if (index != packets.GetCount()) {
						ReportLoadError(ring, errors.o(), errorLog);
						if (ring != null)
							ring = null;
					}
					state = 0;
					errors.l();
				}
			}
			// The last ring is kept only once it reached the user id stage or beyond (state 2 or
			// higher); otherwise it is reported in lenient mode or rejected with 117.
			if ((ring != null) && (state >= 2))
				keyRings.Add(ring);
			else {
				if (lenient)
					ReportLoadError(ring, "Invalid key data.", errorLog);
				else
					throw new OpmlException(117, "Invalid key data.");
			}
		}
		/// <summary>
		/// Writes one ring with validation on, so a ring without a primary or without user ids
		/// throws 118 before anything is written.
		/// </summary>
		public static void WriteKeyBlock(PgpKeyRing p, ByteBuffer3 r) {
			EntryList packets = new EntryList();
			CollectKeyPackets(p, true, packets);
			PacketFactory.WriteAll(packets, r);
		}
		/// <summary>
		/// All rings are collected into one packet list before a single WriteAll; a null or empty
		/// list writes nothing.
		/// </summary>
		public static void WriteKeyRingList(EntryList p, ByteBuffer3 q) {
			if ((p == null) || (p.GetCount() <= 0))
				return ;
			EntryList packets = new EntryList();
			for (int i = 0; i < p.GetCount(); i++)
				CollectKeyPackets((PgpKeyRing)p.PeekItem(i), true, packets);
			PacketFactory.WriteAll(packets, q);
		}
		/// <summary>
		/// Packet order: the primary, then all revocations, then each user id followed by its
		/// signatures, then each attribute with its subpackets, then each subkey followed by its
		/// packets. ParseKeyPackets reads groups back in this order.
		/// </summary>
		public static void CollectKeyPackets(PgpKeyRing p, bool validate, EntryList r) {
			int i;
			if ((validate) && (p.context.Source == null))
				throw new OpmlException(118, "Invalid key structure. Key must has primary key packet.");
			{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)r, p.context.Source, 925, '\u038B'); }
			for (i = 0; i < p.revocations.GetCount(); i++)
				{ EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)r, ((PgpRevocation)p.revocations.PeekItem(i)).GetRevocationPacket(), 997, 'ϳ'); }
			if ((validate) && (((KeyBase) p).Entries.GetCount() <= 0))
				throw new OpmlException(118, "Invalid key structure. Key must has one user id packet at least.");
			for (i = 0; i < ((KeyBase) p).Entries.GetCount(); i++) {
				PgpKey key = (PgpKey)((KeyBase) p).Entries.PeekItem(i);
				EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)r, key.GetPackets(), 791, '\u0301');
				key.CollectSubkeys(r);
			}
			for (i = 0; i < p.context.Target.GetCount(); i++) {
				PgpUserAttributes attributes = (PgpUserAttributes)p.context.Target.PeekItem(i);
				EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)r, attributes.GetAttributes(), 902, 'ΐ');
				attributes.CopySubpackets(r);
			}
			for (i = 0; i < p.subkeys.GetCount(); i++) {
				PgpSubkey subkey = (PgpSubkey)p.subkeys.PeekItem(i);
				EvdeFen.Functions.SIGN.AddToList<ArrayList, Object>((ArrayList)r, subkey.GetBinding(), 656, 'ʆ');
				subkey.CopySubkeys(r);
			}
		}
		/// <summary>
		/// Generates the primary as a secret key of the requested algorithm and size, sets the
		/// cipher and version (3 if legacy, else 4), and gives a legacy key its expiry in days. The
		/// key is encrypted with password before any signing, and the same password then unlocks it
		/// for the self-signatures.
		/// </summary>
		public static PgpKeyRing CreateKey(string userId, string password, Int32 keyFlags, byte hashAlgorithm, byte cipherAlgorithm, byte algorithm, Int32 keySize, Int32 subkeySize, Int32 expiration, bool legacy) {
			PgpKeyRing ring = new PgpKeyRing();
			ring.context.Source = new SecretKeyPacket();
			object parameters = null;
			parameters = CryptoHelper4.a((int)algorithm, keySize);
			((SecretKeyPacket)ring.context.Source).SetPublicKeyParameters(parameters);
			((SecretKeyPacket)ring.context.Source).SetSymmetricAlgorithmId((int)cipherAlgorithm);
			ring.context.Source.SetVersion(legacy ? 3 : 4);
			if (legacy)
				((SecretKeyPacket)ring.context.Source).SetExpireDays(CryptoHelper4.w(expiration));
			((SecretKeyPacket)ring.context.Source).Encrypt(password);
			// Algorithm 17 with encryption flags gets a separate algorithm 16 subkey. The user id
			// keeps the flags without 0x0c and the subkey gets only the 0x0c bits; for example
			// keyFlags 0x0F gives 0x03 and 0x0C. Flags of 0x0C alone leave 0 for the user id, and
			// AddUserId then throws 508 because 0x02 is missing.
			if ((algorithm == 17) && ((keyFlags & 0x04) != 0 || (keyFlags & 0x08) != 0)) {
				ring.AddUserId(userId, (SecretKeyPacket)ring.context.Source, password, (keyFlags & ~0x0c), hashAlgorithm, expiration);
				SecretSubkeyPacket subkeyPacket = new SecretSubkeyPacket();
				PgpSubkey subkey = new PgpSubkey();
				parameters = CryptoHelper4.a(16, subkeySize);
				subkeyPacket.SetPublicKeyParameters(parameters);
				subkeyPacket.SetAlgorithm(16);
				subkeyPacket.Encrypt(password);
				subkey.SetBinding(subkeyPacket);
				ring.AddSubkey(subkey, (SecretKeyPacket)ring.context.Source, password, (keyFlags & 0x0c), hashAlgorithm, expiration);
			} else {
				// In every other case the user id carries all the flags, so keyFlags must include
				// 0x02.
				ring.AddUserId(userId, (SecretKeyPacket)ring.context.Source, password, keyFlags, hashAlgorithm, expiration);
			}
			return ring;
		}

		/// <summary>
		/// Adds "Failed to load key. " plus q to the log, and appends " Key Id: " with the id when
		/// the ring has a primary and WriteRevokerInfo succeeds; a failure there only drops the id.
		/// </summary>
		private static void ReportLoadError(PgpKeyRing p, string q, StringList r) {
			ByteBuffer3 keyId = new ByteBuffer3();
			ByteBuffer3 message = new ByteBuffer3();
			if ((p != null) && (!p.HasNoPrimaryKey())) {
				try {
					p.WriteRevokerInfo(keyId);
				} catch (Exception) {}
			}
			message.x("Failed to load key. ");
			message.l(q);
			if (keyId.Q() > 0) {
				message.l(" Key Id: ");
				message.h(keyId.o(), keyId.Q());
			}
			r.F(message.o(), message.Q());
		}
	} // class PgpKeyRing
} // namespace Asn1Codec
