using System;
using System.Runtime.InteropServices;
using CertificateNative;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// The certificate store calls as the callers name them: finding, adding and opening go to
	/// CertificateNative.CertificateHelper; the field readers read the CERT_CONTEXT directly.
	/// </summary>
	public static unsafe class CertLib
	{
		public static IntPtr FindCert(IntPtr store, string name, byte[] encoded)
		{
			return CertificateHelper.FindCertificate(store, name, encoded, false);
		}

		public static IntPtr FindCert(IntPtr store, string name, byte[] encoded, bool checkKey)
		{
			return CertificateHelper.FindCertificate(store, name, encoded, checkKey);
		}

		public static void AddEncodedCertToStore(IntPtr store, byte[] encoded, int disposition, ref IntPtr context)
		{
			CertificateHelper.ImportEncodedCertificate(store, encoded, disposition, ref context);
		}

		public static void AddCertificateToStore(IntPtr store, IntPtr context, int disposition)
		{
			CertificateHelper.AddCertificateToStore(store, context, disposition);
		}

		public static IntPtr OpenPFXStore(byte[] pfx, string password)
		{
			return CertificateHelper.OpenStoreFromBytes(pfx, password);
		}

		public static IntPtr OpenPFXStore(CRYPT_BLOB pfx, string password)
		{
			return CertificateHelper.OpenCertificateStore(pfx, password);
		}

		public static SecHandle AcquireCredentials(int protocol, bool serverProto, bool clientAuth, bool serverAuth, int expires, string principals, string mapper, IntPtr certContext, SecHandle credentials)
		{
			return CertificateHelper.AcquireCredentials(protocol, serverProto, clientAuth, serverAuth, expires, principals, mapper, certContext, credentials);
		}

		public static string GetSubject(IntPtr context)
		{
			return CertificateHelper.GetSubjectName(context);
		}

		public static string GetIssuer(IntPtr context)
		{
			return CertificateHelper.GetIssuerName(context);
		}

		public static byte[] GetDEREncoded(IntPtr context)
		{
			return CertificateHelper.GetEncodedCertificate(context);
		}

		public static byte[] GetParamBuff(CERT_PUBLIC_KEY_INFO info)
		{
			return CertificateHelper.GetAlgorithmParameters(info);
		}

		public static byte[] GetExtensionValue(IntPtr extension)
		{
			return CertificateHelper.GetExtensionValue(extension);
		}

		public static string TransAlg(string oid)
		{
			return CertificateHelper.MapOidToName(oid);
		}

		public static bool TransCipherName(string name, ref uint algId)
		{
			return CertificateHelper.TryGetAlgorithmId(name, ref algId);
		}

		public static CERT_PUBLIC_KEY_INFO GetSubjectPublicKeyInfo(IntPtr context)
		{
			return (*((CERT_CONTEXT*)context)->pCertInfo).SubjectPublicKeyInfo;
		}

		/// <summary>The OID of the subject public key's algorithm.</summary>
		public static string GetPublicKeyAlgorithm(IntPtr context)
		{
			return new string((sbyte*)(*((CERT_CONTEXT*)context)->pCertInfo).SubjectPublicKeyInfo.Algorithm.pszObjId);
		}

		/// <summary>The OID of the algorithm the issuer signed with.</summary>
		public static string GetSignatureAlgorithm(IntPtr context)
		{
			return new string((sbyte*)(*((CERT_CONTEXT*)context)->pCertInfo).SignatureAlgorithm.pszObjId);
		}

		/// <summary>The X.509 version number (CERT_INFO keeps it zero-based: 2 is version 3).</summary>
		public static string GetVersion(IntPtr context)
		{
			return ((*((CERT_CONTEXT*)context)->pCertInfo).dwVersion + 1).ToString();
		}

		/// <summary>
		/// The serial number in upper-case hex, most significant byte first (CERT_INFO keeps it
		/// little-endian).
		/// </summary>
		public static string GetSerialNumber(IntPtr context)
		{
			CRYPT_BLOB serial = (*((CERT_CONTEXT*)context)->pCertInfo).SerialNumber;
			byte* p = (byte*)serial.pbData;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = serial.cbData; i > 0; i--)
			{
				sb.Append(p[i - 1].ToString("X2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// The friendly name property (CERT_FRIENDLY_NAME_PROP_ID, 11), or "" when it is not set.
		/// </summary>
		public static string GetFriendlyName(IntPtr context)
		{
			int size = 0;
			if (!WinSSL.CertGetCertificateContextProperty(context, 11, IntPtr.Zero, ref size) || size <= 0)
			{
				return "";
			}
			IntPtr buffer = Marshal.AllocHGlobal(size);
			try
			{
				if (!WinSSL.CertGetCertificateContextProperty(context, 11, buffer, ref size))
				{
					return "";
				}
				return Marshal.PtrToStringUni(buffer);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		/// <summary>
		/// NotBefore in local time, as "dd-Mon-yyyy hh:mm:ss".
		/// </summary>
		public static string GetEffectiveDate(IntPtr context)
		{
			return NativeMethods.FormatFileTime((*((CERT_CONTEXT*)context)->pCertInfo).NotBefore, "{0:00}-{1}-{2} {3:00}:{4:00}:{5:00}");
		}

		/// <summary>
		/// The extension after the given one in the certificate's extension array; a zero
		/// extension gives the first. Zero when there is none.
		/// </summary>
		public static IntPtr GetNextExtension(IntPtr context, IntPtr extension)
		{
			CERT_INFO* info = ((CERT_CONTEXT*)context)->pCertInfo;
			CERT_EXTENSION* next = extension == IntPtr.Zero ? info->rgExtension : ((CERT_EXTENSION*)extension) + 1;
			if (info->cExtension == 0 || next >= info->rgExtension + info->cExtension)
			{
				return IntPtr.Zero;
			}
			return (IntPtr)next;
		}
	}
}
