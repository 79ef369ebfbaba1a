/*
 * Base for the RSA and DSA key classes: holds the key objects built from decoded numbers and a
 * type code, which RsaKeyBase2 sets to 1 and DsaKeyBase2 sets to 2.
 */
using System;
namespace Asn1Codec
{
	internal abstract partial class AsymmetricKeyBase3
	{
		protected internal IPrivateKey KeyHandle = null;
		protected internal IPublicKey2 KeyParameters = null;
		protected internal int KeyType = 0;
		protected static byte[] ValidateBytes(byte[] z)
		{
			CompressedDataPacket.Q<Array>(z, 0, z.Length, 'ɑ', 619);
			return z;
		}
		protected internal static AsymmetricKeyFactory CreateProvider(string str, string z)
		{
			// A null or empty z selects the overload that takes no provider name.
			return z == null || z.Length <= 0 ? AsymmetricKeyFactory.Create(str) : AsymmetricKeyFactory.Create(str, z);
		}
		public IPublicKey2 GetKeyParameters()
		{
			return this.KeyParameters;
		}
		public int GetKeyType()
		{
			return this.KeyType;
		}
		public IPrivateKey GetKeyHandle()
		{
			return this.KeyHandle;
		}
		public abstract int KeySize();
	}
}
