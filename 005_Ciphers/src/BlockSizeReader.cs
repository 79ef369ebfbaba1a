using System.Security.Cryptography;

namespace Ciphers
{
	/// <summary>
	/// Base of the elliptic-curve key agreement and encryption algorithm: its key is exchanged as
	/// EccKeyData, and it keeps the settings its subclass works with.
	/// </summary>
	internal abstract partial class BlockSizeReader : AsymmetricAlgorithm
	{
		protected internal byte[] PublicX;
		protected internal bool ValidatePoints;
		protected internal bool UseCofactor;
		protected internal bool IncludeEphemeralKey;
		protected internal bool UseManagedImplementation;
		protected internal byte[] InitializationVector;
		protected internal PaddingMode Padding;
		protected internal byte[] PendingData;
		protected internal bool RawSignatureFormat;
		protected internal int HashAlgorithmId;
		protected internal int EncryptionAlgorithmId;
		protected internal int KdfCounterMode;
		protected internal int CurveId;
		protected internal byte[] EphemeralPublicKey;
		protected internal int EncodedPointLength;

		public abstract EccKeyData ExportParameters(bool includePrivateParameters);

		public abstract void ImportParameters(EccKeyData parameters);
	}
}
