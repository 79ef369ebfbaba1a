using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// CRYPT_VERIFY_MESSAGE_PARA of wincrypt.h.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CRYPT_VERIFY_MESSAGE_PARA
	{
		public int cbSize;
		public int dwMsgAndCertEncodingType;
		public IntPtr hCryptProv;
		public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;
		public IntPtr pvGetArg;
	}

	/// <summary>
	/// A block of unmanaged memory handed to crypt32 as a CRYPT_BLOB; it is freed with the object.
	/// </summary>
	public class CAPIBlob
	{
		private IntPtr data = IntPtr.Zero;
		private int size = 0;

		~CAPIBlob()
		{
			if (data != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(data);
			}
		}

		/// <summary>Replaces the block with a new one of size bytes.</summary>
		public void Allocate(int size)
		{
			if (data != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(data);
			}
			data = Marshal.AllocHGlobal(size);
			this.size = size;
		}

		public CRYPT_BLOB GetBlob()
		{
			CRYPT_BLOB blob;
			blob.cbData = size;
			blob.pbData = data;
			return blob;
		}
	}

	/// <summary>
	/// The crypt32 simplified message calls (PKCS #7 signed and enveloped data) of the S/MIME code.
	/// </summary>
	public static unsafe class SystemCrypto
	{
		private const string CRYPT32 = "crypt32.dll";

		/// <summary>PFN_CRYPT_GET_SIGNER_CERTIFICATE: the signer's certificate context, or zero.</summary>
		public delegate IntPtr CryptGetSignerCertificateCallbackDelegate(IntPtr pvGetArg, uint dwCertEncodingType, IntPtr pSignerId, IntPtr hMsgCertStore);

		[StructLayout(LayoutKind.Sequential)]
		private struct CryptEncryptMessagePara
		{
			public int cbSize;
			public int dwMsgEncodingType;
			public IntPtr hCryptProv;
			public CRYPT_ALGORITHM_IDENTIFIER ContentEncryptionAlgorithm;
			public void* pvEncryptionAuxInfo;
			public int dwFlags;
			public int dwInnerContentType;
		}

		/// <summary>CMSG_RC2_AUX_INFO / CMSG_RC4_AUX_INFO: the key length in bits.</summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct KeyBitsAuxInfo
		{
			public int cbSize;
			public int dwBitLen;
		}

		[DllImport(CRYPT32, EntryPoint = "CryptVerifyDetachedMessageSignature", SetLastError = true)]
		private static extern bool CryptVerifyDetachedMessageSignatureNative(ref CRYPT_VERIFY_MESSAGE_PARA pVerifyPara, uint dwSignerIndex, byte[] pbDetachedSignBlob, int cbDetachedSignBlob, int cToBeSigned, IntPtr[] rgpbToBeSigned, int[] rgcbToBeSigned, IntPtr ppSignerCert);

		[DllImport(CRYPT32, EntryPoint = "CryptVerifyMessageSignature", SetLastError = true)]
		private static extern bool CryptVerifyMessageSignatureNative(ref CRYPT_VERIFY_MESSAGE_PARA pVerifyPara, uint dwSignerIndex, byte[] pbSignedBlob, int cbSignedBlob, IntPtr pbDecoded, ref int pcbDecoded, IntPtr ppSignerCert);

		[DllImport(CRYPT32, EntryPoint = "CryptEncryptMessage", SetLastError = true)]
		private static extern bool CryptEncryptMessage(ref CryptEncryptMessagePara pEncryptPara, int cRecipientCert, IntPtr[] rgpRecipientCert, byte[] pbToBeEncrypted, int cbToBeEncrypted, byte[] pbEncryptedBlob, ref int pcbEncryptedBlob);

		/// <summary>
		/// Checks a detached signature over contentLength bytes of content; signerCertificate is
		/// where the signer's context is returned (zero for none).
		/// </summary>
		public static bool CryptVerifyDetachedMessageSignature(ref CRYPT_VERIFY_MESSAGE_PARA verifyPara, uint signerIndex, byte[] signature, byte[] content, int contentLength, IntPtr signerCertificate)
		{
			fixed (byte* p = content)
			{
				IntPtr[] parts = new IntPtr[] { (IntPtr)p };
				int[] lengths = new int[] { contentLength };
				return CryptVerifyDetachedMessageSignatureNative(ref verifyPara, signerIndex, signature, signature.Length, 1, parts, lengths, signerCertificate);
			}
		}

		/// <summary>
		/// Checks an attached signature and decodes the content into decoded (zero asks for the
		/// size only).
		/// </summary>
		public static bool CryptVerifyMessageSignature(ref CRYPT_VERIFY_MESSAGE_PARA verifyPara, uint signerIndex, byte[] signedBlob, ref int decodedLength, IntPtr decoded)
		{
			return CryptVerifyMessageSignatureNative(ref verifyPara, signerIndex, signedBlob, signedBlob.Length, decoded, ref decodedLength, IntPtr.Zero);
		}

		/// <summary>
		/// Envelopes content for the recipients' certificate contexts (empty slots are skipped)
		/// with the content-encryption algorithm of the given null-terminated OID; keyBits, when
		/// above 0, sets the key length of RC2 and RC4.
		/// </summary>
		public static byte[] EncryptData(byte[] algorithmOid, byte[] content, IntPtr[] recipients, int keyBits, SMIMECryptProv provider)
		{
			System.Collections.ArrayList certs = new System.Collections.ArrayList();
			foreach (IntPtr recipient in recipients)
			{
				if (recipient != IntPtr.Zero)
				{
					certs.Add(recipient);
				}
			}
			IntPtr[] certArray = (IntPtr[])certs.ToArray(typeof(IntPtr));
			fixed (byte* oid = algorithmOid)
			{
				KeyBitsAuxInfo aux;
				aux.cbSize = sizeof(KeyBitsAuxInfo);
				aux.dwBitLen = keyBits;
				string oidText = Marshal.PtrToStringAnsi((IntPtr)oid);
				bool useKeyBits = keyBits > 0 && (oidText == "1.2.840.113549.3.2" || oidText == "1.2.840.113549.3.4");
				CryptEncryptMessagePara para = new CryptEncryptMessagePara();
				para.cbSize = sizeof(CryptEncryptMessagePara);
				para.dwMsgEncodingType = 65537;
				para.hCryptProv = provider == null ? IntPtr.Zero : provider.Deref();
				para.ContentEncryptionAlgorithm.pszObjId = oid;
				para.pvEncryptionAuxInfo = useKeyBits ? &aux : null;
				int length = 0;
				if (!CryptEncryptMessage(ref para, certArray.Length, certArray, content, content.Length, null, ref length))
				{
					throw new NSSystemException("Can't encrypt message: " + CertificateNative.ErrorFormatter.T());
				}
				byte[] output = new byte[length];
				if (!CryptEncryptMessage(ref para, certArray.Length, certArray, content, content.Length, output, ref length))
				{
					throw new NSSystemException("Can't encrypt message: " + CertificateNative.ErrorFormatter.T());
				}
				if (length < output.Length)
				{
					Array.Resize(ref output, length);
				}
				return output;
			}
		}
	}
}
