using System;

namespace Asn1Codec
{
	internal sealed class SignatureCheck
		: LongValue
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

		public SignatureCheck(object owner) :
			base(owner)
		{
			// The counter starts at decimal zero, so a read before any SetValue2 returns that zero
			// value rather than null.
			counter = new execmodel.Value(new decimal(0));
		}

		public execmodel.IValue GetValue2()
		{
			object value = counter;
			// A counter that is not an IValue makes this cast throw InvalidCastException.
			return ((execmodel.IValue)(value));
		}

		public void SetValue2(execmodel.IValue value)
		{
			counter = value;
		}

		internal static bool VerifyDetachedSignature(ref nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA verifyPara, uint signerIndex, byte[] signature, byte[] content, int contentLength, nint signerCertificate, char reservedKey, int reservedSeed)
		{
			// The content goes to the system as one buffer with its length, so contentLength must
			// not exceed content.Length. A false result only says the check failed, not why.
			bool verified = nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyDetachedMessageSignature(ref verifyPara, signerIndex, signature, content, contentLength, signerCertificate);
			return verified;
		}
	}
}
