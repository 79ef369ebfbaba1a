/*
 * Keeps one user identity and its signatures: text in context.Context, a primary SignaturePacket
 * in primaryKey, and further SignaturePackets in subkeys. Index i in subkeys lines up with byte i
 * of context.Node and entry i of labels. SetKeyPacket routes each incoming signature by creation
 * time, AddUserId creates and signs the primary, and VerifyUserIdSignature checks it against a
 * public key. The state field records that check: 2 means signed or verified, 4 means there is no
 * primary, and otherwise it is 1 or the flag SetKeyPacket stored.
 */
using System;
using System.Collections;

namespace Asn1Codec {
internal sealed class PgpKey2 : ConnectionBase, System.ICloneable {
	private int state;
	private SignaturePacket primaryKey;
	private NamespaceList subkeys;
	private FormVariableList labels;
	private FourFieldSequence.NodeContext context;
	// constructor
	public PgpKey2() : base() {
		this.context = new FourFieldSequence.NodeContext();
		this.context.Context = new TextValue();
		this.primaryKey = new SignaturePacket();
		this.subkeys = new NamespaceList();
		object temp = new ByteBuffer2(); this.context.Node = (temp as ByteBuffer2);
		this.labels = new FormVariableList();
		temp = new ByteBuffer2(); this.context.Parent = (temp as ByteBuffer2);
		this.state = 1;
		((Packet)primaryKey).Reset();
	}

	public void SetPublicKey(TextValue value) {
		this.context.Context.Append(((Packet)value).GetDnTag(), value.GetOsMajor());
		// Resetting state to 1 makes VerifyUserIdSignature check again against the new text.
		this.state = 1;
	}

	public TextValue GetPublicKey() {
		TaggedValue value = context.Context;
		return (TextValue)value;
	}

	public string GetFingerprint() {
		IConvertible text = context.Context.GetText();
		return (string)text;
	}

	public int GetPacketCount() {
		// This returns the primary signature's key-expiration value, not a count, and 0 when no
		// primary is present. The neighbouring getters likewise each read one primary field and
		// fall back to 0.
		int result = !ValueSerializer.IsEmpty(primaryKey) ? primaryKey.KeyExpirationTime() : 0;
		return result;
	}

	public void WriteKeyPacket(ByteBuffer2 output) {
	    if (ValueSerializer.IsEmpty(primaryKey)) {
	        // With no primary, the PgpConstants default sets are passed to output.f with their
	        // full lengths: 8, 7 and 4 entries.
	        output.f(PgpConstants.CipherAlgorithms, 8);
	    } else
	    	primaryKey.WritePreferredSymmetric(output);
	}

	public void WriteUserPacket(ByteBuffer2 output) {
	    if (ValueSerializer.IsEmpty(primaryKey))
	    	output.f(PgpConstants.SignatureTypes, 7);
	   	else
			primaryKey.WritePreferredHash(output);
	}

	public void WriteTrustPacket(ByteBuffer2 output) {
		if (ValueSerializer.IsEmpty(primaryKey))
			output.f(PgpConstants.CompressionAlgorithms, 4);
		else
	    	primaryKey.WritePreferredCompression(output);
	}

	public int GetCreationTime() {
		int result = !ValueSerializer.IsEmpty(primaryKey) ? primaryKey.KeyFlags() : 0;
		return result;
	}

	public int GetValidity() {
		int result = !ValueSerializer.IsEmpty(primaryKey) ? primaryKey.Features() : 0;
		return result;
	}

	public bool HasSecretKey() {
		return !ValueSerializer.IsEmpty(primaryKey) && primaryKey.HasKeyFlags();
	}

	public void SetKeyPacket(SignaturePacket packet, int flag) {
		// A packet goes to the primary slot when there is none yet or when the current primary is
		// not newer. For a primary created at 200, a packet at 300 is appended into the primary
		// and state becomes flag. A packet at 100 goes to the list instead, and flag is kept as
		// its byte.
		if (ValueSerializer.IsEmpty(primaryKey) || !IsNewer(packet)) {
			this.state = flag;
			primaryKey.Append(packet.GetDnTag(), ((Packet)packet).GetOsMajor());
		}
		else
			this.AddPacket(packet, flag);
	}

