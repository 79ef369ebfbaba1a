/*
 * Validates the DSA numbers set by the subclass constructors and turns them into key objects
 * through the DSA factory; each constructor fills the fields and then calls ImportDsaKey once.
 */
using System;
using System.Net.Sockets;
namespace Asn1Codec
{
	internal abstract class DsaKeyBase2 : AsymmetricKeyBase3
	{
		protected internal BigNumber PrivateX = null;
		protected internal BigNumber P2 = null;
		protected internal BigNumber Q = null;
		protected internal BigNumber G = null;
		protected internal BigNumber PublicY = null;
		protected internal DsaKeyBase2()
		{
			this.KeyType = 2;
		}
		protected internal void ImportDsaKey(string str)
		{
			if (this.P2 == null || this.Q == null || this.G == null)
			{
				throw new MimeCodecException(280, "DSA key data is missing one or more parameters.");
			}
			if (this.PublicY == null && this.PrivateX == null)
			{
				throw new MimeCodecException(280, "DSA key data contained no public or private values.");
			}
			// When only x is present, y is derived from G, PrivateX and P2, so a public key can
			// still be built.
			if (this.PublicY == null)
			{
				this.PublicY = this.G.v(this.PrivateX, this.P2);
			}
			try
			{
				AsymmetricKeyFactory obj = AsymmetricKeyBase3.CreateProvider("DSA", str);
				if (this.PublicY != null)
				{
					this.KeyParameters = obj.CreatePublicKey(new DsaPublicKeySpec(this.PublicY, this.P2, this.Q, this.G));
				}
				if (this.PrivateX != null)
				{
					this.KeyHandle = obj.CreatePrivateKey(new DsaPrivateKeySpec(this.PrivateX, this.P2, this.Q, this.G));
				}
			}
			catch (Exception)
			{
				// Any factory failure becomes error 280; KeyParameters may already be set if
				// creating the private key is what threw.
				throw new MimeCodecException(280, "Could not validate DSA key data.");
			}
		}
		public override int KeySize()
		{
			return (this.P2 != null) ? this.P2.U() : 0;
		}
		internal static Socket AcceptSocket<T0, T1>(T1 t1, T0 t2, char num, short pA) where T0 : IAsyncResult where T1 : Socket
		{
			// Completes an asynchronous accept by calling EndAccept on the socket with its
			// IAsyncResult, and returns the accepted socket.
			return t1.EndAccept(t2);
		}
	}
}
