/*
 * Wraps one PGP key as two packet sets: a secret set and a public set. It also holds an optional
 * key ring, a status/record monitor and a passphrase callback. Loading follows a fixed order:
 * store the requested key id, create a fresh key ring, read files or bytes into it, look the id
 * up, then take over the found key's packet sets. Export methods pick a packet set with SelectKey
 * and write into a ByteBuffer2, and each string getter wraps one of them around a fresh buffer.
 * Key changes follow RefreshKeys, a secret-key check, ResolvePassphrase, then secret-before-public
 * updates. When no public set exists, it is rebuilt by copying from the secret set.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Windows.Forms;
namespace Asn1Codec
{
	/// <summary>
	/// Extends ConnectionBase. All key material lives in the private state object; the public and
	/// secret packet sets are read and written only through the accessors near the end of the
	/// class.
	/// </summary>
	internal sealed class IPgpKey :ConnectionBase 
	{
		/// <summary>
		/// Creates an empty key: HasNoKeys is true, and there is no key ring, monitor or passphrase
		/// callback.
		/// </summary>
		public IPgpKey()
		{
			
			state.U = null;
			state.g = null;
			state.R = null;
			state.t = null;
			keyMonitor =  null;
		}

		/// <summary>
		/// "*" is the key id also used by ImportKeyRange for the bulk-import case.
		/// </summary>
		public IPgpKey(String privRing) :this(privRing, "*")
		{
			
		}

		public IPgpKey(byte[] privKey) :this(privKey, "*")
		{
		}

		/// <summary>
		/// The given path goes in the first position of LoadKeyRing, followed by the fixed names
		/// "pubring.gpg" and "secring.gpg".
		/// </summary>
		public IPgpKey(String privRing, String keyId) 
		{
			
			LoadKeyRing(privRing,"pubring.gpg", "secring.gpg", keyId);
		}


		public IPgpKey(String pubring, String scrring, String privRing, String keyId) 
		{
			
			LoadKeyRing(pubring,scrring, privRing, keyId);
		}

		/// <summary>
		/// Throws a NullReferenceException for a null array, because Length is read before anything
		/// else.
		/// </summary>
		public IPgpKey(byte[] privKey, string keyId)
		{
			
			LoadFromBytes(privKey, privKey.Length, keyId);
		}

		/// <summary>
		/// Replaces any key ring held before. On success both packet slots point at the found key's
		/// packet objects, not copies, so changes made here are visible through that ring entry.
		/// </summary>
		public void LoadKeyRing(String pubring, String scrring, String privRing, String keyId) 
		{
			keyIdBuffer.i( keyId);
			CreateKeyRing();
			ReadKeyRings(pubring, scrring, privRing);

			// The cast test also fails on null, so an id missing from the ring and a non-IPgpKey
			// result both end in error 114.
			ConnectionBase obj = FindKey(keyId);
			if (!(obj as IPgpKey != null))
			{
				throw new OpmlException(114, CryptoHelper.qW(114));
			}

			CopyKeysFrom((IPgpKey) obj);
		}

		 
		/// <summary>
		/// Same sequence as LoadKeyRing, but reads sz bytes from pv instead of keyring files.
		/// </summary>
		public void LoadFromBytes(byte[] pv, int sz, String keyId)
		{
			keyIdBuffer.i(keyId);
			CreateKeyRing();
			ReadKeyBytes(pv, sz);

			Object obj =  FindKey(keyId);
			
			if (obj as IPgpKey  == null)
			{
				throw new OpmlException(114, CryptoHelper.qW(114));
			}

			CopyKeysFrom((IPgpKey) obj);
		}

		

		/// <summary>
		/// Returns the key id last stored by a load, ImportKeyRange or SetUserId call.
		/// </summary>
		public  String LookupText() {
			return (String) keyIdBuffer.Q();
		}

		public  String ExportToText() 
		{
			ByteBuffer2 obj = new ByteBuffer2();
			WriteKeyPackets((ByteBuffer2) obj);

			return (String) obj.Q();
		}

		/// <summary>
		/// Writes nothing when no key is loaded. SelectKey(true) prefers the secret set and falls
		/// back to the public one.
		/// </summary>
		public  void WriteKeyPackets(ByteBuffer2 dest) {
			if (HasNoKeys()) {
				return;
			}

		
			PgpKey obj = SelectKey(true);
			obj.WriteCreationDate(dest);
		}

		public  String ExportAsChars() {
			ByteBuffer2 obj = new ByteBuffer2();
			WriteUserIdentity((ByteBuffer2) obj);

			return (String) obj.Q();
		}

		public  void WriteUserIdentity(ByteBuffer2 dest) {
			if (HasNoKeys()) 
			{
				return;
			}

		
			ConnectionBase v =  SelectKey(true);
			((PgpKey)v).WriteKeyId(dest);
		}

		public  String GetSignatureData() {
			ByteBuffer2 obj = new ByteBuffer2();
			WriteSignatureData((ByteBuffer2) obj);
		
			Object v1 = obj.Q();
			return (String) v1;
		}

		public  void WriteSignatureData(ByteBuffer2 dest) 
		{
			if (HasNoKeys()) 
			{
				return;
			}

			ConnectionBase v =  SelectKey(true);
			((PgpKey)v).WriteKeyDetails(dest);
		}

		public  String GetOwnerText() 
		{
			ByteBuffer2 obj = new ByteBuffer2();
			WriteSubkeyBlock((ByteBuffer2) obj);

			return (String) obj.Q();
		}

		
		/// <summary>
		/// The selected key's output goes first into a scratch buffer. CryptoHelper.r runs on that
		/// buffer before its contents are handed to dest. DescribeKey and ResolvePassphrase reuse
		/// this text.
		/// </summary>
		public  void WriteSubkeyBlock(ByteBuffer2 dest) 
		{
			if (HasNoKeys()) 
			{
				return;
			}

			ByteBuffer2 obj = new ByteBuffer2();

			ConnectionBase v =  SelectKey(true);
			((PgpKey)v).WriteRevocationInfo((ByteBuffer2) obj);
			CryptoHelper.r((ByteBuffer2) obj);
			dest.m(((ByteBuffer2) obj).Q(), ((ByteBuffer2) obj).S());
		}

		/// <summary>
		/// Despite its name, this returns the text held in passphraseBuffer, which
		/// ResolvePassphrase supplies as the passphrase.
		/// </summary>
		public  string GetUserIdText() {
			return (String) passphraseBuffer.Q();
		}

		/// <summary>
		/// Stores the passphrase text that ResolvePassphrase uses when no key monitor is set, or
		/// offers to the monitor when one is.
		/// </summary>
		public  void AddUserId(String pass) {
			passphraseBuffer.i( pass);
		}

		public  String GetRevocationText() 
		{
			ByteBuffer2 obj = new ByteBuffer2();
			WriteTrustData((ByteBuffer2) obj);
			return (String) obj.Q();
		}


		public  void WriteTrustData(ByteBuffer2 dest) 
		{
			
			if (HasNoKeys()) {
				return;
			}

			PgpKey v = SelectKey(true);
			v.AppendOtherUserIds(dest);

		}

		/// <summary>
		/// Returns "" rather than throwing when no key is loaded. The numeric getters below return
		/// 0 in the same case.
		/// </summary>
		public  String GetPrimaryUserId(){
			if (HasNoKeys()) 
			{
				return "";
			}

			ConnectionBase v =  SelectKey(true);
			return ((PgpKey)v).GetKeyDescription();


		}

		public  int GetSubkeyCount()
		{
			if (HasNoKeys()) 
			{
				return 0;
			}

			ConnectionBase v =  SelectKey(true);
			return ((PgpKey)v).GetKeyVersion();
			
			
		}

		public  int GetPacketCount()
		{
			if (HasNoKeys()) 
			{
				return 0;
			}

			ConnectionBase v =  SelectKey(true);
			return ((PgpKey)v).GetKeyBits();
			
		}

		/// <summary>
		/// The secret slot alone decides this. The public slot may be empty until GetPublicPackets
		/// copies it from the secret set.
		/// </summary>
		public  bool HasSecretKey() {
			return state.g != null;
		}

		public  bool HasPublicKey() 
		{
			return state.U != null;
		}

		/// <summary>
		/// Also false when only a secret set is loaded; ImportRevocation depends on that.
		/// </summary>
		public  bool IsRevocationKey() {
			
			return state.U != null && state.U.IsRevocationOnly();
			
		}

		public  String GetFingerprintText() {
			ByteBuffer2 obj = new ByteBuffer2();
			WriteFingerprint(obj);

			return (String) obj.Q();
		}

		/// <summary>
		/// Passes the GetKeyCount value, which is the selected key's combined flags, to
		/// CryptoHelper.vT together with the destination.
		/// </summary>
		public  void WriteFingerprint(ByteBuffer2 sn) {
			if (HasNoKeys()) 
			{
				return;
			}

			CryptoHelper.vT(GetKeyCount(), sn);
		}

		public  int GetKeyCount() 
		{
			if (HasNoKeys()) 
			{
				return 0;
			}
			PgpKey v =  SelectKey(true);
			return ((PgpKey)v).GetCombinedKeyFlags();
			
		}

		/// <summary>
		/// Unlike most getters here, this one uses SelectKey(false), so the public set wins when
		/// both are loaded.
		/// </summary>
		public  int GetAlgorithmId() 
		{
			if (HasNoKeys()) 
			{
				return 0;
			}

			ConnectionBase v =  SelectKey(false);
			return ((PgpKey)v).GetPrimaryUserIdLevel();
			
			
		}

		public  String GetKeyIdText() 
		{
			ByteBuffer2 obj = new ByteBuffer2();
			WriteKeyId((ByteBuffer2) obj);

			return (String) obj.Q();
		}

		public  void WriteKeyId(ByteBuffer2 emailAddr) {
			if (HasNoKeys()) {
				return;
			}
			PgpKey v =  SelectKey(true);
			((PgpKey)v).AppendPrimaryUserId(emailAddr);
		}

		/// <summary>
		/// When a monitor is attached, the id goes only to the monitor and the loaded keys stay as
		/// they are. Without a monitor or a key ring, the call does nothing.
		/// </summary>
		public  void SetUserId(String userId) {
			if (state.t != null) {
				state.t.Notify(userId);
				return;
			}
			if (state.R != null) {
				keyIdBuffer.i( userId);
				Object obj = FindKey(userId);
				if (!(obj as IPgpKey != null))
				{
					throw new OpmlException(114, CryptoHelper.qW(114));
				}

				CopyKeysFrom((IPgpKey)obj);
			}
		}

		public  String GetPublicKeyText() {
			ByteBuffer2 obj = new ByteBuffer2();
			WritePublicKeyData((ByteBuffer2) obj);

			return (String) obj.Q();
		}

		/// <summary>
		/// GetPublicPackets builds the public set from the secret one when needed, so a secret-only
		/// key still exports public packets.
		/// </summary>
		public  void WritePublicKeyData(ByteBuffer2 w) 
		{
			if (!(HasPublicKey() || HasSecretKey())) {
				return;
			}
			ByteBuffer2 obj = new ByteBuffer2();
			// The public export uses block kind 1 and the secret export uses 2; no other kinds
			// appear in this class.
			PgpKey.WriteArmoredKey(GetPublicPackets(), (ByteBuffer2) obj);
			ArmoredStream.WriteArmorBlock(w, ((ByteBuffer2) obj).j(), ((ByteBuffer2)obj).S(), 1);
		}

		public  String GetPrivateKeyText() 
		{
			ByteBuffer2 obj = new ByteBuffer2();
			WritePrivateKeyData((ByteBuffer2) obj);

			return (String) obj.Q();
		}

		public  void WritePrivateKeyData(ByteBuffer2 o) {
			if (!HasSecretKey()) {
				return;
			}

			ByteBuffer2 obj = new ByteBuffer2();
			PgpKey.WriteArmoredKey(GetSecretPackets(), (ByteBuffer2) obj);
			ArmoredStream.WriteArmorBlock(o, ((ByteBuffer2) obj).j(), ((ByteBuffer2) obj).S(), 2);
		}

		/// <summary>
		/// Returns null unless the buffer's j() result is a byte array.
		/// </summary>
		public  byte[] GetRawKeyBytes()
		{

			ByteBuffer2 obj = new ByteBuffer2();
			WriteRawKeyData((ByteBuffer2) obj);

			Object v = obj.j();

			if (v as byte[] == null) 
			{
				return null;
			}

			return (byte[]) v;
		}

		/// <summary>
		/// Public packets are added before secret packets, so the ring keeps that order. When both
		/// slots are empty, sharedKey gets nothing.
		/// </summary>
		public  void WriteRawKeyData(ByteBuffer2 sharedKey) 
		{
			ArrayList obj = new NamespaceList();
			
			if (HasPublicKey()) {
				DavLockEntry.AddAndGetIndex<ArrayList,object>((NamespaceList)obj, GetPublicPackets(), 'ƚ', 394);
			}
			if (HasSecretKey()) {
				DavLockEntry.AddAndGetIndex<ArrayList,object>((NamespaceList)obj, GetSecretPackets(), 'ñ', 225);
			}
			if (((NamespaceList)obj).ItemCount() <= 0) {
				return;
			}

			PgpKey.WriteArmoredKeyRing((NamespaceList)obj, sharedKey);
		}

		public  void ImportKeyBytes(byte[] buf)
		{
			ImportKeyRange(buf, 0, buf.Length);
		}

		

		/// <summary>
		/// Silently ignores a null buffer or a non-positive length. Any other input replaces the
		/// current key ring and packet sets with the first match for "*", or throws 114 when
		/// nothing is found.
		/// </summary>
		public  void ImportKeyRange(byte[] buf, int ofst, int len) 
		{
			if (buf == null || ((len <= 0)))
			{
				return;
			}

			keyIdBuffer.i("*");
			CreateKeyRing();
			ReadKeyBytes(TextCodec3.CopySegment(buf, ofst, len), len);

			ConnectionBase v =  FindKey("*");
			
			if (v == null)
			{
				throw new OpmlException(114, CryptoHelper.qW(114));
			}

			CopyKeysFrom((IPgpKey) v);
		}

		/// <summary>
		/// These three writers and IsPrimaryKeyValid do not check HasNoKeys first. On an empty key,
		/// SelectKey throws error 508.
		/// </summary>
		public  void WriteKeyFlags(ByteBuffer2 aw) {
			ConnectionBase v =  SelectKey(true);
			((PgpKey)v).WritePrimaryUserId(aw);
		}

		public  void WriteKeyAttributes(ByteBuffer2 aw) {
			ConnectionBase v =  SelectKey(true);
			((PgpKey)v).WritePrimaryUserIdData(aw);
		}

		public  void WriteKeyTiming(ByteBuffer2 enableFlag) {
			ConnectionBase v =  SelectKey(true);
			((PgpKey)v).WriteUserIdSignature(enableFlag);
		}



		public  bool IsPrimaryKeyValid() {
			ConnectionBase v = SelectKey(false);
			return ((PgpKey)v).HasOwnRevocation();
		}

		public  String GetKeyHint() {
			ByteBuffer2 obj = new ByteBuffer2();
			WriteKeyHint((ByteBuffer2) obj);
			Object v = obj.Q();
			return (String) v;
		}

		public  void WriteKeyHint(ByteBuffer2 sn) {
			if (HasNoKeys()) {
				return;
			}

			ConnectionBase v = SelectKey(false);
			((PgpKey)v).WriteRevocationList(sn);
		}

		public  int GetSignatureCount() {
			
			if (HasNoKeys()) 
			{
				return 0;
			}

			ConnectionBase v =  SelectKey(false);
			return ((PgpKey)v).GetRevocationCode();
			
			
		}

		public  String GetTrustText() {
			ByteBuffer2 obj = new ByteBuffer2();
			WriteTrustText((ByteBuffer2) obj);

			return (String) obj.Q();
		}

		public  void WriteTrustText(ByteBuffer2 n) {
			if (HasNoKeys()) {
				return;
			}

			ConnectionBase v =  SelectKey(false);
			((PgpKey)v).WriteRevocationReason(n);
		}

		
		/// <summary>
		/// True only when both packet slots are empty. The key ring, monitor and buffers play no
		/// part.
		/// </summary>
		public  bool HasNoKeys() {
			return state.g == null && state.U == null;
		}

		/// <summary>
		/// After this call HasNoKeys is true and SetUserId has no effect, because both the monitor
		/// and the key ring are gone.
		/// </summary>
		public  void ResetKeys() 
		{
			state.U = null;
			state.g = null;
			state.R = null;
			state.t = null;
			keyMonitor = null;
			
			passphraseBuffer.K();
			descriptionBuffer.K();
		}


		/// <summary>
		/// Uses the secret packets without resolving a passphrase, unlike SignSecretData.
		/// </summary>
		public  void ApplySecretSignature(byte algo, OnePassSignaturePacket hashAlgo)  {


			RefreshKeys();

			if (!HasSecretKey()) {
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}

			GetSecretPackets().WriteSecretKeyPacket(algo, hashAlgo);
		}

		/// <summary>
		/// A null hash returns quietly, before the secret-key check, so no error reports a missing
		/// key in that case.
		/// </summary>
		public  void SignSecretData(HashAlgorithm hash, byte sigType, SignaturePacket sig) {
			RefreshKeys();

			if (hash == null) { return;}

			if (!HasSecretKey()) {
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}
			
			ByteBuffer2 obj = new ByteBuffer2();
			ResolvePassphrase((ByteBuffer2) obj);
			GetSecretPackets().SignHash(hash, sigType, ((ByteBuffer2) obj).Q(), sig);
		}

		/// <summary>
		/// A null signature or hash gives false instead of an exception. A missing key is an error
		/// only when both arguments are present.
		/// </summary>
		public  bool VerifyPublicSignature(SignaturePacket sig, String userId, HashAlgorithm hash) 
		{
			bool flag;

			RefreshKeys();

			
			if (sig == null || hash == null) {
				flag = false;
			}
			else {
				if (((HasPublicKey()) || HasSecretKey())) 
				{
					flag = GetPublicPackets().VerifySignature(sig, userId, hash);
				}
				else 
				{
					throw new OpmlException(114, "The public key is not available in the current key.");
				}
			}

			return flag;
		}

		/// <summary>
		/// Returns null when no key ring is held. Otherwise the result is whatever the ring lookup
		/// returns, which may also be null.
		/// </summary>
		internal IPgpKey FindSubkey(string userId) {
			Object v;
			
			if (!(state.R == null)) {
				v = FindKey(userId);
			}
			else {
				v = null;
			}

			return (IPgpKey) v;
		}

		/// <summary>
		/// Decrypts the session-key packet with the secret set, using the passphrase found by
		/// ResolvePassphrase. A null packet does nothing.
		/// </summary>
		internal  void AddSecretRevocation(PublicKeyEncryptedSessionKeyPacket expireTime) {
			RefreshKeys();


			if (expireTime == null) {
				return;
			}

			if (!HasSecretKey()) {
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}

			Object obj = new ByteBuffer2();
			ResolvePassphrase((ByteBuffer2) obj);
			GetSecretPackets().DecryptSecretKey(expireTime, ((ByteBuffer2) obj).Q());
		}

		/// <summary>
		/// Uses only the public set and needs no passphrase. With only a secret set,
		/// GetPublicPackets first builds the public set by copying.
		/// </summary>
		internal  void AddPublicRevocation(PublicKeyEncryptedSessionKeyPacket expireTime) 
		{
			RefreshKeys();


			if (expireTime == null) {
				return;
			}

			if (!(((HasPublicKey()) || HasSecretKey()))) {
				throw new OpmlException(114, "The public key is not available in the current key.");
			}

			GetPublicPackets().EncryptSecretKey(expireTime);
		}

		/// <summary>
		/// The issuer must hold a secret set, and its passphrase is resolved once and used for both
		/// of this key's packet sets. The public set is certified before the secret set. When there
		/// was no public set, it is rebuilt from the already-certified secret set afterwards.
		/// </summary>
		internal  void CertifyUserId(string keyId, IPgpKey issuerKey, byte checkLevel) {
			RefreshKeys();

			if (!issuerKey.HasSecretKey()) {
				throw new OpmlException(114, "The secret key is not available in the issuer key.");
			}

			Object issuerPass = new ByteBuffer2();
			issuerKey.ResolvePassphrase((ByteBuffer2) issuerPass);
			if (HasPublicKey()) 
			{
				GetPublicPackets().CertifyUserIds(issuerKey.GetSecretPackets(), ((ByteBuffer2) issuerPass).Q(), checkLevel, keyId);
			}

			if (HasSecretKey()) 
			{
				GetSecretPackets().CertifyUserIds(issuerKey.GetSecretPackets(), ((ByteBuffer2) issuerPass).Q(), checkLevel, keyId);
				if (!HasPublicKey()) 
				{
					SetPublicPackets(new PgpKey());
					GetSecretPackets().CopyTo(GetPublicPackets());
				}
			}
		}

		/// <summary>
		/// Publishes one record to the monitor for each entry in the subkey list of the
		/// secret-preferred key. Needs a monitor, and throws 508 when the key has no packets at
		/// all.
		/// </summary>
		internal  void RefreshUserIdSignatures() {
			RefreshKeys();

			if (state.t == null) {
				throw new OpmlException(508, "No UserIdSetMonitor, should not happen!");
			}

			ByteBuffer2 dateTime = new ByteBuffer2();
			ByteBuffer2 ks = new ByteBuffer2();
			ByteBuffer2 longDateTime = new ByteBuffer2();


			// The three scratch buffers are created once and reused on every pass of the loop.
			ArrayList obj =  SelectKey(true).GetSubkeyList();

			for (int i = 0; i < ((NamespaceList)obj).ItemCount(); i++) {
				Object v1 = (PgpSubKey)((NamespaceList)obj).GetItemAt(i);
				long j = (long)((PgpSubKey)(v1)).GetDnTag();
				((ByteBuffer2) dateTime).K();
				((ByteBuffer2) ks).K();
				((ByteBuffer2) longDateTime).K();

				CryptoHelper.vT(((PgpSubKey)(v1)).GetKeyLength(), longDateTime);
				CryptoHelper.Dw(j, "dd-MMM-yyyy HH:mm:ss", (ByteBuffer2) dateTime);
				CryptoHelper.Dq(((PgpSubKey)(v1)).GetPacketSize(), j, (ByteBuffer2) ks);
				state.t.PublishRecord((string)((PgpSubKey)(v1)).GetFingerprintString(), (string)((PgpSubKey)(v1)).GetUserIdString(), CryptoHelper.qE(((PgpSubKey)(v1)).GetKeyBits()), ((PgpSubKey)(v1)).GetKeyVersion(), ((PgpSubKey)(v1)).GetKeyLength(), (String) longDateTime.Q(), (String) dateTime.Q(), (String) ks.Q(), ((PgpSubKey)(v1)).GetNetVersion());
			}
		}

		/// <summary>
		/// Makes two passes and publishes a batch record for each entry. The first pass covers the
		/// revocation list of the public-preferred key. The second covers each user id and its
		/// signatures. An issuer is looked up through the monitor first, then in the key ring if
		/// one exists. Entries with no issuer get state 3; verified entries get 2 when verification
		/// passes and 1 when it fails.
		/// </summary>
		internal  void RefreshAllSignatures() {
			RefreshKeys();

			if (state.t == null) {
				throw new OpmlException(508, "No UserIdSetMonitor, should not happen!");
			}

			ByteBuffer2 obj1 = new ByteBuffer2();
			ByteBuffer2 obj2 = new ByteBuffer2();
			ByteBuffer2 summary = new ByteBuffer2();

			PgpKey obj =  SelectKey(false);

			NamespaceList pList = (NamespaceList)((PgpKey)obj).GetRevocationList();

			for (int i = 0; i < pList.ItemCount(); i++) {

				((ByteBuffer2) obj2).K();
				((ByteBuffer2) summary).K();

				
				Object v1 = (KeyCertificate)((NamespaceList)pList).GetItemAt(i);
				
				

				// A monitor lookup comes first; the key ring is searched only when the monitor
				// gives back no IPgpKey.
				Object obj3 = state.t.Lookup((String)((KeyCertificate)v1).GetUserIdString());

				if (
					obj3  as IPgpKey == null 
					&& 
					state.R != null
					
					
				) {
					obj3 = FindKey((String) ((KeyCertificate)v1).GetUserIdString());
				}

				if (obj3 as IPgpKey == null) {
					(summary as ByteBuffer2).i( (String) ((KeyCertificate)v1).GetUserIdString());
					((KeyCertificate)v1).SetState((byte) 3);
				}
				else {
					((IPgpKey)obj3).WriteKeyId(obj2 as ByteBuffer2);
					((IPgpKey)obj3).WriteSignatureData((ByteBuffer2) summary);
					
					// Entries already in state 2 or 4 keep that state and are not verified again.
					// Any other state is checked against the issuer's public packets.
					if (((KeyCertificate)v1).GetState() != 2 && ((KeyCertificate)v1).GetState() != 4) 
					{
						Object pKey = ((KeyCertificate)v1).GetKeyPacket();
						Object v = ((KeyCertificate)v1).GetDnTag();
						
						bool slfCerted = GetPublicPackets().VerifyCertification(((IPgpKey)obj3).GetPublicPackets(), (SignaturePacket)pKey, (Packet)((PublicKeyPacket)v));
						
						if (slfCerted) {
							((KeyCertificate)v1).SetState((byte) 2);
						}
						else {
							((KeyCertificate)v1).SetState((byte) 1);
						}
					}
				}

				((ByteBuffer2) obj1).K();
				CryptoHelper.Dw((long)((KeyCertificate)v1).GetValidityPeriod(), "dd-MMM-yyyy HH:mm:ss", (ByteBuffer2) obj1);
				WriteKeyId((ByteBuffer2) obj2);

				state.t.PublishBatch((string)((ByteBuffer2) obj2).Q(), (string)((ByteBuffer2) summary).Q(), (string)((ByteBuffer2) obj2).Q(), CryptoHelper.qE(((KeyCertificate)v1).GetAlgorithmId()), CryptoHelper.qc(((KeyCertificate)v1).GetHashAlgorithmId()), (String) obj1.Q(), ((KeyCertificate)v1).GetCertificationLevel(), (byte) ((KeyCertificate)v1).GetState());
			
			}

			ArrayList obj5 = ((PgpKey)obj).GetUserIdList();

			for (int i = 0; i  < ((NamespaceList)obj5).ItemCount(); i++) 
			{
				Object v1 = (PgpKey2)((NamespaceList)obj5).GetItemAt(i);
				String att = (String) ((PgpKey2)v1).GetFingerprint();
				// IsEmpty entries publish a row built from this key's own subkey block and key id,
				// with the fixed values 19 and 2.
				if (((PgpKey2)v1).IsEmpty()) {
					((ByteBuffer2) summary).K();
					WriteSubkeyBlock((ByteBuffer2) summary);
					((ByteBuffer2) obj2).K();
					this.WriteKeyId((ByteBuffer2) obj2);
					
					((ByteBuffer2) obj1).K();
					CryptoHelper.Dw(((PgpKey2)v1).GetOsMajor(), "dd-MMM-yyyy HH:mm:ss", (ByteBuffer2) obj1);
					
					state.t.PublishBatch((string)att, (string)((ByteBuffer2) summary).Q(), (string)((ByteBuffer2) obj2).Q(), CryptoHelper.qE(((PgpKey2)v1).GetDnTag()), CryptoHelper.qc(((PgpKey2)v1).GetKeyUsage()), (String) obj1.Q(), (byte) 19, (byte) 2);
				}

				// Only signatures whose flag is 0 are looked up and verified. Every signature is
				// published, including those with a flag set earlier.
				for (int j = 0; j < ((PgpKey2)v1).GetSubkeyTotal(); j++) {
					if (((PgpKey2)v1).GetKeyFlag(j) == 0) {
						Object pKey = ((PgpKey2)v1).GetPacketAt(j);
						
						Object qualified = state.t.Lookup((String)((PgpKey2)v1).GetUserIdAt(j));
						// True when the monitor found the issuer, or when there is no ring to
						// search. In both cases the ring lookup is skipped.
						bool hasSelf = qualified as IPgpKey != null || state.R == null;
						if (!hasSelf) {
							qualified = FindKey((String) ((PgpKey2)v1).GetUserIdAt(j));
						}

						if (qualified as IPgpKey == null) {
							((PgpKey2)v1).SetKeyFlag(j, (byte) 3);
						}
						else {
							
							Object v = ((PgpKey2)v1).GetPublicKey();
							
							bool slfCerted = GetPublicPackets().VerifyCertification(((IPgpKey)qualified).GetPublicPackets(), (SignaturePacket)pKey, (Packet)((TextValue)v));
							
							if (slfCerted) {
								((PgpKey2)v1).SetKeyFlag(j, (byte) 2);
							}
							else {
								((PgpKey2)v1).SetKeyFlag(j, (byte) 1);
							}
							((ByteBuffer2) obj2).K();
							((IPgpKey)qualified).WriteKeyId((ByteBuffer2) obj2);
							((PgpKey2)v1).SetIdentityAt(j, (String) obj2.Q());
						}
					}

					((ByteBuffer2) obj1).K();
					
					CryptoHelper.Dw(((PgpKey2)v1).GetPacketTimestamp(j), "dd-MMM-yyyy HH:mm:ss", (ByteBuffer2) obj1);
					
					state.t.PublishBatch(att, (string)((PgpKey2)v1).GetUserIdAt(j), (string)((PgpKey2)v1).GetIdentityAt(j), CryptoHelper.qE(((PgpKey2)v1).GetPacketFlags(j)), CryptoHelper.qc(((PgpKey2)v1).GetPacketVersion(j)), ((ByteBuffer2) obj1).Q(), ((PgpKey2)v1).GetPacketLength(j), (byte) ((PgpKey2)v1).GetKeyFlag(j));
				}
			}
		}

		/// <summary>
		/// Sends a status message before the secret-key check, so the monitor sees the first
		/// message even when the call then throws 114.
		/// </summary>
		internal void SetExpiration(int expireTime) {
			ByteBuffer2 sb = new ByteBuffer2();
			
			RefreshKeys();

			((ByteBuffer2) sb).i( "Changing expiration time to \"");
			((ByteBuffer2) sb).S(expireTime);
			((ByteBuffer2) sb).O(" sec\"");
			SendStatus((String) ((ByteBuffer2) sb).Q());


			if (!HasSecretKey()) {
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}
			Object obj = new ByteBuffer2();
			ResolvePassphrase((ByteBuffer2) obj);
			GetSecretPackets().SignKey(GetSecretPackets(), (String) ((ByteBuffer2) obj).Q(), expireTime);
			// The secret set is re-signed first, because when there is no public set it is copied
			// from the secret set, which already holds the new expiration.
			if (HasPublicKey()) 
			{
				GetPublicPackets().SignKey(GetSecretPackets(), (String) ((ByteBuffer2) obj).Q(), expireTime);
			}
			else 
			{
				SetPublicPackets(new PgpKey());
				GetSecretPackets().CopyTo(GetPublicPackets());
			}

			SendStatus("The expiration time is changed");
		}

		/// <summary>
		/// Throws 121 when CryptoHelper.u returns false for oldUserId. The certification goes to
		/// the secret set, then to the public set, or the public set is rebuilt from the secret
		/// set.
		/// </summary>
		internal void ApplyKeyPreferences(string oldUserId, byte hashAlgo) {
			RefreshKeys();

			if ((!HasSecretKey())) {
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}

			if (!CryptoHelper.u(oldUserId)) {
				throw new OpmlException(121, CryptoHelper.qW(121));
			}
			ByteBuffer2 obj = new ByteBuffer2();
			ResolvePassphrase((ByteBuffer2) obj);

			GetSecretPackets().AddCertification(GetSecretPackets(), (String) ((ByteBuffer2) obj).Q(), hashAlgo, oldUserId);
			if (HasPublicKey()) 
			{
				GetPublicPackets().AddCertification(GetSecretPackets(), (String) ((ByteBuffer2) obj).Q(), hashAlgo, oldUserId);
			}
			else {
				SetPublicPackets(new PgpKey());
				GetSecretPackets().CopyTo(GetPublicPackets());
			}
		}

		

		/// <summary>
		/// The redeemer's WriteSignatureData text identifies it as a revoker. A second designation
		/// of the same text is refused with 114 before any passphrase is asked for.
		/// </summary>
		internal  void DesignateRevoker(IPgpKey redeemer, bool sensitive,  byte hashAlgo) {
			ByteBuffer2 obj = new ByteBuffer2();

			RefreshKeys();
			redeemer.RefreshKeys();

			redeemer.WriteSignatureData((ByteBuffer2) obj);
			if (!HasSecretKey()) {
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}

			if ((GetSecretPackets().HasRevoker((String) ((ByteBuffer2) obj).Q()))) {
				throw new OpmlException(114, "This key has already been designated as a revoker");
			}

			Object obj2 = new ByteBuffer2();
			ResolvePassphrase((ByteBuffer2) obj2);

			GetSecretPackets().AddRevoker(GetSecretPackets(), (String) ((ByteBuffer2) obj2).Q(), hashAlgo, (String) ((ByteBuffer2) obj).Q(), sensitive);
			if (HasPublicKey()) 
			{
				GetPublicPackets().AddRevoker(GetSecretPackets(), (String) ((ByteBuffer2) obj2).Q(), hashAlgo, (String) ((ByteBuffer2) obj).Q(), sensitive);
				return;
			}

			SetPublicPackets(new PgpKey());
			GetSecretPackets().CopyTo(GetPublicPackets());
		}

		/// <summary>
		/// Only accepts a key whose public set exists and reports IsRevocationOnly. Its revocations
		/// are merged into whichever of this key's slots are filled; an empty key ignores the call.
		/// </summary>
		internal  void ImportRevocation(IPgpKey revocCert) {
			if (!((revocCert.IsRevocationKey() && revocCert.HasPublicKey()))) 
			{
				throw new OpmlException(508, "Not revocation cert key, should not happen!");
			}

			if (HasPublicKey()) 
			{
				state.U.ImportRevocations(revocCert.GetPublicPackets());
			}
			
			if (HasSecretKey()) 
			{
				state.g.ImportRevocations(revocCert.GetPublicPackets());
			}
		}

		/// <summary>
		/// Same order as CertifyUserId: public set first, then secret set. With no public set, it
		/// is copied from the revoked secret set so both end up in step.
		/// </summary>
		internal  void AddSignature(IPgpKey issuerKey, String revocUserId, byte hashAlgo, int allowSyncRevoc, String reason) {
			RefreshKeys();
			issuerKey.RefreshKeys();


			if (!issuerKey.HasSecretKey()) {
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}

			Object obj = new ByteBuffer2();
			issuerKey.ResolvePassphrase((ByteBuffer2) obj);
			if (HasPublicKey()) 
			{
				GetPublicPackets().RevokeSubkey(issuerKey.GetSecretPackets(), (String) ((ByteBuffer2) obj).Q(), revocUserId, hashAlgo, allowSyncRevoc, reason);
			}

			if (HasSecretKey()) {
				GetSecretPackets().RevokeSubkey(issuerKey.GetSecretPackets(), (String) ((ByteBuffer2) obj).Q(), revocUserId, hashAlgo, allowSyncRevoc, reason);
				if (!HasPublicKey()) {
					SetPublicPackets(new PgpKey());
					GetSecretPackets().CopyTo(GetPublicPackets());
				}
			}


		}

		/// <summary>
		/// Throws 508 unless the id names a subkey in either slot, then generates from the public
		/// set, which may first be built from the secret set.
		/// </summary>
		internal void ExportRevocationCert(String keyId, ByteBuffer2 sb) {
			if (!ContainsName(keyId)) {
				throw new OpmlException(508, "Cannot generate revocation cert, should not happen!");
			}

			GetPublicPackets().GenerateRevocation(keyId, sb);

		}

		/// <summary>
		/// The old passphrase comes from ResolvePassphrase, so the monitor can be asked for it.
		/// passphraseBuffer itself is left as it was.
		/// </summary>
		internal  void ChangePassphrase(String newPass) {
			RefreshKeys();



			SendStatus("");
			
			if (!HasSecretKey()) {
				throw new OpmlException(114, "The secret key is not available in the current key.");
			}

			Object obj = new ByteBuffer2();
			ResolvePassphrase((ByteBuffer2) obj);

			GetSecretPackets().SetPassphraseWithHint((String) ((ByteBuffer2) obj).Q(), newPass);
			SendStatus("The passphrase is changed");
		}

		/// <summary>
		/// Callers check HasSecretKey first, because both branches call SetPassphrase on the secret
		/// set.
		/// </summary>
		internal  void ResolvePassphrase(ByteBuffer2 pass) {
			RefreshKeys();

			// With a monitor, the stored passphrase is only a starting value. The monitor also
			// receives this key's id text and subkey block text, and whatever it leaves in
			// passArray[0] is applied and written into pass.
			if (keyMonitor != null) {
				pass.i(GetUserIdText());
				String[] passArray = new String[]
				{
					pass.Q()
				};

				ByteBuffer2 sb = new ByteBuffer2();
				ByteBuffer2 sb2 = new ByteBuffer2();
				this.WriteKeyId((ByteBuffer2) sb);
				WriteSubkeyBlock((ByteBuffer2) sb2);
				keyMonitor.ApplyPreferences((String) ((ByteBuffer2) sb).Q(), (String) ((ByteBuffer2) sb2).Q(), passArray);
				
				GetSecretPackets().SetPassphrase(passArray[0]);

				pass.i((String) passArray[0]);

				return;
			}

			// Without a monitor, the text from AddUserId (or CreateKey) is used as is.
			GetSecretPackets().SetPassphrase(GetUserIdText());
			pass.i( GetUserIdText());
		}

		/// <summary>
		/// Any exception from SetPassphrase counts as a wrong passphrase and gives false. A missing
		/// secret set also gives false.
		/// </summary>
		internal bool TryUnlock(String pass) {
			bool flag;

			RefreshKeys();

			if (((GetSecretPackets()) == null)) {
				flag = false;
				return flag;
			}

			try {
				GetSecretPackets().SetPassphrase(pass);
			}
			catch (Exception) {
				flag = false;
				return flag;
			}

			flag = true;
			return flag;
		}

		/// <summary>
		/// Builds the public set on first use from the secret set when only the secret set exists.
		/// After that, HasPublicKey is true. Returns null when both slots are empty.
		/// </summary>
		internal PgpKey GetPublicPackets() {
			object v;

			if (state.U == null && HasSecretKey())
			{
				IPgpKey v0 = this;
				ConnectionBase obj = new PgpKey();
				v0.state.U = (PgpKey)obj;
				GetSecretPackets().CopyTo(state.U);
			}			

			v = state.U;

			return (PgpKey) v;
		}

		internal  void SetPublicPackets(PgpKey k) {
			state.U = k;
		}


		

		/// <summary>
		/// Unlike GetPublicPackets, this never builds anything, so it returns null when no secret
		/// set is loaded.
		/// </summary>
		internal  PgpKey GetSecretPackets() {
			return ((PgpKey) state.g);
		}

		internal  void SetSecretPackets(PgpKey k) {
			state.g = (PgpKey) (k == null ? (Object) null : k);
		}

		internal  void SetMonitor(TransportBase l) {
			state.t = (TransportBase) (l == null ? (Object) null : l);
		}

		internal void SetKeyMonitor(ChannelBase o2) {
			keyMonitor = o2;
		}

		/// <summary>
		/// The secret set is checked before the public set. Either one holding the id is enough.
		/// </summary>
		internal  bool HasUserId(string keyId) {
			bool flag;

			if (
				(state.g != null && state.g.HasUserId(keyId)) 
				|| 
				(state.U != null && state.U.HasUserId(keyId))
				) 
			{
				flag = true;
			}
			else {
				flag = false;
			}

			return flag;
		}

		/// <summary>
		/// Same check as HasUserId, but against subkeys. ExportRevocationCert relies on it.
		/// </summary>
		internal bool ContainsName(string keyId) 
		{
			bool flag;

			if (
				(state.g != null && state.g.HasSubkey(keyId))
				||
				(state.U != null && state.U.HasSubkey(keyId) )
				) 
			{
				flag = true;
			}
			else {
				flag = false;
			}

			return flag;
		}

		/// <summary>
		/// Mode 1 merges the secret set into the public set, and mode 2 merges the other way. Any
		/// other value, or a missing slot, does nothing.
		/// </summary>
		internal void ApplyRevocationMode(int from) {
			if (!HasPublicKey() || !HasSecretKey())
			{
				return;
			}

			if (from == 1)
			{
				state.U.MergeFrom(state.g);
				return;
			}

			if (from == 2) {
				state.g.MergeFrom(state.U);
			}
		}

		/// <summary>
		/// With forSec true and a secret set present, returns the secret set. Otherwise it returns
		/// the public set, falling back to the secret set. Example: forSec false, public empty,
		/// secret present, so the secret set is returned. Both empty means error 508 for either
		/// flag.
		/// </summary>
		private  PgpKey SelectKey(bool forSec) {
			

			return null == state.g || !forSec ? null != state.U ? state.U : null!= state.g ? state.g : throw new OpmlException(508, "No PGPKey, should not happen!") :  state.g;
		}

		/// <summary>
		/// Shares the other key's packet objects rather than copying them. A null slot there
		/// becomes null here.
		/// </summary>
		private  void CopyKeysFrom(IPgpKey k) {
			SetSecretPackets(k.state.g);
			SetPublicPackets(k.state.U);
		}

		/// <summary>
		/// Calls GetDnTag on each filled slot and discards the results. Every key-changing
		/// operation calls this before it checks which slots are present.
		/// </summary>
		private  void RefreshKeys() {
			if (state.U != null) {
				state.U.GetDnTag();
			}

			if (state.g != null) {
				state.g.GetDnTag();
			}
		}


		/// <summary>
		/// Status messages are dropped when no monitor is attached.
		/// </summary>
		private  void SendStatus(String msg) {
			if (state.t != null) {
				state.t.Unregister(msg);
			}
		}

		/// <summary>
		/// The new ring gets the current monitor. A monitor set later through SetMonitor does not
		/// reach this ring.
		/// </summary>
		internal  void CreateKeyRing() {
			state.R = (KeyRing) new KeyRing();
			state.R.SetListener(state.t);
		}

		internal void ReadKeyRings(String pubring, String scrring, String privRing) {
			if (state.R == null) {
				throw new OpmlException(508, "keyring is null, should not happen!");
			}

			// Files are checked before loading, and both steps receive the same three paths.
			state.R.CheckKeyringFiles(pubring, scrring, privRing);
			state.R.LoadKeyFiles(pubring, scrring, privRing);
		}

		internal  void ReadKeyBytes(byte[] pv, int sz) {
			if (state.R == null) {
				throw new OpmlException(508, "keyring is null, should not happen!");
			}

			state.R.LoadKeysFromData(pv, sz);
		}

		/// <summary>
		/// Returns null when the ring has no match, or when the match is not an IPgpKey, because of
		/// the as-cast.
		/// </summary>
		internal  IPgpKey FindKey(string keyId) 
		{
			if (state.R == null) {
				throw new OpmlException(508, "keyring is null, should not happen!");
			}

			return (IPgpKey) state.R.FindKey(keyId);
		}

		/// <summary>
		/// Builds its text in the shared descriptionBuffer, starting with the subkey block in
		/// brackets. A section is written only when its flag is set, and it says "No ..." when that
		/// slot is empty.
		/// </summary>
		public string DescribeKey(bool fileInfoFlag, bool pubKeyFlag, bool privKeyFlag) {

			descriptionBuffer.K();
			descriptionBuffer.O("[KeyId: ");
			WriteSubkeyBlock(descriptionBuffer);
			descriptionBuffer.O("]\r\n");
			
			
			if (privKeyFlag) {
				if (state.g != null) {
					descriptionBuffer.O(">Secret Key:\r\n");
					ArrayList obj = new NamespaceList();
					PgpKey.CollectPackets(state.g, false, (NamespaceList)obj);
					
					Packet.WriteItems(descriptionBuffer, (NamespaceList)obj, fileInfoFlag);
				}
				else {
					descriptionBuffer.O(">No Secret Key\r\n");
				}
			}
			if (pubKeyFlag) {
				if (state.U != null && pubKeyFlag) {
					descriptionBuffer.O(">Public Key:\r\n");

					ArrayList obj = new NamespaceList();
					PgpKey.CollectPackets(state.U, false, (NamespaceList)obj);
					
					Packet.WriteItems(descriptionBuffer, (NamespaceList)obj, fileInfoFlag);
				}
				else {
					descriptionBuffer.O(">No Public Key\r\n");
				}
			}

			return (string) descriptionBuffer.Q();
		}

		/// <summary>
		/// Includes both packet sections with fileInfoFlag set to true.
		/// </summary>
		public override string ToString() {
			return DescribeKey(true, true, true);
		}

		/// <summary>
		/// The secret set comes from PgpKey.CreateKey and the public set is copied from it. The
		/// passphrase is stored so that later operations can run without a monitor.
		/// </summary>
		public static IPgpKey CreateKey(String userId, String passPhrase, int keyWidth, byte pubKeyAlgo, byte secKeyAlgo, byte hashAlgo, int stAlgo, int certIntegrityLvl, int expireTime, bool sensitive) {
			IPgpKey v2 = new IPgpKey();
			v2.state.U = new PgpKey();
			v2.state.g = PgpKey.CreateKey(userId, passPhrase, keyWidth, pubKeyAlgo, secKeyAlgo, hashAlgo, stAlgo, certIntegrityLvl, expireTime, sensitive);
			v2.passphraseBuffer.i(passPhrase);
			v2.state.g.CopyTo(v2.state.U);

			return (IPgpKey) v2;
		}

		/// <summary>
		/// Read by GetUserIdText and ResolvePassphrase, and written by AddUserId and CreateKey.
		/// </summary>
		private ByteBuffer2 passphraseBuffer = new ByteBuffer2();
		
		/// <summary>
		/// Optional callback asked for the passphrase; null means passphraseBuffer is used
		/// directly.
		/// </summary>
		private ChannelBase keyMonitor;
		/// <summary>
		/// Holds the key id from the most recent load or lookup.
		/// </summary>
		private ByteBuffer2 keyIdBuffer = new ByteBuffer2();
		private ByteBuffer2 descriptionBuffer = new ByteBuffer2();

		/// <summary>
		/// Holds the public and secret packet sets, the key ring and the monitor, all read through
		/// the methods above.
		/// </summary>
		private KeyStorage.KeyState state = new KeyStorage.KeyState();
	}
}
