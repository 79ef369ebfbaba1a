namespace Asn1Codec
{
	internal sealed partial class SignatureCheck
	{
		/// <summary>
		/// This holds only data and has no behaviour.
		/// </summary>
		internal sealed class VerificationState {

			internal bool IsFinished;

			internal bool IsUpdated;

			internal bool IsTrusted;

			internal bool IsHashed;

			internal bool IsGenerated;

			internal bool IsEncrypted;

			internal bool IsWritable;

			internal bool IsActive;

			internal bool IsChecked;

			internal bool IsReadOnly;

			internal byte[] Payload;

			internal string Title;

			internal string Origin;

			internal string Name;

			internal string Tag;

			internal string Label;

			internal string Identifier;

			internal string Path;

			internal string Detail;

			internal ByteBuilder Signer;

			internal CertificateHolder Certificate;

			internal EntryList Options;

			internal HashComputer Context;

			internal Pkcs7VerifyStream Parameters;

			internal bool IsVerified;

			internal Base64Decoder Result;

			internal bool IsLocked;

			internal bool IsRevoked;

			internal int RetryCount;

			internal AttributeCollector Timestamp;
		}
	}
}
