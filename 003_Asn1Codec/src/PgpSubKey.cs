/*
 * Keeps one subkey with its signatures: key material in entry.Stream, a binding SignaturePacket in
 * Options and further signatures in subkeys. The constructor leaves entry.Stream null, so
 * SetKeyMaterial must run before the methods that call into it. VerifySubkeySignature records its
 * outcome in entry.Index: 1 is unchecked, 2 verified and 4 no binding signature. CopyStateTo
 * copies everything into another instance, optionally reduced to public material.
 */
using System;
using System.Collections;

namespace Asn1Codec {
internal sealed class PgpSubKey : ConnectionBase, System.ICloneable
{
	private NamespaceList subkeys;
	private JarFileBuilder.PendingEntry entry;
	public PgpSubKey() : base() {
		entry = new JarFileBuilder.PendingEntry();
		this.Options = new SignaturePacket();
		this.subkeys = new NamespaceList();
		object temp = new ByteBuffer2(); this.entry.Header = (temp as ByteBuffer2);
		temp = new ByteBuffer2(); this.entry.Body = (temp as ByteBuffer2);
		int num = 1;
		this.entry.Index = num;
		((Packet)Options).Reset();
		Packet packet = null; entry.Stream = (packet as PublicKeyPacket);
	}

	public void SetKeyMaterial(PublicKeyPacket key) {
		// Material whose GetTag2 is 7 is held as a SecretSubkeyPacket, and anything else as a
		// PublicSubkeyPacket. The source's tag and data are then appended into the new packet.
		if (7 == ((Packet)key).GetTag2()) {
			object created = new SecretSubkeyPacket();
			this.entry.Stream = (PublicKeyPacket)created;
		} else {
			object created = new PublicSubkeyPacket();
			this.entry.Stream = (created as PublicKeyPacket);
		}
		entry.Stream.Append(key.GetDnTag(), ((Packet)key).GetOsMajor());
	}

	public PublicKeyPacket GetOsMajor() {
		object k = entry.Stream;
		return (k as PublicKeyPacket);
	}

	public void SetPacket(SignaturePacket packet) {
		Options.Append(packet.GetDnTag(), ((Packet)packet).GetOsMajor());
	}

	public bool IsValid3() {
		bool result = Options.HasKeyFlags();
		return result;
	}

	public int GetKeyLength() {
		int key_version = Options.KeyFlags();
		return key_version;
	}

	public void AddSubkeyPacket(SignaturePacket packet) {
		DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(subkeys, packet, '\u0014', 4);
	}

	public void CopySubkeys(NamespaceList list) {
		int i;
		if (!ValueSerializer.IsEmpty(Options))
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(list, Options, '\u01A8', 440);

		for (i = 0; i < subkeys.ItemCount(); i++) {
			Packet k = (SignaturePacket)subkeys.GetItemAt(i);
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(list, k, '\u03E7', 1015);
		}
	}

	public void AddSignature(SecretKeyPacket secretKey, string userId, int expiration) {
		this.Options.SetKeyExpirationTime(expiration);
		// Signs over this subkey's material as returned by GetOsMajor, which is entry.Stream.
		this.Options.SignWithKey(secretKey, userId, this.GetOsMajor());
	}

	public string GetFingerprintString() {
		// Header is reset and refilled on each call. The bytes WriteKeyId puts into a fresh buffer
		// go through CryptoHelper.Dk with their length, and then Header is read back as a string.
		// GetUserIdString does the same with ComputeFingerprint and Body.
		entry.Header.K();
		object k = new ByteBuffer2();
		entry.Stream.WriteKeyId((k as ByteBuffer2));
		CryptoHelper.Dk(((ByteBuffer2)k).j(), ((ByteBuffer2)k).S(), this.entry.Header);
		object text = entry.Header.Q();
		return text as string;
	}

	public string GetUserIdString() {
		this.entry.Body.K();
		object k = new ByteBuffer2();
		this.entry.Stream.ComputeFingerprint((k as ByteBuffer2));
		CryptoHelper.Dk(((ByteBuffer2)k).j(), (k as ByteBuffer2).S(), this.entry.Body);
		object s = this.entry.Body.Q();
		return s as string;
	}

