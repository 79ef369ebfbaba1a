/*
 * Extends LongValue with a counter that starts at zero and is read or replaced through GetValue2
 * and SetValue2. It also adds a static wrapper that checks a detached message signature through
 * the system crypto call.
 */
using System;

namespace Asn1Codec
{
	internal sealed partial class SignatureCheck
		: LongValue
	{
		public SignatureCheck(object owner) :
			base(owner)
		{
			// Because the counter starts at decimal zero, GetValue2 returns a value even before
			// any SetValue2 call.
			counter = new execmodel.Value(new decimal(0));
		}

		public execmodel.IValue GetValue2()
		{
			object value = counter;
			return ((execmodel.IValue)(value));
		}

		public void SetValue2(execmodel.IValue value)
		{
			counter = value;
		}

		internal static bool VerifyDetachedSignature(ref nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA verifyPara, uint signerIndex, byte[] signature, byte[] content, int contentLength, nint signerCertificate, char reservedKey, int reservedSeed)
		{
			bool verified = nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyDetachedMessageSignature(ref verifyPara, signerIndex, signature, content, contentLength, signerCertificate);
			return verified;
		}
	}
}