	public void AddPacket(SignaturePacket packet, int flag) {
		// Each added packet also gets one flag byte (flag & 0xFF) and one empty label at the same
		// index, which GetKeyFlag and GetIdentityAt rely on.
		Packet copy = new SignaturePacket();
		((SignaturePacket)copy).Append(packet.GetDnTag(), ((Packet)packet).GetOsMajor());
		DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(subkeys, (SignaturePacket)copy, 'V', 70);
		this.context.Node.b((byte)(flag & 0xFF));
		this.labels.j("");
	}

	public bool IsSameKey(PgpKey2 other) {
		bool result = IsNewer(other.primaryKey);
		return result;
	}
	public bool IsNewer(SignaturePacket packet) {
		bool result;
	    // An empty primary is never newer, and a non-empty primary counts as newer than an empty
	    // packet. Otherwise a strictly greater creation time wins, so equal times give false.
	    if (ValueSerializer.IsEmpty(primaryKey))
	    	result = false;
	    else if (ValueSerializer.IsEmpty(packet))
	        result = true;
	    else
	        result = this.primaryKey.CreationTime() > packet.CreationTime();

		return result;
	}

	public void CopyPacketsTo(NamespaceList list) {
		if (!ValueSerializer.IsEmpty(primaryKey))
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(list, primaryKey, '\u031B', 779);

		int i;
		for (i = 0; i < subkeys.ItemCount(); i++) {
			object temp = (Packet)subkeys.GetItemAt(i);
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(list, (temp as Packet), '\u0386', 918);
		}
	}

	public void AddUserId(SecretKeyPacket secretKey, string userId, int expiration) {

		// A missing primary is set up once: signature type 0x13 and subpacket argument 19 are the
		// same value, key flags are 15 and the hash is SignatureTypes[0]. State 2 marks it as
		// already valid, so VerifyUserIdSignature skips it.
		if (ValueSerializer.IsEmpty(primaryKey)) {
			primaryKey.SetSignatureType(0x13);
			primaryKey.BuildSubpackets(19);
			primaryKey.SetKeyFlags(15);
			primaryKey.SetHashAlgorithm(PgpConstants.SignatureTypes[0]);
			this.state = 2;
		}

		primaryKey.SetKeyExpirationTime(expiration);
		primaryKey.SignWithKey(secretKey, userId, this.context.Context);
	}

	public bool IsEmpty() {
		// Returns true when a primary signature is present, which is the inverse of
		// ValueSerializer.IsEmpty on it.
		bool result = !ValueSerializer.IsEmpty(primaryKey);
		return result;
	}

	public long GetOsMajor() {
		long result = !ValueSerializer.IsEmpty(primaryKey) ? primaryKey.CreationTime() : CryptoHelper.P();
		return result;
	}

	public int GetDnTag() {
		int result = !ValueSerializer.IsEmpty(primaryKey) ? primaryKey.GetTag() : 1;
		return result;
	}

	public int GetKeyUsage() {
	    int result = !ValueSerializer.IsEmpty(primaryKey) ? primaryKey.HashAlgorithm() : 2;
	    return result;
	}

	public int GetSubkeyTotal() {
		int result = subkeys.ItemCount();
		return result;
	}

	public SignaturePacket GetPacketAt(int index) {
		if (index < 0 || index >= this.subkeys.ItemCount()) {
			throw new PgpException(508, "Invalid index, should not happen!");
		}

		object result = (SignaturePacket)this.subkeys.GetItemAt(index);
		return (SignaturePacket)result;
	}

	public int GetKeyFlag(int index) {
		if (index < 0 || index >= this.context.Node.S()) {
			throw new PgpException(508, "Invalid index, should not happen!");
		}

		int result = (context.Node.j())[index];
		return result;
	}

