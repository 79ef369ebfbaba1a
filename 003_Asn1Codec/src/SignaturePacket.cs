using System;

namespace Asn1Codec
{
	/// <summary>
	/// Holds a signature's version, type, algorithms, subpacket lists and signature values. It
	/// builds the digest a signature covers from a key or packet, then signs or verifies that
	/// digest. It reads and writes the packet body for versions 3 and 4 only. Position serves as
	/// the signature type, Items as the hashed subpacket list, Encoded as the version 3 issuer id,
	/// and Flags2 as the end of the hashed span of the body.
	/// </summary>
	internal sealed class SignaturePacket : Packet
	{
		/// <summary>
		/// Only 3 or 4 pass EnsureVersionSupported. The value picks the body layout in WriteBody
		/// and OnFinish, and the hashed trailer in ComputeHash and ComputeSignedHash.
		/// </summary>
		private int version;
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		/// <summary>
		/// These subpackets are written after the hashed span, so they are not fed into the digest;
		/// FindSubpacket consults them only after the hashed list.
		/// </summary>
		private NamespaceList unhashedSubpackets;
		/// <summary>
		/// Second signature value part. SignDigest fills it when the public-key algorithm is 17,
		/// and OnFinish reads it back only if body data remains after the first part.
		/// </summary>
		private ByteBuffer2 signedData2;
		/// <summary>
		/// Read and written only in the version 3 layout; for version 4, CreationTime() reads
		/// subpacket 2 instead.
		/// </summary>
		private long creationTime;
		/// <summary>
		/// A holds the left hash bytes that VerifyDigest compares against the digest; B holds the
		/// first (or only) signature value part.
		/// </summary>
		private InflaterStream.StreamPair signedParts;

		/// <summary>
		/// Defaults are tag 2, version 4, signature type 0, public-key algorithm 1, hash algorithm
		/// 2, Flags2 0, and a creation time from CryptoHelper.P(). Both subpacket lists and all
		/// buffers are allocated here, so later setters and parsers find them in place.
		/// </summary>
		public SignaturePacket()
		{
			Items = new NamespaceList();
			unhashedSubpackets = new NamespaceList();
			signedParts.A = new ByteBuffer2();
			signedParts.B = new ByteBuffer2();
			signedData2 = new ByteBuffer2();
			Encoded = new ByteBuffer2();
			// base.SetTag is called explicitly because this class's own SetTag sets the signature
			// version, not the packet tag.
			base.SetTag(2);
			version = 4;
			Position = 0;
			publicKeyAlgorithm = 1;
			hashAlgorithm = 2;
			Flags2 = 0;
			creationTime = CryptoHelper.P();
		}

		/// <summary>
		/// Each getter in this class calls Process() before it reads a field; keep that order when
		/// adding new ones.
		/// </summary>
		public int Version()
		{
			Process();
			return version;
		}

		/// <summary>
		/// Sets the signature version, not the packet tag. Values other than 3 or 4 throw
		/// PgpException 108 before anything changes. A version of 3 or less also calls
		/// SetEnabled(false), and a repeated value is ignored.
		/// </summary>
		public void SetTag(int value)
		{
			if (version != value)
			{
				EnsureVersionSupported(value);
				version = value;
				if (version <= 3)
				{
					SetEnabled(false);
				}
				// base.Start() is the base-class member, distinct from this class's Start() that
				// returns the hashed list; every setter here calls it after a change.
				base.Start();
			}
		}

		public int SignatureType()
		{
			Process();
			return Position;
		}

		public void SetSignatureType(int value)
		{
			if (Position != value)
			{
				Position = value;
				base.Start();
			}
		}

		/// <summary>
		/// Returns the public-key algorithm despite its name; SignDigest checks it for 17 to decide
		/// whether to split the signature in two.
		/// </summary>
		public int GetTag()
		{
			Process();
			return publicKeyAlgorithm;
		}

		public void SetPublicKeyAlgorithm(int value)
		{
			if (publicKeyAlgorithm != value)
			{
				publicKeyAlgorithm = value;
				base.Start();
			}
		}

		public int HashAlgorithm()
		{
			Process();
			return hashAlgorithm;
		}

		public void SetHashAlgorithm(int value)
		{
			if (hashAlgorithm != value)
			{
				hashAlgorithm = value;
				base.Start();
			}
		}

		/// <summary>
		/// Returns the hashed subpacket list (Items). Setters that add new subpackets use it, so
		/// new entries land in the hashed area.
		/// </summary>
		public NamespaceList Start()
		{
			Process();
			return Items as NamespaceList;
		}

		public NamespaceList UnhashedSubpackets()
		{
			Process();
			return unhashedSubpackets as NamespaceList;
		}

		/// <summary>
		/// The two-byte left hash is set in SignDigest and copied from the body in OnFinish.
		/// </summary>
		public byte[] LeftHash()
		{
			Process();
			return signedParts.A.j() as byte[];
		}

		public int LeftHashLength()
		{
			Process();
			return signedParts.A.S();
		}

		public void AppendLeftHash(byte[] data, int length)
		{
			signedParts.A.X(data, length);
			base.Start();
		}

		/// <summary>
		/// Returns the first signature value part (signedParts.B), despite its name.
		/// </summary>
		public byte[] Reset()
		{
			Process();
			return signedParts.B.j() as byte[];
		}