	public int GetKeyBits() {
		int num = entry.Stream.GetAlgorithm();
		return num;
	}

	public int GetKeyVersion() {
		int key_version = entry.Stream.GetTag2();
		return key_version;
	}

	public long GetDnTag() {
		long num = entry.Stream.GetOsMajor();
		return num;
	}

	public int GetPacketSize() {
		int num = Options.KeyExpirationTime();
		return num;
	}

	public void VerifySubkeySignature(PublicKeyPacket signingKey) {
		// States 2 and 4 are final and skip the check. An absent binding signature sets state 4
		// without throwing, and the state becomes 2 only when every checked signature verifies.
		if (this.entry.Index != 2 && this.entry.Index != 4) {
			if (ValueSerializer.IsEmpty(Options))
				this.entry.Index = 4;
			else {
				object i = new ByteBuffer2();
				signingKey.WriteKeyId((i as ByteBuffer2));
				// The binding signature must verify with the signing key. Of the further signatures,
				// only those whose first 8 bytes match the signing key's ID are checked; the others
				// are skipped, not rejected.
				if (!Options.VerifyWithKey(signingKey, (Packet)entry.Stream)) {
					throw new PgpException(119, "Subkey signature is not valid!");
				}
				int j = 0;
				while (j < subkeys.ItemCount()) {
					Packet k = (SignaturePacket)(subkeys.GetItemAt(j));
					if (((i as ByteBuffer2).u((k as SignaturePacket).GetNetVersion(), 8)) && (!(k as SignaturePacket).VerifyWithKey(signingKey, (Packet)entry.Stream))) {
						throw new PgpException(119, "Subkey signature is not valid!");
					}
					j++;
				}
				this.entry.Index = 2;
			}
		}
	}

	public bool GetNetVersion()
	{
		int n = 0;
		while (n < subkeys.ItemCount())
		{
			// Returns true as soon as one further signature has type value 40; the binding
			// signature in Options is not examined.
			if (((SignaturePacket)(subkeys.GetItemAt(n))).SignatureType() == 40) {
			    return true;
			}
			n++;
		}
		return false;
	}

	public void CopySubkeysFrom(PgpSubKey other) {
		// Data flows from this instance to other: other's list goes through ClearArrayList and is
		// then refilled with this instance's packets, while this.subkeys is only read.
		System.Collections.ArrayList temp = other.subkeys;
		object source = this.subkeys;
		HashWriter.ClearArrayList<System.Collections.ArrayList>(temp, 561, 594);
		int i = 0;
		while (i < (source as NamespaceList).ItemCount()) {
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>((NamespaceList)temp, (Packet)((source as NamespaceList).GetItemAt(i)), '\u02E3', 755);
			i++;
		}
	}

	public override object Clone() {
		System.ICloneable k = new PgpSubKey();
		this.CopyStateTo((k as PgpSubKey), false);
		object o = (PgpSubKey)k;
		return o;
	}

	public void CopyStateTo(PgpSubKey target, bool publicOnly) {
		target.entry.Index = this.entry.Index;
		// Unless publicOnly is set, secret material (GetTag2 7) is passed through as it is;
		// otherwise a PublicSubkeyPacket is rebuilt from GetDnTag and GetHeaderLength. The
		// target's existing signatures are not cleared, so on a non-fresh target this appends to
		// them. Clone uses a fresh target with publicOnly false.
		if (entry.Stream != null) {
			if (!publicOnly && ((Packet)entry.Stream).GetTag2() == 7) {
				target.SetKeyMaterial(entry.Stream);
			} else {
				PublicKeyPacket key = new PublicSubkeyPacket();
				key.Append(entry.Stream.GetDnTag(), entry.Stream.GetHeaderLength());
				target.SetKeyMaterial(key);
			}
		}
		target.SetPacket(Options);

		int i;
		for (i = 0; i < subkeys.ItemCount(); i++) {
			object copy = new SignaturePacket();
			Packet packet = (SignaturePacket)subkeys.GetItemAt(i);
			((SignaturePacket)copy).Append(((SignaturePacket)packet).GetDnTag(), ((Packet)packet).GetOsMajor());
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(target.subkeys, (SignaturePacket)copy, '\u0245', 597);
		}
	}
}
} // namespace Asn1Codec