	public void SetKeyFlag(int index, int value) {

		if (index < 0 || index >= this.context.Node.S()) {
			throw new PgpException(508, "Invalid index, should not happen!");
		}
		this.context.Node.P(index, (byte)(value & 0xFF));
	}

	public string GetUserIdAt(int index) {
	    // context.Parent is scratch space reused by every call. It is reset before GetPacketAt
	    // validates the index, then given the packet's GetNetVersion bytes with length 8 through
	    // CryptoHelper.Dk, and finally read back as text.
	    this.context.Parent.K();
		object packet = GetPacketAt(index);
		
	    CryptoHelper.Dk((packet as SignaturePacket).GetNetVersion(), 8, this.context.Parent);
	    object result = this.context.Parent.Q();
	    return result as string;
	}

	public string GetIdentityAt(int index) {
		if (index < 0 || index >= this.labels.r()) {
			throw new PgpException(508, "Invalid index, should not happen!");
		}

		object result = labels.a(index);
		return result as string;
	}

	public void SetIdentityAt(int index, string value) {
		if (index < 0 || index >= this.labels.r()) {
			throw new PgpException(508, "Invalid index, should not happen!");
		}
		labels.l(index, value);
	}

	public long GetPacketTimestamp(int index) {
		object packet = GetPacketAt(index);
		long c = (packet as SignaturePacket).CreationTime();
		return c;
	}

	public int GetPacketLength(int index) {
		object packet = GetPacketAt(index);
		int v = ((SignaturePacket)packet).SignatureType();
		return v;
	}

	public int GetPacketFlags(int index) {
		object packet = GetPacketAt(index);
		int atype = (packet as SignaturePacket).GetTag();
		return atype;
	}

	public int GetPacketVersion(int index) {
		object packet = GetPacketAt(index);
		int ktype = ((SignaturePacket)packet).HashAlgorithm();
		return ktype;
	}

	public void VerifyUserIdSignature(PublicKeyPacket key) {
		// States 2 and 4 mean the check is settled, so they are skipped. Any other state,
		// including a flag from SetKeyPacket, triggers verification of the primary over
		// context.Context, which throws 119 on failure.
		if (this.state != 2 && this.state != 4) {
			if (ValueSerializer.IsEmpty(primaryKey))
				this.state = 4;
			else if (!primaryKey.VerifyWithKey(key, (Packet)this.context.Context))
				throw new PgpException(119, "UserId signature is not valid!");
			else
				this.state = 2;
		}
	}

	public override object Clone() {
		// The copy's primary is empty, so SetKeyPacket takes the primary path and carries this
		// state across. List packets are rebuilt into new SignaturePacket instances, and the flag
		// buffer, labels and context.Parent are copied afterwards in bulk.
		ConnectionBase copy = new PgpKey2();
		((PgpKey2)copy).SetPublicKey(this.context.Context);
		((PgpKey2)copy).SetKeyPacket(primaryKey, state);

		int i;
		for (i = 0; i < subkeys.ItemCount(); i++) {
			Packet packet = new SignaturePacket();
			Packet temp = (SignaturePacket)(subkeys.GetItemAt(i));
			((SignaturePacket)packet).Append(((SignaturePacket)temp).GetDnTag(), ((Packet)temp).GetOsMajor());
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(((PgpKey2)copy).subkeys, (SignaturePacket)packet, '\u0270', 608);
		}

		((PgpKey2)copy).context.Node.X(this.context.Node.j(), this.context.Node.S());

		for (i = 0; i < this.labels.r(); i++)
			((PgpKey2)copy).labels.N(this.labels.a(i), this.labels.t(i));

		((PgpKey2)copy).context.Parent.X(this.context.Parent.j(), this.context.Parent.S());

		object o = ((PgpKey2)copy);
		return o;
	}
}
} // namespace Asn1Codec
