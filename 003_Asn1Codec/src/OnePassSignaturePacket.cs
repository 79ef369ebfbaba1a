/*
 * Represents a tag-4 packet holding a version, signature type, hash algorithm, public-key
 * algorithm, key id and nested flag. Getters call Process before reading, and setters call
 * base.Start only on a change. WriteBody and OnFinish use the same field order. Inherited members
 * hold fields under other names: BodyLength holds the signature type, PendingCount the public-key
 * algorithm and IsLast the nested flag.
 */
using System;

namespace Asn1Codec
{
	internal sealed class OnePassSignaturePacket : Packet
	{
		private int version;
		private int hashAlgorithm;
		/// <summary>
		/// base.SetTag is required here because this class's SetTag sets the hash algorithm. The
		/// defaults are version 3, signature type 0, public-key algorithm 1, hash 2 and not nested.
		/// </summary>
		public OnePassSignaturePacket()
		{
			this.b = new Block16CipherTransform.PlaceholderI();
			ByteBuffer2 keyId = new ByteBuffer2();
			this.b.T = keyId;
			base.SetTag(4);
			this.version = 3;
			this.BodyLength = 0;
			this.PendingCount = 1;
			this.hashAlgorithm = 2;
			this.IsLast = false;
		}
		public int GetVersion()
		{
			this.Process();
			int value = this.version;
			return value;
		}
		public int GetSignatureType()
		{
			this.Process();
			int value = this.BodyLength;
			return value;
		}
		public void SetSignatureType(int type)
		{
			bool unchanged = this.BodyLength == type;
			if (!unchanged)
			{
				this.BodyLength = type;
				base.Start();
			}
		}
		public int GetPublicKeyAlgorithm()
		{
			this.Process();
			int value = this.PendingCount;
			return value;
		}
		public void SetPublicKeyAlgorithm(int algorithm)
		{
			bool unchanged = this.PendingCount == algorithm;
			if (!unchanged)
			{
				this.PendingCount = algorithm;
				base.Start();
			}
		}
		/// <summary>
		/// Returns the hash algorithm, which is paired with SetTag below.
		/// </summary>
		public int GetTag2()
		{
			this.Process();
			int value = this.hashAlgorithm;
			return value;
		}
		public void SetTag(int algorithm)
		{
			bool unchanged = this.hashAlgorithm == algorithm;
			if (!unchanged)
			{
				this.hashAlgorithm = algorithm;
				base.Start();
			}
		}
		public byte[] MarkPartial()
		{
			this.Process();
			object keyId = this.b.T.j();
			return (byte[])keyId;
		}
		public void SetKeyId(byte[] keyId, int length)
		{
			bool unchanged = this.b.T.u(keyId, length);
			if (!unchanged)
			{
				this.b.T.X(keyId, length);
				base.Start();
			}
		}
		/// <summary>
		/// Hides the base Start and returns the nested flag; the setters reach the base method
		/// through base.Start.
		/// </summary>
		public bool Start()
		{
			this.Process();
			bool nested = this.IsLast;
			return nested;
		}
		public void SetNested(bool nested)
		{
			bool unchanged = this.IsLast == nested;
			if (!unchanged)
			{
				this.IsLast = nested;
				base.Start();
			}
		}
		protected internal override void WriteBody(ByteBuffer2 output)
		{
			Packet.WriteNumber(output, version, 1);
			Packet.WriteNumber(output, this.BodyLength, 1);
			Packet.WriteNumber(output, hashAlgorithm, 1);
			Packet.WriteNumber(output, PendingCount, 1);
			// An empty key id throws 114 when the packet is written.
			bool missingKeyId = this.b.T.S() <= 0;
			if (missingKeyId)
			{
				throw new PgpException(114, CryptoHelper.qW(114));
			}
			Packet.WriteFixedBytes(output, b.T.j(), b.T.S());
			// Nested true is written as 0 and false as 1; OnFinish maps 0 back to true, so the
			// flag round-trips.
			Packet.WriteNumber(output, IsLast ? 0 : 1, 1);
		}
		protected internal override void OnFinish()
		{
			this.version = this.ReadNumber(1);
			// Only version 3 is accepted; any other value throws 108 before the remaining fields
			// are read.
			bool supported = version == 3;
			if (!supported)
			{
				throw new PgpException(108, "Unsupport version of One-Pass Signature Packet.");
			}
			this.BodyLength = this.ReadNumber(1);
			this.hashAlgorithm = this.ReadNumber(1);
			this.PendingCount = this.ReadNumber(1);
			this.b.T.K();
			this.WriteEightBytes(this.b.T);
			this.IsLast = (this.ReadNumber(1) == 0);
		}
		public override string ToString()
		{
			base.ToString();
			this.Output.O("\r\n\tVersion: ");
			this.Output.S(this.GetVersion());
			this.Output.O("\r\n\tSignature Type: ");
			this.Output.S(this.GetSignatureType());
			this.Output.O(", ");
			this.Output.O(CryptoHelper.qV(this.GetSignatureType()));
			this.Output.O("\r\n\tHash Algorithm: ");
			this.Output.O(CryptoHelper.qc(this.GetTag2()));
			this.Output.O("\r\n\tPublic-key Algorithm: ");
			this.Output.O(CryptoHelper.qE(this.GetPublicKeyAlgorithm()));
			this.Output.O("\r\n\tKeyId: ");
			CryptoHelper.Dk(this.MarkPartial(), 8, this.Output);
			this.Output.O("\r\n\tNested: ");
			this.Output.O(this.Start() ? "True" : "False");
			System.IComparable<string> text = this.Output.Q();
			return (string)text;
		}
	}
}
