/*
 * Models one OpenPGP-style key as a primary key packet plus lists of revocation certificates, user
 * id entries with their signatures, user attributes and subkeys. ReadKeys turns a decoded packet
 * stream into PgpKey objects with a small state machine, and CollectPackets flattens a key back
 * into packets in the same order for encoding. Signing, encryption and certification methods first
 * call CheckNotRevoked, then FindKey to choose a usable primary key or subkey, and then build
 * SignaturePacket objects that are stored in the lists. primaryUserId and otherUserIds cache
 * display strings that BuildUserIdStrings fills on demand. Many accessors read primaryKey and user
 * id entry 0 without checking them, so they expect a key that has been fully loaded or created.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec {
	internal sealed class PgpKey : ConnectionBase {
		/// <summary>
		/// Parser states for ReadKeys. Their numeric order matters: after the loop a key is kept
		/// only when state is StateUserId or higher, which also covers StateSubkeys and
		/// StateRevocation.
		/// </summary>
		private const int StateStart = 0;
		private const int StatePrimaryKey = 1;
		private const int StateUserId = 2;
		private const int StateUserIdSignatures = 3;
		private const int StateUserAttributes = 4;
		private const int StateSubkeys = 5;
		private const int StateRevocation = 6;
		/// <summary>
		/// Null until ReadKeys, CreateKey or CopyTo sets it. It holds a SecretKeyPacket when the
		/// source packet had tag 5, which is what HasSecretKey checks before the casts to
		/// SecretKeyPacket.
		/// </summary>
		private PublicKeyPacket primaryKey;
		/// <summary>
		/// Subkeys in load order. FindSubkeyIndex numbers them from 1 because index 0 stands for
		/// the primary key.
		/// </summary>
		private NamespaceList subkeys;
		private NamespaceList userIds;
		/// <summary>
		/// Holds every certificate read right after the primary key or added by RevokeSubkey,
		/// AddRevoker or ImportRevocations. Only entries with a revocation code count as
		/// revocations of this key.
		/// </summary>
		private NamespaceList revocations;
		private NamespaceList userAttributes;
		/// <summary>
		/// Cache built by BuildUserIdStrings. An empty buffer means the cache has not been built
		/// yet.
		/// </summary>
		private ByteBuffer2 primaryUserId;
		private ByteBuffer2 otherUserIds;
		public PgpKey() {
			subkeys = new NamespaceList();
			userIds = new NamespaceList();
			revocations = new NamespaceList();
			userAttributes = new NamespaceList();
			primaryUserId = new ByteBuffer2();
			otherUserIds = new ByteBuffer2();
			primaryKey = null;
		}
		public bool HasSecretKey() {
			// Tag 5 is the packet tag ReadKeys maps to SecretKeyPacket. Every method that casts
			// primaryKey to SecretKeyPacket checks this first.
			return primaryKey != null && primaryKey.GetTag2() == 5;
		}
		public bool IsPrimaryMissing() {
			return primaryKey == null;
		}
		public bool IsRevocationOnly() {
			// True for the key ReadKeys builds when a stream starts with a signature packet
			// instead of a key packet: there is no primary key, only a certificate that carries a
			// revocation code.
			return primaryKey == null && FindRevocationIndex() >= 0;
		}
		public void WriteCreationDate(ByteBuffer2 output) {
			// Requires primaryKey. Formats its GetOsMajor value with a day-month-year time
			// pattern.
			CryptoHelper.Dw(primaryKey.GetOsMajor(), "dd-MMM-yyyy HH:mm:ss", output);
		}
		public void WriteKeyId(ByteBuffer2 output) {
			// Only GetCritical values 4 and 3 are handled. For 4 the first argument comes from
			// user id entry 0, so userIds must not be empty. For 3 it is derived from the primary
			// key's expire days, and any other value throws.
			if (primaryKey.GetCritical() == 4) {
				PgpKey2 userId = (PgpKey2)userIds.GetItemAt(0);
				CryptoHelper.Dq(userId.GetPacketCount(), primaryKey.GetOsMajor(), output);
			} else if (primaryKey.GetCritical() == 3) {
				CryptoHelper.Dq(CryptoHelper.W(primaryKey.GetExpireDays()), primaryKey.GetOsMajor(), output);
			} else {
				throw new PgpException(508, "Unknown version, should not happen!");
			}
		}
		/// <summary>
		/// FindSubkeyIndex matches key ids against this text. A revocation-only key has no primary
		/// packet to fingerprint, so the certificate's id string is written instead.
		/// </summary>
		public void WriteKeyDetails(ByteBuffer2 output) {
			ByteBuffer2 fingerprint = new ByteBuffer2();
			if (IsRevocationOnly()) {
				WriteRevocationInfo(output);
			} else {
				primaryKey.ComputeFingerprint(fingerprint);
				CryptoHelper.Dk(fingerprint.j(), fingerprint.S(), output);
			}
		}
		/// <summary>
		/// Like WriteKeyDetails, but for a normal key it writes the primary key's short id rather
		/// than its fingerprint. FindSubkeyIndex tries both forms.
		/// </summary>
		public void WriteRevocationInfo(ByteBuffer2 output) {
			ByteBuffer2 keyId = new ByteBuffer2();
			if (IsRevocationOnly()) {
				KeyCertificate revocation = (KeyCertificate)revocations.GetItemAt(FindRevocationIndex());
				output.i(revocation.GetUserIdString());
			} else {
				primaryKey.WriteKeyId(keyId);
				CryptoHelper.Dk(keyId.j(), keyId.S(), output);
			}
		}
		public void AppendOtherUserIds(ByteBuffer2 output) {
			// Passing false reuses the cached strings whenever primaryUserId is already filled.
			// AddCertification forces a rebuild after it adds an entry.
			BuildUserIdStrings(false);
			output.m(otherUserIds.Q(), otherUserIds.S());
		}
		public string GetKeyDescription() {
			// Only versions above 3 report the key's own algorithm. Older keys always get the
			// description for code 255.
			if (primaryKey.GetCritical() > 3) {
				return CryptoHelper.qE(primaryKey.GetAlgorithm());
			}
			return CryptoHelper.qE(255);
		}
		public int GetKeyVersion() {
			return primaryKey.GetTag2();
		}
		public int GetKeyBits() {
			// Converts the byte length to bits, e.g. 256 bytes gives 2048.
			return primaryKey.GetSubgroupQLength() * 8;
		}
		/// <summary>
		/// ORs the flags of user id entry 0 with those of every subkey. For example, 0x03 on the
		/// primary and 0x0C on one subkey give 0x0F. AddCertification passes this value on, and
		/// AddUserIdEntry requires bit 2 to be set in it.
		/// </summary>
		public int GetCombinedKeyFlags() {
			PgpKey2 userId = (PgpKey2)userIds.GetItemAt(0);
			int flags = userId.GetCreationTime();
			for (int i = 0; i < subkeys.ItemCount(); i++) {
				PgpSubKey subkey = (PgpSubKey)subkeys.GetItemAt(i);
				flags |= subkey.GetKeyLength();
			}
			return flags;
		}
		public int GetPrimaryUserIdLevel() {
			PgpKey2 userId = (PgpKey2)userIds.GetItemAt(0);
			return userId.GetValidity();
		}
		public void AppendPrimaryUserId(ByteBuffer2 output) {
			BuildUserIdStrings(false);
			output.m(primaryUserId.Q(), primaryUserId.S());
		}
		public void WritePrimaryUserId(ByteBuffer2 output) {
			PgpKey2 userId = (PgpKey2)userIds.GetItemAt(0);
			userId.WriteKeyPacket(output);
		}
		public void WritePrimaryUserIdData(ByteBuffer2 output) {
			PgpKey2 userId = (PgpKey2)userIds.GetItemAt(0);
			userId.WriteUserPacket(output);
		}
		public void WriteUserIdSignature(ByteBuffer2 output) {
			PgpKey2 userId = (PgpKey2)userIds.GetItemAt(0);
			userId.WriteTrustPacket(output);
		}
		/// <summary>
		/// Skips the certificates that carry a revocation code and lists the rest, separated by ",
		/// ". Because the separator is added whenever output is not empty, any text already in
		/// output is followed by ", " before the first item.
		/// </summary>
		public void WriteRevocationList(ByteBuffer2 output) {
			ByteBuffer2 revoker = new ByteBuffer2();
			for (int i = 0; i < revocations.ItemCount(); i++) {
				KeyCertificate revocation = (KeyCertificate)revocations.GetItemAt(i);
				if (revocation.HasRevocationCode()) {
					continue;
				}
				if (output.S() > 0) {
					output.O(", ");
				}
				revoker.i(revocation.GetOsMajor());
				CryptoHelper.r(revoker);
				output.O(revoker.Q());
			}
		}
		public bool HasOwnRevocation() {
			return FindRevocationIndex() >= 0;
		}
		/// <summary>
		/// Returns 0 when the key has no own revocation. Otherwise it returns the first
		/// revocation's trust level, which CheckNotRevoked compares against 1 and 3.
		/// </summary>
		public int GetRevocationCode() {
			if (!HasOwnRevocation()) {
				return 0;
			}
			KeyCertificate revocation = (KeyCertificate)revocations.GetItemAt(FindRevocationIndex());
			return revocation.GetTrustLevel();
		}
		public void WriteRevocationReason(ByteBuffer2 output) {
			output.K();
			if (HasOwnRevocation()) {
				KeyCertificate revocation = (KeyCertificate)revocations.GetItemAt(FindRevocationIndex());
				revocation.WriteKeyData(output);
			}
		}
		/// <summary>
		/// These getters return the live lists, not copies. MergeFrom clears and refills another
		/// key's revocation list through GetRevocationList.
		/// </summary>
		public NamespaceList GetSubkeyList() {
			return subkeys;
		}
		public NamespaceList GetUserIdList() {
			return userIds;
		}
		public NamespaceList GetRevocationList() {
			return revocations;
		}
		/// <summary>
		/// The copy's primary is always created as a PublicKeyPacket, whatever the source's type.
		/// Entries are appended to the target's lists without clearing them first. Failures while
		/// cloning the lists are rethrown as PgpException, but failures while copying the primary
		/// key are not.
		/// </summary>
		public void CopyTo(PgpKey target) {
			target.primaryKey = new PublicKeyPacket();
			target.primaryKey.Append(primaryKey.GetDnTag(), primaryKey.GetHeaderLength());
			try {
				for (int i = 0; i < subkeys.ItemCount(); i++) {
					PgpSubKey subkey = (PgpSubKey)subkeys.GetItemAt(i);
					PgpSubKey copy = new PgpSubKey();
					subkey.CopyStateTo(copy, true);
					target.subkeys.Add(copy);
				}
				for (int i = 0; i < userIds.ItemCount(); i++) {
					target.userIds.Add(((PgpKey2)userIds.GetItemAt(i)).Clone());
				}
				for (int i = 0; i < revocations.ItemCount(); i++) {
					target.revocations.Add(((KeyCertificate)revocations.GetItemAt(i)).Clone());
				}
				for (int i = 0; i < userAttributes.ItemCount(); i++) {
					target.userAttributes.Add(((KeyRing2)userAttributes.GetItemAt(i)).Clone());
				}
			} catch (Exception ex) {
				throw new PgpException(ex);
			}
		}
		public bool HasUserId(string userId) {
			return FindUserIdIndex(userId) > -1;
		}
		public bool HasSubkey(string keyId) {
			return FindSubkeyIndex(keyId) > -1;
		}
		public void SetPassphrase(string passphrase) {
			if (!HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
			secretKey.Decrypt(passphrase);
		}
		/// <summary>
		/// Encrypt runs only after Decrypt with the old passphrase has returned.
		/// </summary>
		public void SetPassphraseWithHint(string oldPassphrase, string newPassphrase) {
			if (!HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
			secretKey.Decrypt(oldPassphrase);
			secretKey.Encrypt(newPassphrase);
		}
		/// <summary>
		/// Adds userId as a new entry, self-signed by the signer's primary key. The entry gets this
		/// key's combined flags and takes its expiration value from user id entry 0. The cache is
		/// then rebuilt by force so that the new entry shows up in the strings.
		/// </summary>
		public void AddCertification(PgpKey signer, string passphrase, byte hashAlgorithm, string userId) {
			if (signer == null || !signer.HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			PgpKey2 firstUserId = (PgpKey2)userIds.GetItemAt(0);
			AddUserIdEntry(userId, (SecretKeyPacket)signer.primaryKey, passphrase, GetCombinedKeyFlags(), hashAlgorithm, firstUserId.GetPacketCount());
			BuildUserIdStrings(true);
		}
		/// <summary>
		/// The signer must have no own revocation at all, because 0 disables the time test in
		/// CheckNotRevoked. One signing key is chosen through FindKey("*") and applied to every
		/// user id and every subkey.
		/// </summary>
		public void SignKey(PgpKey signer, string passphrase, int level) {
			if (signer == null || !signer.HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			signer.CheckNotRevoked(0L);
			SecretKeyPacket signingKey = (SecretKeyPacket)signer.FindKey("*", false, true);
			if (signingKey == null) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			for (int i = 0; i < userIds.ItemCount(); i++) {
				PgpKey2 userId = (PgpKey2)userIds.GetItemAt(i);
				userId.AddUserId(signingKey, passphrase, level);
			}
			for (int i = 0; i < subkeys.ItemCount(); i++) {
				PgpSubKey subkey = (PgpSubKey)subkeys.GetItemAt(i);
				subkey.AddSignature(signingKey, passphrase, level);
			}
		}
		/// <summary>
		/// Fills only the one-pass header and signs nothing. The key id and algorithm come from the
		/// key FindKey selects, which may be a subkey rather than the primary key.
		/// </summary>
		public void WriteSecretKeyPacket(byte hashAlgorithm, OnePassSignaturePacket onePass) {
			if (!HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			CheckNotRevoked(0L);
			SecretKeyPacket signingKey = (SecretKeyPacket)FindKey("*", false, true);
			if (signingKey == null) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			ByteBuffer2 keyId = new ByteBuffer2();
			onePass.SetTag(hashAlgorithm);
			onePass.SetPublicKeyAlgorithm(((PublicKeyPacket)signingKey).GetAlgorithm());
			onePass.SetSignatureType(0);
			signingKey.WriteKeyId(keyId);
			onePass.SetKeyId(keyId.j(), keyId.S());
		}
		/// <summary>
		/// Same checks and key choice as WriteSecretKeyPacket. The signature type and subpackets
		/// are set before SignWithHash runs over the supplied hash.
		/// </summary>
		public void SignHash(HashAlgorithm hash, byte hashAlgorithm, string passphrase, SignaturePacket signature) {
			if (!HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			CheckNotRevoked(0L);
			SecretKeyPacket signingKey = (SecretKeyPacket)FindKey("*", false, true);
			if (signingKey == null) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			signature.SetSignatureType(0);
			signature.BuildSubpackets(0);
			signature.SetHashAlgorithm(hashAlgorithm);
			signature.SetPublicKeyAlgorithm(((PublicKeyPacket)signingKey).GetAlgorithm());
			signature.SignWithHash(signingKey, passphrase, hash);
		}
		/// <summary>
		/// Passes the signature's creation time, so a revocation with code 1 or 3 only blocks
		/// verification when that certificate is not expired at that time. Any other revocation
		/// code always blocks.
		/// </summary>
		public bool VerifySignature(SignaturePacket signature, string keyId, HashAlgorithm hash) {
			CheckNotRevoked(signature.CreationTime());
			PublicKeyPacket key = FindKey(keyId, false, true);
			if (key == null) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			return signature.VerifyWithHash(key, hash);
		}
		/// <summary>
		/// Picks the first encryption-capable key. The session key packet gets that key's id and
		/// algorithm before the session key is encrypted, and cryptographic failures become
		/// PgpException 123.
		/// </summary>
		public void EncryptSecretKey(PublicKeyEncryptedSessionKeyPacket sessionKey) {
			CheckNotRevoked(0L);
			PublicKeyPacket key = FindKey("*", true, false);
			if (key == null) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			ByteBuffer2 keyId = new ByteBuffer2();
			key.WriteKeyId(keyId);
			sessionKey.SetKeyId(keyId.j(), keyId.S());
			sessionKey.SetPublicKeyAlgorithm(key.GetAlgorithm());
			try {
				object parameters = key.GetPublicKeyParameters();
				sessionKey.EncryptSessionKey(parameters);
			} catch (CryptographicException ex) {
				throw new PgpException(ex, 123, "Cannot encrypt secret key.");
			}
		}
		public void DecryptSecretKey(PublicKeyEncryptedSessionKeyPacket sessionKey, string passphrase) {
			if (!HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			ByteBuffer2 keyId = new ByteBuffer2();
			// The session key packet's GetNetVersion bytes, with length 8, are written into keyId.
			// That text is then looked up with FindKey, so the secret key or subkey that matches
			// the recipient id is used.
			CryptoHelper.Dk(sessionKey.GetNetVersion(), 8, keyId);
			CheckNotRevoked(0L);
			SecretKeyPacket key = (SecretKeyPacket)FindKey(keyId.Q(), true, false);
			if (key == null) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			try {
				object parameters = key.GetKeyParameters(passphrase);
				sessionKey.DecryptSessionKey(parameters);
			} catch (CryptographicException ex) {
				throw new PgpException(ex, 130, "Cannot decrypt secret key.");
			}
		}
		/// <summary>
		/// "*" certifies every user id. Any other value must match one entry through
		/// FindUserIdIndex, giving the range [start, start+1). Each selected entry gets its own
		/// type 16 signature from the signer's chosen signing key, stored with AddPacket(..., 2).
		/// </summary>
		public void CertifyUserIds(PgpKey signer, string passphrase, byte hashAlgorithm, string userId) {
			if (signer == null || !signer.HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			signer.CheckNotRevoked(0L);
			int start = 0;
			int end = 0;
			ByteBuffer2 target = new ByteBuffer2();
			target.i(userId);
			if (target.jj("*")) {
				start = 0;
				end = userIds.ItemCount();
			} else {
				start = FindUserIdIndex(userId);
				if (start <= -1) {
					throw new PgpException(508, "No user id, should not happen!");
				}
				end = start + 1;
			}
			signer.CheckNotRevoked(0L);
			SecretKeyPacket signingKey = (SecretKeyPacket)signer.FindKey("*", false, true);
			if (signingKey == null) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			for (int i = start; i < end; i++) {
				PgpKey2 entry = (PgpKey2)userIds.GetItemAt(i);
				SignaturePacket certification = new SignaturePacket();
				certification.SetSignatureType(16);
				certification.BuildSubpackets(16);
				certification.SetHashAlgorithm(hashAlgorithm);
				certification.SetPublicKeyAlgorithm(((PublicKeyPacket)signingKey).GetAlgorithm());
				certification.SignWithSigner(signingKey, primaryKey, passphrase, (Packet)entry.GetPublicKey());
				entry.AddPacket(certification, 2);
			}
		}
		/// <summary>
		/// Every failure returns false instead of throwing: a null signature, a revoked signer, an
		/// issuer id that does not match the signer's primary key, or an exception during
		/// verification.
		/// </summary>
		public bool VerifyCertification(PgpKey signer, SignaturePacket signature, Packet target) {
			if (signature == null) {
				return false;
			}
			try {
				signer.CheckNotRevoked(signature.CreationTime());
			} catch (Exception) {
				return false;
			}
			ByteBuffer2 keyId = new ByteBuffer2();
			signer.primaryKey.WriteKeyId(keyId);
			if (!keyId.u(signature.GetNetVersion(), keyId.S())) {
				return false;
			}
			try {
				return signature.VerifyWithSigner(signer.primaryKey, primaryKey, target);
			} catch (Exception) {
				return false;
			}
		}
		/// <summary>
		/// Validates every revocation, then every user id signature, then every subkey signature
		/// against primaryKey, in that order.
		/// </summary>
		public void GetDnTag() {
			for (int i = 0; i < revocations.ItemCount(); i++) {
				KeyCertificate revocation = (KeyCertificate)revocations.GetItemAt(i);
				revocation.ValidateRevocation(primaryKey);
			}
			for (int i = 0; i < userIds.ItemCount(); i++) {
				PgpKey2 userId = (PgpKey2)userIds.GetItemAt(i);
				userId.VerifyUserIdSignature(primaryKey);
			}
			for (int i = 0; i < subkeys.ItemCount(); i++) {
				PgpSubKey subkey = (PgpSubKey)subkeys.GetItemAt(i);
				subkey.VerifySubkeySignature(primaryKey);
			}
		}
		/// <summary>
		/// A key that already has an own revocation cannot be revoked again. The signer may revoke
		/// when keyId is one of the signer's own keys, or otherwise when the signer's id text is
		/// among this key's revokers. FindSubkeyIndex result 0 revokes the primary key with type 32
		/// and stores it in revocations. Result n ≥ 1 revokes subkeys[n-1] with type 40 and
		/// attaches it to that subkey. For example, matching the second subkey gives n = 2.
		/// </summary>
		public void RevokeSubkey(PgpKey signer, string passphrase, string keyId, byte hashAlgorithm, int reasonCode, string reason) {
			if (FindRevocationIndex() >= 0) {
				throw new PgpException(139, "The key is revoked already.");
			}
			signer.CheckNotRevoked(0L);
			if (signer == null || !signer.HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			if (!signer.HasSubkey(keyId)) {
				ByteBuffer2 signerKeyId = new ByteBuffer2();
				signer.WriteKeyDetails(signerKeyId);
				if (!HasRevoker(signerKeyId.Q())) {
					throw new PgpException(140, "The secret key is not revoker of target key.");
				}
			}
			SecretKeyPacket signingKey = (SecretKeyPacket)signer.FindKey("*", false, true);
			if (signingKey == null) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			SignaturePacket revocation = new SignaturePacket();
			int index = FindSubkeyIndex(keyId);
			if (index < 0) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			bool isSubkey = index >= 1;
			revocation.SetSignatureType(isSubkey ? 40 : 32);
			revocation.BuildSubpackets(isSubkey ? 40 : 32);
			revocation.SetHashAlgorithm(hashAlgorithm);
			revocation.SetPublicKeyAlgorithm(((PublicKeyPacket)signingKey).GetAlgorithm());
			revocation.SetRevocationReasonCode(reasonCode);
			revocation.SetRevocationReason(reason);
			Packet target = null;
			if (isSubkey) {
				PgpSubKey subkey = (PgpSubKey)subkeys.GetItemAt(index - 1);
				target = subkey.GetOsMajor();
			} else {
				target = primaryKey;
			}
			revocation.SignWithSigner(signingKey, primaryKey, passphrase, target);
			if (isSubkey) {
				PgpSubKey subkey = (PgpSubKey)subkeys.GetItemAt(index - 1);
				subkey.AddSubkeyPacket(revocation);
			} else {
				KeyCertificate certificate = new KeyCertificate();
				certificate.SetKeyMaterial(signer.primaryKey, revocation);
				certificate.SetState(2);
				revocations.Add(certificate);
			}
		}
		/// <summary>
		/// Accepted for the primary key only when it already has an own revocation, and for a
		/// subkey only when its GetNetVersion is true. A primary revocation whose last certificate
		/// names one of this key's own keys is written alone as a single signature packet. Every
		/// other case encodes the whole key.
		/// </summary>
		public void GenerateRevocation(string keyId, ByteBuffer2 output) {
			int index = FindSubkeyIndex(keyId);
			bool isSubkey = index >= 1;
			PgpSubKey subkey = null;
			if (isSubkey) {
				subkey = (PgpSubKey)subkeys.GetItemAt(index - 1);
			}
			bool valid = index >= 0 && (isSubkey || HasOwnRevocation()) && (!isSubkey || subkey.GetNetVersion());
			if (!valid) {
				throw new PgpException(508, "Cannot generate revocation cert, should not happen!");
			}
			bool exportWholeKey = true;
			if (!isSubkey) {
				KeyCertificate last = (KeyCertificate)revocations.GetItemAt(revocations.ItemCount() - 1);
				exportWholeKey = !HasSubkey(last.GetUserIdString());
			}
			if (exportWholeKey) {
				WriteArmoredKey(this, output);
			} else {
				KeyCertificate last = (KeyCertificate)revocations.GetItemAt(revocations.ItemCount() - 1);
				NamespaceList packets = new NamespaceList();
				packets.Add(last.GetKeyPacket());
				ValueSerializer.EncodeAll(packets, output);
			}
		}
		/// <summary>
		/// Records revokerId as a designated revoker through a type 31 self-signature that holds
		/// the id's fingerprint bytes and is marked non-revocable. It is stored in revocations, and
		/// HasRevoker prevents adding the same revoker twice.
		/// </summary>
		public void AddRevoker(PgpKey signer, string passphrase, byte hashAlgorithm, string revokerId, bool sensitive) {
			if (signer == null || !signer.HasSecretKey()) {
				throw new PgpException(508, "No secret key, should not happen!");
			}
			if (CryptoHelper.qr(revokerId)) {
				throw new PgpException(508, "Revoker is empty, should not happen!");
			}
			if (HasRevoker(revokerId)) {
				throw new PgpException(508, "Revoker already exist, should not happen!");
			}
			signer.CheckNotRevoked(0L);
			SecretKeyPacket signingKey = (SecretKeyPacket)signer.FindKey("*", false, true);
			if (signingKey == null) {
				throw new PgpException(128, CryptoHelper.qW(128));
			}
			SignaturePacket signature = new SignaturePacket();
			ByteBuffer2 revokerFingerprint = new ByteBuffer2();
			CryptoHelper.vM(revokerId, revokerFingerprint);
			signature.SetSignatureType(31);
			signature.BuildSubpackets(31);
			signature.SetHashAlgorithm(hashAlgorithm);
			signature.SetPublicKeyAlgorithm(((PublicKeyPacket)signingKey).GetAlgorithm());
			signature.SetRevocationKey(revokerFingerprint.j(), revokerFingerprint.S());
			signature.SetSensitive(sensitive);
			signature.SetRevocable(false);
			signature.SignWithKey(signingKey, passphrase, primaryKey);
			KeyCertificate certificate = new KeyCertificate();
			certificate.SetKeyMaterial(primaryKey, signature);
			certificate.SetState(2);
			revocations.Add(certificate);
		}
		/// <summary>
		/// Scans every certificate, including real revocations, and compares each one's GetOsMajor
		/// text with revokerId using jF.
		/// </summary>
		public bool HasRevoker(string revokerId) {
			if (CryptoHelper.qr(revokerId)) {
				return false;
			}
			ByteBuffer2 revoker = new ByteBuffer2();
			for (int i = 0; i < revocations.ItemCount(); i++) {
				KeyCertificate revocation = (KeyCertificate)revocations.GetItemAt(i);
				revoker.i(revocation.GetOsMajor());
				if (revoker.jF(revokerId)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Copies the first revocation of a revocation-only source key onto this key. For a secret
		/// key, the certificate is bound to a public copy of the primary key. The certificate is
		/// added before it is filled and validated, so it stays in the list even if
		/// ValidateRevocation throws.
		/// </summary>
		public void ImportRevocations(PgpKey source) {
			int index = source.FindRevocationIndex();
			if (index < 0) {
				throw new PgpException(508, "Not revocation cert key, should not happen!");
			}
			KeyCertificate sourceRevocation = (KeyCertificate)source.revocations.GetItemAt(index);
			KeyCertificate revocation = new KeyCertificate();
			revocations.Add(revocation);
			if (HasSecretKey()) {
				PublicKeyPacket publicKey = new PublicKeyPacket();
				publicKey.Append(primaryKey.GetDnTag(), primaryKey.GetHeaderLength());
				revocation.SetKeyMaterial(publicKey, sourceRevocation.GetKeyPacket());
			} else {
				revocation.SetKeyMaterial(primaryKey, sourceRevocation.GetKeyPacket());
			}
			revocation.ValidateRevocation(primaryKey);
		}
		/// <summary>
		/// Data flows from this key into other's revocation list, which is replaced by the same
		/// certificate objects with no clone. The opposite way, each of this key's subkeys copies
		/// from other's subkey at the same position, so both keys must list their subkeys in the
		/// same order.
		/// </summary>
		public void MergeFrom(PgpKey other) {
			NamespaceList otherRevocations = other.GetRevocationList();
			NamespaceList ownRevocations = revocations;
			otherRevocations.Clear();
			for (int i = 0; i < ownRevocations.ItemCount(); i++) {
				otherRevocations.Add((KeyCertificate)ownRevocations.GetItemAt(i));
			}
			NamespaceList otherSubkeys = other.GetSubkeyList();
			NamespaceList ownSubkeys = subkeys;
			for (int i = 0; i < ownSubkeys.ItemCount(); i++) {
				PgpSubKey subkey = (PgpSubKey)subkeys.GetItemAt(i);
				subkey.CopySubkeysFrom((PgpSubKey)otherSubkeys.GetItemAt(i));
			}
		}
		/// <summary>
		/// Returns the position of the first certificate with a revocation code, or -1.
		/// Certificates without a code, such as revoker entries, are passed over.
		/// </summary>
		private int FindRevocationIndex() {
			for (int i = 0; i < revocations.ItemCount(); i++) {
				KeyCertificate revocation = (KeyCertificate)revocations.GetItemAt(i);
				if (revocation.HasRevocationCode()) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Bit 2 is the signing flag checked by IsKeyUsable, so the flags must allow signing. The
		/// new user id is self-signed with type 19, carries the flags and expiration, is stored
		/// with SetKeyPacket(..., 2) and is appended last.
		/// </summary>
		private void AddUserIdEntry(string userId, SecretKeyPacket signingKey, string passphrase, int keyFlags, byte hashAlgorithm, int expiration) {
			if ((keyFlags & 2) == 0) {
				throw new PgpException(508, "The key cannot be used to signature, should not happen!");
			}
			CheckNotRevoked(0L);
			TextValue userIdPacket = new TextValue();
			userIdPacket.SetText(userId);
			PgpKey2 entry = new PgpKey2();
			entry.SetPublicKey(userIdPacket);
			SignaturePacket signature = new SignaturePacket();
			signature.SetSignatureType(19);
			signature.BuildSubpackets(19);
			signature.SetKeyFlags(keyFlags);
			signature.SetHashAlgorithm(hashAlgorithm);
			signature.SetKeyExpirationTime(expiration);
			signature.SetPublicKeyAlgorithm(((PublicKeyPacket)signingKey).GetAlgorithm());
			signature.SignWithKey(signingKey, passphrase, userIdPacket);
			entry.SetKeyPacket(signature, 2);
			userIds.Add(entry);
		}
		/// <summary>
		/// Positive flags decide: encryption needs bit 4 or 8, and signing needs bit 2. For
		/// example, flags 0x0C refuse signing. Callers pass -1 when no flags are available, and
		/// then only the algorithm decides: 17 or 3 cannot encrypt, and 16 or 2 cannot sign.
		/// </summary>
		private bool IsKeyUsable(int algorithm, int keyFlags, bool forEncryption, bool forSigning) {
			if (keyFlags > 0) {
				if (forEncryption && (keyFlags & 4) == 0 && (keyFlags & 8) == 0) {
					return false;
				}
				if (forSigning && (keyFlags & 2) == 0) {
					return false;
				}
			} else {
				if (forEncryption && (algorithm == 17 || algorithm == 3)) {
					return false;
				}
				if (forSigning && (algorithm == 16 || algorithm == 2)) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// With an empty id or "*", the primary key is tried first and then each subkey in order,
		/// returning the first one that is usable. Subkeys whose GetNetVersion is true are never
		/// chosen. Returns null when nothing fits, and callers turn that into error 128.
		/// </summary>
		private PublicKeyPacket FindKey(string keyId, bool forEncryption, bool forSigning) {
			ByteBuffer2 id = new ByteBuffer2();
			id.i(keyId);
			PgpKey2 firstUserId = null;
			PgpSubKey subkey = null;
			if (id.S() <= 0 || id.jj("*")) {
				firstUserId = (PgpKey2)userIds.GetItemAt(0);
				if (IsKeyUsable(primaryKey.GetAlgorithm(), firstUserId.HasSecretKey() ? firstUserId.GetCreationTime() : -1, forEncryption, forSigning)) {
					return primaryKey;
				}
				for (int i = 0; i < subkeys.ItemCount(); i++) {
					subkey = (PgpSubKey)subkeys.GetItemAt(i);
					if (!subkey.GetNetVersion() && IsKeyUsable(subkey.GetKeyBits(), subkey.IsValid3() ? subkey.GetKeyLength() : -1, forEncryption, forSigning)) {
						return (PublicKeyPacket)subkey.GetOsMajor();
					}
				}
			} else {
				// A matching user id always stands for the primary key. Otherwise FindSubkeyIndex
				// gives 0 for the primary, n for subkeys[n-1], or -1, which leads to null.
				int index = HasUserId(keyId) ? 0 : -1;
				if (index <= -1) {
					index = FindSubkeyIndex(keyId);
				}
				if (index == 0) {
					firstUserId = (PgpKey2)userIds.GetItemAt(0);
					if (IsKeyUsable(primaryKey.GetAlgorithm(), firstUserId.HasSecretKey() ? firstUserId.GetCreationTime() : -1, forEncryption, forSigning)) {
						return primaryKey;
					}
				} else if (index > 0) {
					subkey = (PgpSubKey)subkeys.GetItemAt(index - 1);
					if (!subkey.GetNetVersion() && IsKeyUsable(subkey.GetKeyBits(), subkey.IsValid3() ? subkey.GetKeyLength() : -1, forEncryption, forSigning)) {
						return (PublicKeyPacket)subkey.GetOsMajor();
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Does nothing unless the key has an own revocation. The time 0 means "regardless of time"
		/// and always throws.
		/// </summary>
		private void CheckNotRevoked(long time) {
			if (!HasOwnRevocation()) {
				return;
			}
			int code = GetRevocationCode();
			bool revoked = false;
			// && binds tighter than ||, so this reads time == 0 || (code is neither 1 nor 3). For
			// example, code 2 with any time is revoked, while code 3 with a nonzero time depends
			// on IsExpiredAt.
			if (time == 0L || code != 1 && code != 3) {
				revoked = true;
			} else {
				KeyCertificate revocation = (KeyCertificate)revocations.GetItemAt(FindRevocationIndex());
				revoked = !revocation.IsExpiredAt(time);
			}
			if (revoked) {
				throw new PgpException(139, "The key is revoked.");
			}
		}
		/// <summary>
		/// Signs the subkey with a type 24 binding signature that carries the flags and expiration,
		/// then appends the subkey last.
		/// </summary>
		private void AddSubkey(PgpSubKey subkey, SecretKeyPacket signingKey, string passphrase, int keyFlags, byte hashAlgorithm, int expiration) {
			SignaturePacket binding = new SignaturePacket();
			binding.SetSignatureType(24);
			binding.BuildSubpackets(24);
			binding.SetKeyFlags(keyFlags);
			binding.SetHashAlgorithm(hashAlgorithm);
			binding.SetKeyExpirationTime(expiration);
			binding.SetPublicKeyAlgorithm(((PublicKeyPacket)signingKey).GetAlgorithm());
			binding.SignWithKey(signingKey, passphrase, subkey.GetOsMajor());
			subkey.SetPacket(binding);
			subkeys.Add(subkey);
		}
		/// <summary>
		/// Returns early unless forced or the cache is empty. With one entry only primaryUserId is
		/// filled. With several entries, the first entry becomes the primary and a later entry
		/// replaces it whenever IsSameKey(primary) holds. The others are joined with ", " in list
		/// order.
		/// </summary>
		private void BuildUserIdStrings(bool force) {
			if (!force && primaryUserId.S() > 0) {
				return;
			}
			primaryUserId.K();
			otherUserIds.K();
			if (userIds.ItemCount() <= 0) {
				return;
			}
			PgpKey2 entry = null;
			if (userIds.ItemCount() == 1) {
				entry = (PgpKey2)userIds.GetItemAt(0);
				primaryUserId.i(entry.GetFingerprint());
				return;
			}
			PgpKey2 primary = null;
			// The scan starts at 0, so every entry, including the first, is considered.
			for (int i = 0; i < userIds.ItemCount(); i++) {
				entry = (PgpKey2)userIds.GetItemAt(i);
				if (primary == null || entry.IsSameKey(primary)) {
					primary = entry;
				}
			}
			if (primary == null) {
				return;
			}
			primaryUserId.i(primary.GetFingerprint());
			for (int i = 0; i < userIds.ItemCount(); i++) {
				entry = (PgpKey2)userIds.GetItemAt(i);
				if (object.ReferenceEquals(entry, primary)) {
					continue;
				}
				if (otherUserIds.S() > 0) {
					otherUserIds.O(", ");
				}
				otherUserIds.O(entry.GetFingerprint());
			}
		}
		/// <summary>
		/// An entry matches when jc accepts the input. When the input passes the "@" test, "&lt;" +
		/// userId + "&gt;" is also tried against each entry's text. The first matching index wins.
		/// </summary>
		private int FindUserIdIndex(string userId) {
			if (CryptoHelper.qr(userId)) {
				return -1;
			}
			ByteBuffer2 bracketed = new ByteBuffer2();
			bracketed.P('<');
			bracketed.O(userId);
			bracketed.P('>');
			ByteBuffer2 current = new ByteBuffer2();
			current.i(userId);
			bool isEmail = current.jS("@") > 0;
			for (int i = 0; i < userIds.ItemCount(); i++) {
				PgpKey2 entry = (PgpKey2)userIds.GetItemAt(i);
				current.i(entry.GetFingerprint());
				if (current.jc(userId)) {
					return i;
				}
				if (isEmail && current.jS(bracketed.Q()) > 0) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Returns 0 when the primary key's fingerprint or short id text matches, i+1 for a match
		/// on subkeys[i], and -1 otherwise. For example, a match on the third subkey returns 3.
		/// </summary>
		private int FindSubkeyIndex(string keyId) {
			if (CryptoHelper.qr(keyId)) {
				return -1;
			}
			ByteBuffer2 fingerprint = new ByteBuffer2();
			WriteKeyDetails(fingerprint);
			ByteBuffer2 shortId = new ByteBuffer2();
			WriteRevocationInfo(shortId);
			if (fingerprint.jH(keyId) || shortId.jH(keyId)) {
				return 0;
			}
			for (int i = 0; i < subkeys.ItemCount(); i++) {
				PgpSubKey subkey = (PgpSubKey)subkeys.GetItemAt(i);
				fingerprint.i(subkey.GetUserIdString());
				shortId.i(subkey.GetFingerprintString());
				if (fingerprint.jH(keyId) || shortId.jH(keyId)) {
					return i + 1;
				}
			}
			return -1;
		}
		/// <summary>
		/// Used only while parsing. Types 24 and 25 become the binding of the most recently read
		/// subkey, types 40 and 32 are added to it, and every other type is dropped without error.
		/// </summary>
		private void AddSubkeySignature(SignaturePacket signature) {
			if (signature.SignatureType() != 24 && signature.SignatureType() != 25 && signature.SignatureType() != 40 && signature.SignatureType() != 32) {
				return;
			}
			if (primaryKey == null) {
				throw new PgpException(119, "Missing Primary key packet.");
			}
			if (subkeys.ItemCount() <= 0) {
				throw new PgpException(119, "Missing User Id packet.");
			}
			PgpSubKey subkey = (PgpSubKey)subkeys.GetItemAt(subkeys.ItemCount() - 1);
			if (signature.SignatureType() == 24 || signature.SignatureType() == 25) {
				subkey.SetPacket(signature);
			} else {
				subkey.AddSubkeyPacket(signature);
			}
		}
		/// <summary>
		/// Used only while parsing. Types 16 through 19 attach to the most recently read user id.
		/// When the signature's issuer bytes pass the check against the primary key's 8-byte id, it
		/// is stored with SetKeyPacket, and otherwise it is added with AddPacket.
		/// </summary>
		private void AddUserIdSignature(SignaturePacket signature) {
			if (signature.SignatureType() < 16 || signature.SignatureType() > 19) {
				return;
			}
			if (primaryKey == null) {
				throw new PgpException(119, "Missing Primary key packet.");
			}
			if (userIds.ItemCount() <= 0) {
				throw new PgpException(119, "Missing User Id packet.");
			}
			PgpKey2 entry = (PgpKey2)userIds.GetItemAt(userIds.ItemCount() - 1);
			ByteBuffer2 keyId = new ByteBuffer2();
			primaryKey.WriteKeyId(keyId);
			if (keyId.u(signature.GetNetVersion(), 8)) {
				entry.SetKeyPacket(signature, 0);
			} else {
				entry.AddPacket(signature, 0);
			}
		}
		/// <summary>
		/// Each "i--" makes the loop process the same packet again in the new state. A finished key
		/// is added to keys when the next key starts, and the last key is added after the loop.
		/// </summary>
		public static void ReadKeys(byte[] data, int length, NamespaceList keys, bool skipInvalid, FormVariableList errors) {
			if (data == null || length <= 0) {
				return;
			}
			NamespaceList packets = new NamespaceList();
			ValueSerializer.DecodeAll(packets, data, length);
			if (packets.ItemCount() <= 0) {
				return;
			}
			int state = StateStart;
			PgpKey key = null;
			ByteBuffer2 error = new ByteBuffer2();
			for (int i = 0; i < packets.ItemCount(); i++) {
				Packet packet = (Packet)packets.GetItemAt(i);
				// Tag 12 packets are ignored in every state.
				if (packet.GetTag2() == 12) {
					continue;
				}
				try {
					switch (state) {
					case StateStart:
						if (key != null) {
							keys.Add(key);
						}
						key = new PgpKey();
						if (packet.GetTag2() == 6 || packet.GetTag2() == 5) {
							if (packet.GetTag2() == 6) {
								key.primaryKey = new PublicKeyPacket();
							} else {
								key.primaryKey = new SecretKeyPacket();
							}
							key.primaryKey.Append(packet.GetDnTag(), packet.GetOsMajor());
							state = StatePrimaryKey;
						} else if (packet.GetTag2() == 2) {
							state = StateRevocation;
							i--;
						} else {
							error.i("Invalid key data. Unexpected packet type.");
							if (skipInvalid) {
								// With skipInvalid, this break leaves the message in error, so the
								// recovery block below skips the rest of this key.
								break;
							}
							throw new PgpException(117, error.Q());
						}
						break;
					case StatePrimaryKey:
					case StateRevocation:
						if (packet.GetTag2() == 2) {
							KeyCertificate revocation = new KeyCertificate();
							revocation.SetKeyMaterial(key.primaryKey, (SignaturePacket)packet);
							key.revocations.Add(revocation);
							// In StatePrimaryKey any number of signatures are taken. A
							// revocation-only key takes one and then moves to StateSubkeys, where
							// the next packet that is neither a subkey nor a signature ends that
							// key.
							if (state == StateRevocation) {
								state = StateSubkeys;
							}
						} else {
							state = StateUserId;
							i--;
						}
						break;
					case StateUserId:
					case StateUserIdSignatures:
						if (packet.GetTag2() == 13) {
							PgpKey2 userId = new PgpKey2();
							userId.SetPublicKey((TextValue)packet);
							key.userIds.Add(userId);
							state = StateUserIdSignatures;
						} else if (state != StateUserId && packet.GetTag2() == 2) {
							key.AddUserIdSignature((SignaturePacket)packet);
						} else {
							// A packet that is not a user id right after the primary key's
							// signatures is an error. After at least one user id, it moves parsing
							// on to user attributes.
							if (state == StateUserId) {
								error.i("Invalid key data. Expected User Id packet.");
								if (skipInvalid) {
									break;
								}
								throw new PgpException(117, error.Q());
							}
							state = StateUserAttributes;
							i--;
						}
						break;
					case StateUserAttributes:
						if (packet.GetTag2() == 17) {
							KeyRing2 attribute = new KeyRing2();
							attribute.ImportKey((ControlIndexValue)packet);
							key.userAttributes.Add(attribute);
						} else if (packet.GetTag2() == 2) {
							// A signature here belongs to the user attribute read most recently.
							KeyRing2 attribute = (KeyRing2)key.userAttributes.GetItemAt(key.userAttributes.ItemCount() - 1);
							attribute.AddEntry((SignaturePacket)packet);
						} else if (packet.GetTag2() == 13) {
							state = StateUserIdSignatures;
							i--;
						} else {
							// Any other packet ends the attribute section and is processed again
							// as a possible subkey.
							state = StateSubkeys;
							i--;
						}
						break;
					case StateSubkeys:
						if (packet.GetTag2() == 14 || packet.GetTag2() == 7) {
							PgpSubKey subkey = new PgpSubKey();
							subkey.SetKeyMaterial((PublicKeyPacket)packet);
							key.subkeys.Add(subkey);
						} else if (packet.GetTag2() == 2) {
							key.AddSubkeySignature((SignaturePacket)packet);
						} else {
							// Any other packet ends this key. StateStart adds the key to the list
							// and processes the packet again as the start of the next key.
							state = StateStart;
							i--;
						}
						break;
					}
				} catch (PgpException ex) {
					if (!skipInvalid) {
						throw;
					}
					error.O(ex.C());
				}
				// Recovery skips forward to the next packet with tag 6 or 5. The i-- makes the
				// loop's i++ land on that packet. The error is reported and the key dropped only
				// when such a packet exists. If the end is reached instead, state stays StateStart
				// and the check after the loop reports "Invalid key data."
				if (skipInvalid && error.S() > 0) {
					i++;
					while (i < packets.ItemCount()) {
						packet = (Packet)packets.GetItemAt(i);
						if (packet.GetTag2() == 6 || packet.GetTag2() == 5) {
							i--;
							break;
						}
						i++;
					}
					if (i != packets.ItemCount()) {
						ReportLoadError(key, error.Q(), errors);
						if (key != null) {
							key = null;
						}
					}
					state = StateStart;
					error.K();
				}
			}
			// A key that never reached a user id section, such as a lone primary packet, is either
			// reported or rejected. The same check runs when the stream ends during error
			// recovery.
			if (key != null && state >= StateUserId) {
				keys.Add(key);
			} else if (skipInvalid) {
				ReportLoadError(key, "Invalid key data.", errors);
			} else {
				throw new PgpException(117, "Invalid key data.");
			}
		}
		/// <summary>
		/// Packets are collected with validation, so a key without a primary packet or without a
		/// user id throws error 118.
		/// </summary>
		public static void WriteArmoredKey(PgpKey key, ByteBuffer2 output) {
			NamespaceList packets = new NamespaceList();
			CollectPackets(key, true, packets);
			ValueSerializer.EncodeAll(packets, output);
		}
		public static void WriteArmoredKeyRing(NamespaceList keys, ByteBuffer2 output) {
			if (keys == null || keys.ItemCount() <= 0) {
				return;
			}
			NamespaceList packets = new NamespaceList();
			for (int i = 0; i < keys.ItemCount(); i++) {
				CollectPackets((PgpKey)keys.GetItemAt(i), true, packets);
			}
			ValueSerializer.EncodeAll(packets, output);
		}
		/// <summary>
		/// The order is the primary key, all revocations, each user id followed by its packets,
		/// each attribute followed by its entries, and each subkey followed by its packets. This is
		/// the layout ReadKeys expects. With validate set to false, a null primary key is still
		/// added.
		/// </summary>
		public static void CollectPackets(PgpKey key, bool validate, NamespaceList packets) {
			if (validate && key.primaryKey == null) {
				throw new PgpException(118, "Invalid key structure. Key must has primary key packet.");
			}
			packets.Add(key.primaryKey);
			for (int i = 0; i < key.revocations.ItemCount(); i++) {
				KeyCertificate revocation = (KeyCertificate)key.revocations.GetItemAt(i);
				packets.Add(revocation.GetKeyPacket());
			}
			if (validate && key.userIds.ItemCount() <= 0) {
				throw new PgpException(118, "Invalid key structure. Key must has one user id packet at least.");
			}
			for (int i = 0; i < key.userIds.ItemCount(); i++) {
				PgpKey2 userId = (PgpKey2)key.userIds.GetItemAt(i);
				packets.Add(userId.GetPublicKey());
				userId.CopyPacketsTo(packets);
			}
			for (int i = 0; i < key.userAttributes.ItemCount(); i++) {
				KeyRing2 attribute = (KeyRing2)key.userAttributes.GetItemAt(i);
				packets.Add(attribute.GetOsMajor());
				attribute.CopyEntriesTo(packets);
			}
			for (int i = 0; i < key.subkeys.ItemCount(); i++) {
				PgpSubKey subkey = (PgpSubKey)key.subkeys.GetItemAt(i);
				packets.Add(subkey.GetOsMajor());
				subkey.CopySubkeys(packets);
			}
		}
		/// <summary>
		/// The primary key gets its parameters, protection algorithm, version (3 for legacy, else
		/// 4) and, for legacy keys, expire days. It is then encrypted with the passphrase before
		/// any self-signature is made.
		/// </summary>
		public static PgpKey CreateKey(string userId, string passphrase, int keyFlags, byte hashAlgorithm, byte protectionAlgorithm, byte algorithm, int keySize, int subkeySize, int expiration, bool legacy) {
			PgpKey key = new PgpKey();
			key.primaryKey = new SecretKeyPacket();
			object parameters = null;
			parameters = CryptoHelper.Y(algorithm, keySize);
			((SecretKeyPacket)key.primaryKey).SetPublicKeyParameters(parameters);
			((SecretKeyPacket)key.primaryKey).SetVersion(protectionAlgorithm);
			key.primaryKey.SetVersion(legacy ? 3 : 4);
			if (legacy) {
				((SecretKeyPacket)key.primaryKey).SetExpireDays(CryptoHelper.t(expiration));
			}
			((SecretKeyPacket)key.primaryKey).Encrypt(passphrase);
			// An algorithm 17 primary key that was asked to encrypt keeps only its other flags
			// (keyFlags & -13 clears bits 4 and 8, so 0x0F becomes 0x03). Encryption goes to a new
			// algorithm 16 subkey with keyFlags & 12, so 0x0F becomes 0x0C.
			if (algorithm == 17 && ((keyFlags & 4) != 0 || (keyFlags & 8) != 0)) {
				key.AddUserIdEntry(userId, (SecretKeyPacket)key.primaryKey, passphrase, keyFlags & -13, hashAlgorithm, expiration);
				SecretSubkeyPacket subkeyPacket = new SecretSubkeyPacket();
				PgpSubKey subkey = new PgpSubKey();
				parameters = CryptoHelper.Y(16, subkeySize);
				subkeyPacket.SetPublicKeyParameters(parameters);
				subkeyPacket.SetAlgorithm(16);
				subkeyPacket.Encrypt(passphrase);
				subkey.SetKeyMaterial(subkeyPacket);
				key.AddSubkey(subkey, (SecretKeyPacket)key.primaryKey, passphrase, keyFlags & 12, hashAlgorithm, expiration);
			} else {
				key.AddUserIdEntry(userId, (SecretKeyPacket)key.primaryKey, passphrase, keyFlags, hashAlgorithm, expiration);
			}
			return key;
		}
		/// <summary>
		/// The key id is added when it can be written. An exception while writing it is swallowed,
		/// so the message still reaches errors.N.
		/// </summary>
		private static void ReportLoadError(PgpKey key, string message, FormVariableList errors) {
			ByteBuffer2 keyId = new ByteBuffer2();
			ByteBuffer2 text = new ByteBuffer2();
			if (key != null && !key.IsPrimaryMissing()) {
				try {
					key.WriteRevocationInfo(keyId);
				} catch (Exception) {
				}
			}
			text.i("Failed to load key. ");
			text.O(message);
			if (keyId.S() > 0) {
				text.O(" Key Id: ");
				text.m(keyId.Q(), keyId.S());
			}
			errors.N(text.Q(), text.S());
		}
		/// <summary>
		/// Auto layout lets the runtime choose the order of these fields in memory.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct PacketSlot {
			internal KeyIndex Primary;
			internal KeyIndex Secondary;
			internal int Start;
			internal int Length;
		}
	}
}
