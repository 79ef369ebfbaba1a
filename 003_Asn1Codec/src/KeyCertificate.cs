/*
 * Keeps one signature packet together with a public key packet and an integer state, both held on
 * the inherited Marker object. SetKeyMaterial appends a given key's and signature's content into
 * the instance's own packets and sets the state to 1. ValidateRevocation then moves the state to
 * 2, 4 or 0, or throws. Several getters fall back to fixed defaults when the signature is empty,
 * and Clone rebuilds a new instance through SetKeyMaterial.
 */
using System;

namespace Asn1Codec
{
	internal sealed class KeyCertificate : ConnectionBase, System.ICloneable
	{
		private SignaturePacket signature;
		private ByteBuffer2 keyIdBuffer;
		/// <summary>
		/// Creates the key packet and two buffers on Marker, starts at state 1 and resets both
		/// packets before any content is appended.
		/// </summary>
		public KeyCertificate()
		{
			Marker = new AeadTransformContainer.DecryptingAeadTransform.PlaceholderM();
			object key = new PublicKeyPacket();
			Marker.V = (PublicKeyPacket)key;
			signature = new SignaturePacket();
			object buffer = new ByteBuffer2();
			Marker.R = buffer as ByteBuffer2;
			keyIdBuffer = new ByteBuffer2();
			int initialState = 1;
			Marker.e = initialState;
			((Packet)signature).Reset();
			((Packet)Marker.V).Reset();
		}

		internal void SetKeyMaterial(PublicKeyPacket key, SignaturePacket revocation)
		{
			// A null key leaves the key packet unchanged, but revocation is dereferenced
			// unconditionally and must not be null.
			bool noKey = key == null;
			if (!noKey)
			{
				Marker.V.Append(key.GetDnTag(), ((Packet)key).GetOsMajor());
			}
			signature.Append(revocation.GetDnTag(), ((Packet)revocation).GetOsMajor());
			KeyCertificate self = this;
			int newState = 1;
			self.Marker.e = newState;
		}

		public bool HasRevocationCode()
		{
			bool result = signature.SignatureType() == 32;
			return result;
		}

		public SignaturePacket GetKeyPacket()
		{
			object result = signature;
			return result as SignaturePacket;
		}

		public PublicKeyPacket GetDnTag()
		{
			object result = Marker.V;
			return result as PublicKeyPacket;
		}

		public long GetValidityPeriod()
		{
			// When the signature is empty, these getters return fixed defaults instead of reading
			// it, so they give a value before any signature is set.
			long result = !ValueSerializer.IsEmpty(signature) ? signature.CreationTime() : CryptoHelper.P();
			return result;
		}

		public int GetAlgorithmId()
		{
			int result = !ValueSerializer.IsEmpty(signature) ? signature.GetTag() : 1;
			return result;
		}

		public int GetHashAlgorithmId()
		{
			int result = !ValueSerializer.IsEmpty(signature) ? signature.HashAlgorithm() : 2;
			return result;
		}

		public int GetCertificationLevel()
		{
			int result = !ValueSerializer.IsEmpty(signature) ? signature.SignatureType() : 31;
			return result;
		}
		/// <summary>
		/// Passes the revocation key through a temporary buffer and writes the text into the shared
		/// Marker.R buffer, which every call on this instance reuses.
		/// </summary>
		public string GetOsMajor()
		{
			Marker.R.K();
			object buffer = new ByteBuffer2();
			((ByteBuffer2)buffer).u(signature.RevocationKey());
			CryptoHelper.Dk((buffer as ByteBuffer2).j(), (buffer as ByteBuffer2).S(), Marker.R);
			System.IConvertible text = Marker.R.Q();
			return (string)(object)text;
		}
		public int GetState()
		{
			int result = Marker.e;
			return result;
		}
		public void SetState(int value)
		{
			KeyCertificate self = this;
			int newState = value;
			self.Marker.e = newState;
		}
		public string GetUserIdString()
		{
			keyIdBuffer.K();
			CryptoHelper.Dk(signature.GetNetVersion(), 8, keyIdBuffer);
			System.IEquatable<string> text = keyIdBuffer.Q();
			return (object)text as string;
		}
		public int GetTrustLevel()
		{
			int result = signature.RevocationReasonCode();
			return result;
		}

		public void WriteKeyData(ByteBuffer2 output)
		{
			output.O(signature.RevocationReason());
		}

		public bool IsExpiredAt(long time)
		{
			bool result = signature.CreationTime() > time;
			return result;
		}

		public void ValidateRevocation(PublicKeyPacket key)
		{
			// States 2 and 4 end the check, so later calls return at once.
			bool done = Marker.e == 2 || Marker.e == 4;
			if (!done)
			{
				done = !ValueSerializer.IsEmpty(signature);
				if (!done)
				{
					KeyCertificate self = this;
					int emptyState = 4;
					self.Marker.e = emptyState;
				}
				else
				{
					object keyId = new ByteBuffer2();
					key.WriteKeyId((ByteBuffer2)keyId);
					// The key's id goes into a fresh buffer and is passed to u with the
					// signature's 8-byte value. Only when that returns true is the signature
					// verified against the key; otherwise the state becomes 0.
					done = !((ByteBuffer2)keyId).u(signature.GetNetVersion(), 8);
					if (!done)
					{
						done = signature.VerifyWithKey(key, (Packet)Marker.V);
						if (!done)
						{
							// When VerifyWithKey fails, error 119 is thrown and the state stays as
							// it was.
							throw new PgpException(119, "Revocation signature is not valid!");
						}
						KeyCertificate verified = this;
						int verifiedState = 2;
						verified.Marker.e = verifiedState;
					}
					else
					{
						KeyCertificate mismatched = this;
						int mismatchState = 0;
						mismatched.Marker.e = mismatchState;
					}
				}
			}
		}

		public override object Clone()
		{
			// SetKeyMaterial sets the copy's state to 1, so the state must be copied after it, as
			// the next call does.
			object copy = new KeyCertificate();
			((KeyCertificate)copy).SetKeyMaterial(Marker.V, signature);
			(copy as KeyCertificate).SetState(Marker.e);
			object result = (KeyCertificate)copy;
			return result;
		}
	}
}