		public int SignedData1Length()
		{
			Process();
			return signedParts.B.S();
		}

		/// <summary>
		/// Returns the second signature value part (signedData2); GetEnabled is its companion read
		/// of the same buffer.
		/// </summary>
		public byte[] GetOsMajor()
		{
			Process();
			return signedData2.j() as byte[];
		}

		public int GetEnabled()
		{
			Process();
			return signedData2.S();
		}

		/// <summary>
		/// Returns Flags2, the end of the hashed span of the body, after Process() and GetDnTag().
		/// ComputeHash and ComputeSignedHash hash that many leading body bytes and then write the
		/// value itself in the trailer.
		/// </summary>
		public int GetTag2()
		{
			Process();
			GetDnTag();
			return Flags2;
		}

		/// <summary>
		/// A creation time subpacket is always added; for signature types 16 through 19, five
		/// preference subpackets follow. Example: type 19 gets six subpackets, while type 24 gets
		/// only the creation time.
		/// </summary>
		public void BuildSubpackets(int signatureType)
		{
			TaggedValue created = (CreationTimePacket)CreateSubpacket(2, false);
			created.SetTimestamp(CryptoHelper.P());
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Items, created as CreationTimePacket, 'ͯ', 895);
			// Types below 16 or above 19 stop after the creation time.
			if (signatureType < 16 || signatureType > 19)
			{
				return;
			}
			TaggedValue symmetric = (PreferredSymmetricPacket)CreateSubpacket(11, false);
			(symmetric as PreferredSymmetricPacket).SetBytes(CryptoHelper.O(), CryptoHelper.K());
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Items, symmetric as PreferredSymmetricPacket, 'l', 124);
			TaggedValue hash = (PreferredHashPacket)CreateSubpacket(21, false);
			(hash as PreferredHashPacket).SetBytes(CryptoHelper.N(), CryptoHelper.a());
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Items, hash as PreferredHashPacket, '˘', 712);
			TaggedValue compression = (PreferredCompressionPacket)CreateSubpacket(22, false);
			(compression as PreferredCompressionPacket).SetBytes(CryptoHelper.m(), CryptoHelper.Y());
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Items, compression as PreferredCompressionPacket, 'Ư', 447);
			TaggedValue features = (PublicKeyPacket2)CreateSubpacket(30, false);
			// Subpacket 30 is given the single byte 1 and subpacket 23 the single byte 0x80, both
			// through this array.
			byte[] value = new byte[1];
			value[0] = 1;
			(features as PublicKeyPacket2).SetBytes(value, 1);
			DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Items, features as PublicKeyPacket2, 'Σ', 947);
			TaggedValue keyServerPrefs = (KeyServerPrefsPacket)CreateSubpacket(23, false);
			value[0] = 0x80;
			keyServerPrefs.SetBytes(value, 1);
			Items.Add(keyServerPrefs as KeyServerPrefsPacket);
		}

		/// <summary>
		/// Adds the signature fields on top of whatever the caller already fed into hash, then
		/// checks the result against key.
		/// </summary>
		public bool VerifyWithHash(PublicKeyPacket key, System.Security.Cryptography.HashAlgorithm hash)
		{
			ByteBuffer2 digest = new ByteBuffer2();
			ComputeHash(hash, digest);
			return VerifyDigest(key, digest.j(), digest.S());
		}

		/// <summary>
		/// Hashes key and target and verifies with that same key.
		/// </summary>
		public bool VerifyWithKey(PublicKeyPacket key, Packet target)
		{
			ByteBuffer2 digest = new ByteBuffer2();
			ComputeSignedHash(key, target, digest);
			return VerifyDigest(key, digest.j(), digest.S());
		}

		/// <summary>
		/// Hashes key and target like VerifyWithKey but verifies with signer, so the key whose
		/// material is hashed and the key that signed can differ.
		/// </summary>
		public bool VerifyWithSigner(PublicKeyPacket signer, PublicKeyPacket key, Packet target)
		{
			ByteBuffer2 digest = new ByteBuffer2();
			ComputeSignedHash(key, target, digest);
			return VerifyDigest(signer, digest.j(), digest.S());
		}

		/// <summary>
		/// The version is taken from secretKey.GetCritical() before hashing, because ComputeHash
		/// picks the trailer by version; a value other than 3 or 4 throws 108.
		/// </summary>
		public void SignWithHash(SecretKeyPacket secretKey, string password, System.Security.Cryptography.HashAlgorithm hash)
		{
			ByteBuffer2 digest = new ByteBuffer2();
			SetTag(secretKey.GetCritical());
			ComputeHash(hash, digest);
			SignDigest(secretKey, password, digest.j(), digest.S());
		}

		public void SignWithKey(SecretKeyPacket secretKey, string password, Packet target)
		{
			ByteBuffer2 digest = new ByteBuffer2();
			SetTag(secretKey.GetCritical());
			// The secret key is cast to PublicKeyPacket so its public part is hashed as the
			// primary key.
			ComputeSignedHash((PublicKeyPacket)secretKey, target, digest);
			SignDigest(secretKey, password, digest.j(), digest.S());
		}

		public void SignWithSigner(SecretKeyPacket secretKey, PublicKeyPacket key, string password, Packet target)
		{
			ByteBuffer2 digest = new ByteBuffer2();
			SetTag(secretKey.GetCritical());
			ComputeSignedHash(key, target, digest);
			SignDigest(secretKey, password, digest.j(), digest.S());
		}

		/// <summary>
		/// Issuer key id: version 3 keeps it in Encoded, while version 4 reads subpacket 16 from
		/// either list and returns ProtocolConstants.EmptyBytes when none exists.
		/// </summary>
		public byte[] GetNetVersion()
		{
			if (Version() == 3)
			{
				return Encoded.j() as byte[];
			}
			IssuerFingerprintPacket issuer = (IssuerFingerprintPacket)FindSubpacket(16);
			return issuer == null ? ProtocolConstants.EmptyBytes : issuer.GetDnTag() as byte[];
		}

		/// <summary>
		/// A new issuer subpacket goes to the unhashed list. The id is also put into Encoded, so
		/// version 3 encoding and GetNetVersion see it whichever version is active.
		/// </summary>
		public void AddIssuerFingerprint(byte[] keyId, int length)
		{
			IssuerFingerprintPacket issuer = (IssuerFingerprintPacket)FindSubpacket(16);
			if (issuer == null)
			{
				IssuerFingerprintPacket created = (IssuerFingerprintPacket)CreateSubpacket(16, false);
				created.SetKeyId(keyId, length);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(UnhashedSubpackets(), created, 'Ĝ', 268);
			}
			else
			{
				issuer.SetKeyId(keyId, length);
			}
			Encoded.X(keyId, length);
			base.Start();
		}

		/// <summary>
		/// Version 3 uses the field read from the body; version 4 uses subpacket 2 and gives 0 when
		/// it is absent.
		/// </summary>
		public long CreationTime()
		{
			if (Version() == 3)
			{
				return creationTime;
			}
			CreationTimePacket created = (CreationTimePacket)FindSubpacket(2);
			return created == null ? 0L : created.GetTimestamp();
		}

		/// <summary>
		/// 0 stands for no expiration, both for version 3 and for a missing subpacket 9.
		/// </summary>
		public int KeyExpirationTime()
		{
			if (Version() == 3)
			{
				return 0;
			}
			KeyExpirationPacket expiration = (KeyExpirationPacket)FindSubpacket(9);
			return expiration == null ? 0 : expiration.GetSeconds();
		}

		/// <summary>
		/// A positive value creates or updates subpacket 9 in the hashed list; zero or a negative
		/// value removes an existing one and never creates it. Example: SetKeyExpirationTime(0)
		/// with no subpacket changes no list but still calls base.Start().
		/// </summary>
		public void SetKeyExpirationTime(int seconds)
		{
			KeyExpirationPacket expiration = (KeyExpirationPacket)FindSubpacket(9);
			if (expiration == null && seconds > 0)
			{
				KeyExpirationPacket created = (KeyExpirationPacket)CreateSubpacket(9, false);
				created.SetSeconds(seconds);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Start(), created, 'Ȳ', 546);
			}
			else
			{
				if (expiration != null)
				{
					if (seconds <= 0)
					{
						LineReader.RemoveItem<System.Collections.ArrayList, object>(Start(), expiration, '͞', '̇');
					}
					else
					{
						expiration.SetSeconds(seconds);
					}
				}
			}
			base.Start();
		}

		public bool HasKeyFlags()
		{
			return Version() != 3 && FindSubpacket(27) != null;
		}

		/// <summary>
		/// Returns 15 for version 3 or when subpacket 27 is missing; otherwise it returns only the
		/// low 8 bits of that subpacket's first byte.
		/// </summary>
		public int KeyFlags()
		{
			if (Version() == 3)
			{
				return 15;
			}
			MarkerPacket keyFlags = (MarkerPacket)FindSubpacket(27);
			if (keyFlags == null)
			{
				return 15;
			}
			return keyFlags.GetBytes()[0] & 255;
		}

		/// <summary>
		/// Unlike the other readers, this one does not test the version; 0 means there is no
		/// subpacket 30.
		/// </summary>
		public int Features()
		{
			PublicKeyPacket2 features = (PublicKeyPacket2)FindSubpacket(30);
			if (features == null)
			{
				return 0;
			}
			return features.GetBytes()[0] & 255;
		}

		/// <summary>
		/// Only the low 8 bits of flags are stored; for example, 0x1FF becomes 0xFF.
		/// </summary>
		public void SetKeyFlags(int flags)
		{
			byte[] value = new byte[1];
			value[0] = (byte)(flags & 255);
			MarkerPacket keyFlags = (MarkerPacket)FindSubpacket(27);
			if (keyFlags == null)
			{
				MarkerPacket created = (MarkerPacket)CreateSubpacket(27, false);
				created.SetBytes(value, 1);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Start(), created, 'Κ', 906);
			}
			else
			{
				keyFlags.SetBytes(value, 1);
			}
			base.Start();
		}

		/// <summary>
		/// Subpacket 12 backs both RevocationKey and IsSensitive, so the setter for either creates
		/// that same subpacket when it is absent.
		/// </summary>
		public byte[] RevocationKey()
		{
			if (Version() == 3)
			{
				return ProtocolConstants.EmptyBytes;
			}
			RevocationKeyPacket revocationKey = (RevocationKeyPacket)FindSubpacket(12);
			return revocationKey == null ? ProtocolConstants.EmptyBytes : revocationKey.e() as byte[];
		}

		public void SetRevocationKey(byte[] key, int length)
		{
			RevocationKeyPacket revocationKey = (RevocationKeyPacket)FindSubpacket(12);
			if (revocationKey == null)
			{
				RevocationKeyPacket created = (RevocationKeyPacket)CreateSubpacket(12, false);
				created.b(key, length);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Start(), created, '̆', 790);
			}
			else
			{
				revocationKey.b(key, length);
			}
			base.Start();
		}

		public bool IsSensitive()
		{
			if (Version() == 3)
			{
				return false;
			}
			RevocationKeyPacket revocationKey = (RevocationKeyPacket)FindSubpacket(12);
			return revocationKey != null && revocationKey.W();
		}

		public void SetSensitive(bool sensitive)
		{
			RevocationKeyPacket revocationKey = (RevocationKeyPacket)FindSubpacket(12);
			if (revocationKey == null)
			{
				RevocationKeyPacket created = (RevocationKeyPacket)CreateSubpacket(12, false);
				created.K(sensitive);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Start(), created, '̌', 796);
			}
			else
			{
				revocationKey.K(sensitive);
			}
			base.Start();
		}

		/// <summary>
		/// A missing subpacket 7 and version 3 both count as revocable, which is why SetRevocable
		/// creates the subpacket only for false.
		/// </summary>
		public bool IsRevocable()
		{
			if (Version() == 3)
			{
				return true;
			}
			RevocablePacket revocable = (RevocablePacket)FindSubpacket(7);
			return revocable == null || revocable.t();
		}

		/// <summary>
		/// Requesting true with no subpacket leaves the lists unchanged; an existing subpacket is
		/// updated either way.
		/// </summary>
		public void SetRevocable(bool revocable)
		{
			RevocablePacket existing = (RevocablePacket)FindSubpacket(7);
			if (existing == null && !revocable)
			{
				RevocablePacket created = (RevocablePacket)CreateSubpacket(7, false);
				created.SetBool(revocable);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Start(), created, 'ù', 233);
			}
			else
			{
				if (existing != null)
				{
					existing.SetBool(revocable);
				}
			}
			base.Start();
		}

		/// <summary>
		/// Subpacket 29 holds both the reason code and the reason text; 0 and "" mean none.
		/// </summary>
		public int RevocationReasonCode()
		{
			if (Version() == 3)
			{
				return 0;
			}
			RevocationReasonPacket reason = (RevocationReasonPacket)FindSubpacket(29);
			return reason == null ? 0 : reason.m();
		}

		public void SetRevocationReasonCode(int code)
		{
			RevocationReasonPacket reason = (RevocationReasonPacket)FindSubpacket(29);
			if (reason == null)
			{
				RevocationReasonPacket created = (RevocationReasonPacket)CreateSubpacket(29, false);
				created.P(code);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Start(), created, 'ʸ', 680);
			}
			else
			{
				reason.P(code);
			}
			base.Start();
		}

		public string RevocationReason()
		{
			if (Version() == 3)
			{
				return "";
			}
			RevocationReasonPacket reason = (RevocationReasonPacket)FindSubpacket(29);
			return reason == null ? "" : reason.f() as string;
		}

		public void SetRevocationReason(string text)
		{
			RevocationReasonPacket reason = (RevocationReasonPacket)FindSubpacket(29);
			if (reason == null)
			{
				RevocationReasonPacket created = (RevocationReasonPacket)CreateSubpacket(29, false);
				created.G(text);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(Start(), created, 'o', 127);
			}
			else
			{
				reason.G(text);
			}
			base.Start();
		}

		/// <summary>
		/// Version 3 or a missing subpacket 11 falls back to PgpConstants.CipherAlgorithms with
		/// count 8. The hash and compression writers below follow the same pattern with counts 7
		/// and 4.
		/// </summary>
		public void WritePreferredSymmetric(ByteBuffer2 output)
		{
			if (Version() == 3)
			{
				output.f(PgpConstants.CipherAlgorithms, 8);
				return;
			}
			PreferredSymmetricPacket preferred = (PreferredSymmetricPacket)FindSubpacket(11);
			if (preferred == null)
			{
				output.f(PgpConstants.CipherAlgorithms, 8);
			}
			else
			{
				output.f(preferred.GetBytes(), preferred.Process());
			}
		}

		public void WritePreferredHash(ByteBuffer2 output)
		{
			if (Version() == 3)
			{
				output.f(PgpConstants.SignatureTypes, 7);
				return;
			}
			PreferredHashPacket preferred = (PreferredHashPacket)FindSubpacket(21);
			if (preferred == null)
			{
				output.f(PgpConstants.SignatureTypes, 7);
			}
			else
			{
				output.f(preferred.GetBytes(), preferred.Process());
			}
		}

		public void WritePreferredCompression(ByteBuffer2 output)
		{
			if (Version() == 3)
			{
				output.f(PgpConstants.CompressionAlgorithms, 4);
				return;
			}
			PreferredCompressionPacket preferred = (PreferredCompressionPacket)FindSubpacket(22);
			if (preferred == null)
			{
				output.f(PgpConstants.CompressionAlgorithms, 4);
			}
			else
			{
				output.f(preferred.GetBytes(), preferred.Process());
			}
		}

		/// <summary>
		/// Only versions 3 and 4 pass; any other value throws PgpException 108 with a message
		/// naming the value.
		/// </summary>
		private void EnsureVersionSupported(int value)
		{
			if (value != 3 && value != 4)
			{
				ByteBuffer2 message = new ByteBuffer2();
				message.i("Do not support version ");
				message.S(value);
				message.O("  signature packet");
				throw new PgpException(108, message.Q());
			}
		}

		/// <summary>
		/// Hashed subpackets are searched before unhashed ones, so a hashed subpacket of the
		/// same type hides an unhashed one.
		/// </summary>
		private Packet FindSubpacket(int type)
		{
			NamespaceList list = Start();
			for (int index = 0; index < list.ItemCount(); index++)
			{
				Packet subpacket = (Packet)list.GetItemAt(index);
				if (subpacket.GetTag2() == type)
				{
					return subpacket;
				}
			}
			list = UnhashedSubpackets();
			for (int index = 0; index < list.ItemCount(); index++)
			{
				Packet subpacket = (Packet)list.GetItemAt(index);
				if (subpacket.GetTag2() == type)
				{
					return subpacket;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns false at once unless the digest has at least 2 bytes, the stored left hash has
		/// exactly 2, and both match the digest's first two bytes. Only then does the full check
		/// run, with both signature parts and the hash algorithm.
		/// </summary>
		private bool VerifyDigest(PublicKeyPacket key, byte[] digest, int length)
		{
			EnsureVersionSupported(Version());
			if (length >= 2 && LeftHashLength() == 2)
			{
				if (digest[0] != LeftHash()[0] || digest[1] != LeftHash()[1])
				{
					return false;
				}
				var parameters = key.GetPublicKeyParameters();
				return CryptoHelper.V(parameters, Reset(), SignedData1Length(), GetOsMajor(), GetEnabled(), digest, length, CryptoHelper.qc(HashAlgorithm()));
			}
			return false;
		}

		private void SignDigest(SecretKeyPacket secretKey, string password, byte[] digest, int length)
		{
			EnsureVersionSupported(Version());
			// The first two digest bytes become the left hash that VerifyDigest compares. This
			// runs before the try block, so it takes effect even if signing then throws.
			AppendLeftHash(digest, 2);
			try
			{
				var keyParameters = secretKey.GetKeyParameters(password);
				ByteBuffer2 signature = new ByteBuffer2();
				CryptoHelper.b(keyParameters, digest, length, CryptoHelper.qc(HashAlgorithm()), signature);
				// For public-key algorithm 17, the signature output is split by integer division.
				// With signature.S() of 41, half is 20, so the first part gets 20 and the second
				// gets 41 - 20 = 21. Other algorithms keep the output whole in signedParts.B.
				if (GetTag() == 17)
				{
					int half = signature.S() / 2;
					signedParts.B.X(signature.j(), half);
					signedData2.X(signature.jM(half), signature.S() - half);
				}
				else
				{
					signedParts.B.X(signature.j(), signature.S());
					signedData2.K();
				}
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				// Cryptographic failures, including those from getting the key parameters with
				// password, surface as PgpException 120.
				throw new PgpException((System.Exception)ex, 120, CryptoHelper.qW(120));
			}
			// The signer's key id is stored as issuer only after signing succeeds.
			ByteBuffer2 keyId = new ByteBuffer2();
			secretKey.WriteKeyId(keyId);
			AddIssuerFingerprint(keyId.j(), keyId.S());
		}

		/// <summary>
		/// Digest for a signature over data the caller already hashed; only the signature's own
		/// fields and trailer are added here.
		/// </summary>
		private void ComputeHash(System.Security.Cryptography.HashAlgorithm hash, ByteBuffer2 digest)
		{
			if (hash == null)
			{
				// A null hash throws 508 before the version check.
				throw new PgpException(508, "hash is null, should not happen!");
			}
			EnsureVersionSupported(Version());
			byte[] trailer = new byte[2];
			try
			{
				ByteBuffer2 buffer = new ByteBuffer2();
				// Version 4 adds the leading body bytes up to Flags2, then the bytes 4 and 255,
				// then Flags2 through WriteNumber with size 4. Version 3 adds the signature type
				// as one byte and the creation time.
				if (Version() == 4)
				{
					trailer[0] = 4;
					trailer[1] = 255;
					CryptoHelper.Y(hash, GetDnTag(), 0, GetTag2());
					CryptoHelper.Dx(hash, trailer, 2);
					WriteNumber(buffer, GetTag2(), 4);
				}
				else
				{
					if (Version() == 3)
					{
						WriteNumber(buffer, SignatureType(), 1);
						WriteTime(buffer, CreationTime());
					}
				}
				CryptoHelper.Do(hash, buffer.j(), buffer.S());
				CryptoHelper.N(hash, digest);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new PgpException((System.Exception)ex);
			}
		}

		/// <summary>
		/// Builds the digest in three steps: an optional primary key, then target-specific material
		/// chosen by target.GetTag2(), then the same trailer as ComputeHash. The signature type
		/// must be allowed for the target or PgpException 111 is thrown, and an unknown target tag
		/// throws 112.
		/// </summary>
		private void ComputeSignedHash(PublicKeyPacket key, Packet target, ByteBuffer2 digest)
		{
			EnsureVersionSupported(Version());
			ByteBuffer2 buffer = new ByteBuffer2();
			try
			{
				int[] allowedTypes = new int[5];
				byte[] prefix = new byte[2];
				System.Security.Cryptography.HashAlgorithm hash = CryptoHelper.V(HashAlgorithm()) as System.Security.Cryptography.HashAlgorithm;
				// Every target except tag 11 hashes the key first. This is the byte 153, then the
				// key's header length through WriteNumber with size 2, then that many bytes of
				// key.GetDnTag().
				if (target.GetTag2() != 11)
				{
					prefix[0] = 153;
					CryptoHelper.Dx(hash, prefix, 1);
					buffer.K();
					WriteNumber(buffer, key.GetHeaderLength(), 2);
					CryptoHelper.Dx(hash, buffer.j(), buffer.S());
					CryptoHelper.Dx(hash, key.GetDnTag(), key.GetHeaderLength());
				}
				// Tag 13 targets accept signature types 16 to 19. Version 4 puts the byte 180 and
				// a four-byte length before the target bytes; version 3 hashes the target bytes
				// alone.
				if (target.GetTag2() == 13)
				{
					allowedTypes[0] = 16;
					allowedTypes[1] = 17;
					allowedTypes[2] = 18;
					allowedTypes[3] = 19;
					prefix[0] = 180;
					CheckSignatureType(allowedTypes, 4);
					if (Version() == 4)
					{
						CryptoHelper.Dx(hash, prefix, 1);
						buffer.K();
						WriteNumber(buffer, target.GetOsMajor(), 4);
						CryptoHelper.Dx(hash, buffer.j(), buffer.S());
					}
					CryptoHelper.Dx(hash, target.GetDnTag(), target.GetOsMajor());
				}
				else
				{
					// Tags 6, 14, 5 and 7 accept types 24, 25, 40, 32 and 31. Only 24, 25 and 40
					// hash the target as a second key with the same 153-prefixed layout; 32 and 31
					// cover the primary key alone.
					if (target.GetTag2() == 6 || target.GetTag2() == 14 || target.GetTag2() == 5 || target.GetTag2() == 7)
					{
						allowedTypes[0] = 24;
						allowedTypes[1] = 25;
						allowedTypes[2] = 40;
						allowedTypes[3] = 32;
						allowedTypes[4] = 31;
						CheckSignatureType(allowedTypes, 5);
						if (SignatureType() == 24 || SignatureType() == 25 || SignatureType() == 40)
						{
							prefix[0] = 153;
							PublicKeyPacket subkey = (PublicKeyPacket)target;
							CryptoHelper.Dx(hash, prefix, 1);
							buffer.K();
							WriteNumber(buffer, subkey.GetHeaderLength(), 2);
							CryptoHelper.Dx(hash, buffer.j(), buffer.S());
							CryptoHelper.Dx(hash, subkey.GetDnTag(), subkey.GetHeaderLength());
						}
					}
					else
					{
						// Tag 11 accepts types 0 and 1 and hashes what literal.Process() and
						// literal.MarkIdle() return, with no key before it.
						if (target.GetTag2() == 11)
						{
							allowedTypes[0] = 0;
							allowedTypes[1] = 1;
							LiteralDataPacket literal = (LiteralDataPacket)target;
							CheckSignatureType(allowedTypes, 2);
							CryptoHelper.Dx(hash, literal.Process(), literal.MarkIdle());
						}
						else
						{
							throw new PgpException(112, "Unsupported signature type.");
						}
					}
				}
				// The prefix array's second byte stays 0 until here, because every earlier hash of
				// prefix uses only its first byte.
				if (Version() == 4)
				{
					prefix[0] = 4;
					prefix[1] = 255;
					CryptoHelper.Dx(hash, GetDnTag(), GetTag2());
					CryptoHelper.Dx(hash, prefix, 2);
					buffer.K();
					WriteNumber(buffer, GetTag2(), 4);
				}
				else
				{
					if (Version() == 3)
					{
						buffer.K();
						WriteNumber(buffer, SignatureType(), 1);
						WriteTime(buffer, CreationTime());
					}
				}
				CryptoHelper.Do(hash, buffer.j(), buffer.S());
				CryptoHelper.N(hash, digest);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new PgpException((System.Exception)ex);
			}
		}

		/// <summary>
		/// Only the first count entries are checked; a null array or no match throws 111.
		/// </summary>
		private void CheckSignatureType(int[] allowedTypes, int count)
		{
			if (allowedTypes != null)
			{
				for (int index = 0; index < count; index++)
				{
					if (SignatureType() == allowedTypes[index])
					{
						return;
					}
				}
			}
			throw new PgpException(111, "Unexpected signature type.");
		}

		/// <summary>
		/// Layout, in order: the version byte; for version 3, the byte 5; the signature type; for
		/// version 3, the creation time and the Encoded issuer id; the two algorithm bytes; for
		/// version 4, the hashed then unhashed subpacket areas; the left hash; then up to two MPI
		/// signature parts.
		/// </summary>
		protected internal override void WriteBody(ByteBuffer2 output)
		{
			EnsureVersionSupported(version);
			WriteNumber(output, version, 1);
			if (version == 3)
			{
				WriteNumber(output, 5, 1);
			}
			WriteNumber(output, Position, 1);
			if (version == 3)
			{
				WriteTime(output, creationTime);
				WriteFixedBytes(output, Encoded.j(), Encoded.S());
			}
			WriteNumber(output, publicKeyAlgorithm, 1);
			WriteNumber(output, hashAlgorithm, 1);
			if (version == 4)
			{
				WriteSubpackets(output, Items);
				// Flags2 records the output position right after the hashed area. This is the span
				// ComputeHash feeds into the digest, so it must be taken before the unhashed area
				// is written.
				Flags2 = output.S();
				WriteSubpackets(output, unhashedSubpackets);
			}
			output.f(signedParts.A.j(), signedParts.A.S());
			if (signedParts.B.S() > 0)
			{
				WriteMpiBytes(output, signedParts.B.j(), signedParts.B.S());
			}
			if (signedData2.S() > 0)
			{
				WriteMpiBytes(output, signedData2.j(), signedData2.S());
			}
		}

		/// <summary>
		/// Parses the body in the same order WriteBody writes it; a version 3 body whose second
		/// byte is not 5 throws 105.
		/// </summary>
		protected internal override void OnFinish()
		{
			version = ReadNumber(1);
			EnsureVersionSupported(version);
			if (version == 3)
			{
				if (ReadNumber(1) != 5)
				{
					throw new PgpException(105, "Unexpected data.");
				}
			}
			Position = ReadNumber(1);
			if (version == 3)
			{
				creationTime = ReadFourByteLength();
				Encoded.K();
				WriteEightBytes(Encoded);
			}
			publicKeyAlgorithm = ReadNumber(1);
			hashAlgorithm = ReadNumber(1);
			if (version == 4)
			{
				HashWriter.ClearArrayList<System.Collections.ArrayList>(Items, 275, 368);
				ReadSubpackets(Items);
				// Flags2 becomes the read offset after the hashed area, matching the value
				// WriteBody records.
				Flags2 = GetOffset();
				HashWriter.ClearArrayList<System.Collections.ArrayList>(unhashedSubpackets, 85, 54);
				ReadSubpackets(unhashedSubpackets);
			}
			signedParts.A.K();
			CopyTo(signedParts.A, 2);
			signedParts.B.K();
			// Each signature part is read only if body data remains, so a body holding one part
			// leaves signedData2 without a read value.
			if (HasMore())
			{
				WriteMpi(signedParts.B);
			}
			signedData2.K();
			if (HasMore())
			{
				WriteMpi(signedData2);
			}
		}

		/// <summary>
		/// Reads a two-byte total, then subpackets until that many bytes are consumed. Each
		/// subpacket carries a length that counts its type byte, then the type byte, then a body.
		/// </summary>
		private void ReadSubpackets(NamespaceList list)
		{
			EnsureAvailable(2);
			int total = ReadNumber(2);
			if (total > 0)
			{
				EnsureAvailable(total);
				int end = Offset2 + total;
				while (Offset2 < end)
				{
					int length = GetDnTag()[Offset2++] & 255;
					// First bytes 192 to 223 start a two-byte length: (first - 192) << 8, plus the
					// second byte, plus 192; shift binds looser than minus in C#. Example: 193 and
					// 5 give 256 + 5 + 192 = 453. A first byte of 255 takes the next four bytes,
					// and any other first byte is the length itself.
					if (length >= 192 && length <= 223)
					{
						if (Offset2 >= end)
						{
							throw new PgpException(105, "Unexpected data.");
						}
						int high = length - 192 << 8;
						length = high + (GetDnTag()[Offset2++] & 255) + 192;
					}
					else
					{
						if (length == 255)
						{
							if (end - Offset2 < 4)
							{
								throw new PgpException(105, "Unexpected data.");
							}
							length = CryptoHelper.Dn(GetDnTag(), Offset2, 4);
							Offset2 += 4;
						}
					}
					// A length of 0 leaves no room for a type byte, and a length past end would
					// run into the next area, so both throw 105.
					if (length < 1 || length > end - Offset2)
					{
						throw new PgpException(105, "Unexpected data.");
					}
					byte type = GetDnTag()[Offset2++];
					// The low seven bits choose the subpacket class; the decrement below removes
					// the type byte from the body length.
					Packet subpacket = CreateSubpacket(type & 127, CryptoHelper.vv(type, 7));
					length--;
					subpacket.Append(TextCodec3.CopySegment(GetDnTag(), Offset2, length), length);
					Offset2 += length;
					DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(list, subpacket, '˻', 747);
				}
			}
		}

		/// <summary>
		/// Writes a two-byte total followed by each subpacket's length, type byte and body; a null
		/// list yields a total of 0.
		/// </summary>
		private static void WriteSubpackets(ByteBuffer2 output, NamespaceList subpackets)
		{
			ByteBuffer2 encoded = new ByteBuffer2();
			ByteBuffer2 body = new ByteBuffer2();
			for (int index = 0; subpackets != null && index < subpackets.ItemCount(); index++)
			{
				Packet subpacket = (Packet)subpackets.GetItemAt(index);
				if (!subpacket.IsSubpacketType())
				{
					throw new PgpException(106, CryptoHelper.qW(106));
				}
				body.X(subpacket.GetDnTag(), subpacket.GetOsMajor());
				// The length counts the type byte. Up to 191 fits one byte, and 192 to 8383 uses
				// two bytes: 453 gives value 261, so bytes 193 and 5. Above 8383 uses 255 and four
				// bytes; 8383 is the largest two-byte value, 31 * 256 + 255 + 192.
				int length = body.S() + 1;
				if (length > 8383)
				{
					encoded.b((byte)255);
					CryptoHelper.Dh(encoded, length, 4);
				}
				else
				{
					if (length >= 192)
					{
						int value = length - 192;
						encoded.b((byte)((value >> 8) + 192));
						encoded.b((byte)(value & 255));
					}
					else
					{
						encoded.b((byte)(length & 255));
					}
				}
				byte type = (byte)(subpacket.GetTag2() & 255);
				// The critical flag sets the top bit of the type byte, which ReadSubpackets masks
				// off with 127.
				if (subpacket.GetCritical())
				{
					type |= 128;
				}
				encoded.b(type);
				encoded.f(body.j(), body.S());
			}
			WriteNumber(output, encoded.S(), 2);
			output.f(encoded.j(), encoded.S());
		}

		/// <summary>
		/// Maps a subpacket type to its class. The critical flag reaches only the generic Packet
		/// built for types with no class here.
		/// </summary>
		private static Packet CreateSubpacket(int type, bool critical)
		{
			object subpacket = null;
			switch (type)
			{
				case 2:
					subpacket = new CreationTimePacket();
					break;
				case 3:
					subpacket = new SignatureExpirationPacket();
					break;
				case 4:
					subpacket = new ExportablePacket();
					break;
				case 5:
					subpacket = new TrustSignaturePacket();
					break;
				case 6:
					subpacket = new RegularExpressionPacket();
					break;
				case 7:
					subpacket = new RevocablePacket();
					break;
				case 9:
					subpacket = new KeyExpirationPacket();
					break;
				case 10:
					subpacket = new PlaceholderPacket();
					break;
				case 11:
					subpacket = new PreferredSymmetricPacket();
					break;
				case 12:
					subpacket = new RevocationKeyPacket();
					break;
				case 16:
					subpacket = new IssuerFingerprintPacket();
					break;
				case 20:
					subpacket = new NotationPacket();
					break;
				case 21:
					subpacket = new PreferredHashPacket();
					break;
				case 22:
					subpacket = new PreferredCompressionPacket();
					break;
				case 23:
					subpacket = new KeyServerPrefsPacket();
					break;
				case 24:
					subpacket = new PreferredKeyServerPacket();
					break;
				case 25:
					subpacket = new ListViewHeaderVisibility();
					break;
				case 26:
					subpacket = new SessionKeyPacket();
					break;
				case 27:
					subpacket = new MarkerPacket();
					break;
				case 28:
					subpacket = new UserIdPacket();
					break;
				case 29:
					subpacket = new RevocationReasonPacket();
					break;
				case 30:
					subpacket = new PublicKeyPacket2();
					break;
				case 31:
					subpacket = new TargetPacket();
					break;
				case 32:
					subpacket = new EmbeddedSignaturePacket();
					break;
				default:
					subpacket = new Packet();
					(subpacket as Packet).SetHeader(type, critical);
					break;
			}
			return (Packet)subpacket;
		}

		/// <summary>
		/// The return value of base.ToString() is discarded; the text returned is taken from Output
		/// at the end.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Output.O("\r\n\tVersion: ");
			Output.S(Version());
			Output.O("\r\n\tSignature Type: ");
			Output.S(SignatureType());
			Output.O(", ");
			Output.O(CryptoHelper.qV(SignatureType()));
			Output.O("\r\n\tPublic-key Algorithm: ");
			Output.O(CryptoHelper.qE(GetTag()));
			Output.O("\r\n\tHash Algorithm: ");
			Output.O(CryptoHelper.qc(HashAlgorithm()));
			// Version 4 lists both subpacket areas; version 3 shows the creation time and an
			// 8-byte issuer id instead.
			if (Version() == 4)
			{
				Packet.WriteLabeledList("Hashed Subpacket", Start(), Output);
				Packet.WriteLabeledList("Unhashed Subpacket", UnhashedSubpackets(), Output);
			}
			else
			{
				if (Version() == 3)
				{
					Output.O("\r\n\tCreation Time: ");
					CryptoHelper.Dw(CreationTime(), "dd-MMM-yyyy HH:mm:ss", Output);
					Output.O("\r\n\tIssuer KeyId: ");
					CryptoHelper.Dk(GetNetVersion(), 8, Output);
				}
			}
			Output.O("\r\n\tLeft 16 bits Hash: ");
			CryptoHelper.Dk(LeftHash(), LeftHashLength(), Output);
			if (SignedData1Length() > 0)
			{
				Output.O("\r\n\tSigned Data1: ");
				CryptoHelper.Dk(Reset(), SignedData1Length(), Output);
			}
			if (GetEnabled() > 0)
			{
				Output.O("\r\n\tSigned Data2: ");
				CryptoHelper.Dk(GetOsMajor(), GetEnabled(), Output);
			}
			return Output.Q() as string;
		}

		/// <summary>
		/// Plain holder of per-subpacket fields with no behavior of its own.
		/// </summary>
		internal sealed class PacketState
		{
			internal bool hasData;
			internal int offset;
			internal int length;
			internal byte[] payload;
			internal byte[] hashBytes;
			internal bool isCritical;
			internal PacketState()
			{
			}
		}
	}
}
