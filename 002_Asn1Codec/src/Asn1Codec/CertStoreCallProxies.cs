using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace CertificateNative
{
	internal sealed partial class CertificateHelper
	{
		[DllImport("crypt32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr CertOpenStore(IntPtr lpszStoreProvider, int dwEncodingType, IntPtr hCryptProv, int dwFlags, string pvPara);

		[DllImport("crypt32.dll", SetLastError = true)]
		internal static extern int CertGetPublicKeyLength(int dwCertEncodingType, IntPtr pPublicKey);

		/// <summary>A system store by name (crypt32 CertOpenStore, CERT_STORE_PROV_SYSTEM_W).</summary>
		internal static IntPtr OpenCertStore(int flags, string name)
		{
			IntPtr store = CertOpenStore((IntPtr)10, 0, IntPtr.Zero, flags, name);
			if (store == IntPtr.Zero) throw new NSSystemException(NSSystem.FormatLastError());
			return store;
		}
	}
}

namespace Asn1Codec
{
	internal sealed partial class StaticHeaderTable
	{
		/// <summary>Call proxy: the certificate of the store with this issuer and serial number.</summary>
		internal static IntPtr FindIssuerHandle<T0, T1>(IntPtr store, T0 issuer, T1 serialNumber, char key1, char key2)
		{
			return CertificateNative.CertificateHelper.FindCertificateBySerial(store, (string)(object)issuer, (string)(object)serialNumber);
		}
	}

	public abstract partial class CertificateProviderBase
	{
		/// <summary>Call proxy: the certificate's NotAfter date (keys XOR to 41, as the certificate record gives), else its key container name.</summary>
		internal static unsafe string ReadCertificateField(IntPtr context, int key1, int key2)
		{
			if ((key1 ^ key2) == 41) return CertificateNative.NativeMethods.FormatFileTime((*((CERT_CONTEXT*)context)->pCertInfo).NotAfter, "{0:00}-{1}-{2} {3:00}:{4:00}:{5:00}");
			int size = 0;
			if (!WinSSL.CertGetCertificateContextProperty(context, 2, IntPtr.Zero, ref size) || size <= 0) return "";
			IntPtr buffer = Marshal.AllocHGlobal(size);
			try
			{
				return WinSSL.CertGetCertificateContextProperty(context, 2, buffer, ref size) ? Marshal.PtrToStringUni(Marshal.ReadIntPtr(buffer)) : "";
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
	}

	internal sealed partial class DecryptionResult
	{
		/// <summary>Call proxy: the certificate's NotBefore date.</summary>
		internal static string U(IntPtr context, char key1, int key2)
		{
			return CertLib.GetEffectiveDate(context);
		}
	}

	internal sealed partial class SocketClient
	{
		/// <summary>Call proxy: the length in bits of the certificate's public key (crypt32 CertGetPublicKeyLength).</summary>
		internal static unsafe int y(IntPtr context, int key1, int key2)
		{
			return CertificateNative.CertificateHelper.CertGetPublicKeyLength(65537, (IntPtr)(&((CERT_CONTEXT*)context)->pCertInfo->SubjectPublicKeyInfo));
		}
	}

	internal sealed partial class CompressedDataPacket
	{
		/// <summary>Call proxy: the certificate's signature algorithm OID (keys XOR to 78, as the certificate record gives), else the extension's OID.</summary>
		internal static string ReadCertificateOid(IntPtr pointer, char key1, char key2)
		{
			return (key1 ^ key2) == 78 ? CertLib.GetSignatureAlgorithm(pointer) : CertificateNative.CertificateHelper.GetExtensionObjectId(pointer);
		}
	}

	internal partial class UpdateCommandBase
	{
		/// <summary>Call proxy: the key bits of a public key info.</summary>
		internal static object GetPublicKeyBytes(CERT_PUBLIC_KEY_INFO info, int key1, char key2)
		{
			return CertificateNative.CertificateHelper.GetPublicKeyBytes(info);
		}
	}

	internal sealed partial class RsaPublicKey
	{
		/// <summary>The key object.</summary>
		internal IPublicKey Q()
		{
			return Instance;
		}
	}

	internal sealed partial class TbsCertificate
	{
		/// <summary>Call proxy: the extension's value.</summary>
		internal static object ReadExtensionValue(IntPtr extension, int key1, char key2)
		{
			return CertificateNative.CertificateHelper.GetExtensionValue(extension);
		}
	}

	public sealed partial class AsteriskExpander
	{
		/// <summary>Call proxy: the provider and key of the certificate's private key (crypt32 CryptAcquireCertificatePrivateKey).</summary>
		internal static bool TryAcquirePrivateKey(IntPtr certificate, int flags, ref IntPtr provider, ref int keySpec, ref bool callerFree, int key1, char key2)
		{
			return WinSSL.CryptAcquireCertificatePrivateKey(certificate, flags, ref provider, ref keySpec, ref callerFree);
		}
	}

	internal sealed partial class NameValidator
	{
		/// <summary>Call proxy: the last Win32 error.</summary>
		internal static int k(char key1, int key2)
		{
			return Marshal.GetLastWin32Error();
		}
	}

	/// <summary>Call proxies of the last error.</summary>
	internal static class Sub
	{
		/// <summary>Call proxy: the last Win32 error.</summary>
		internal static int ComputeChecksum(int key1, int key2)
		{
			return Marshal.GetLastWin32Error();
		}
	}

	public partial class SecureClient
	{
		/// <summary>Call proxy: the certificate removed from its store (crypt32 CertDeleteCertificateFromStore).</summary>
		internal static bool DeleteCertificate(IntPtr context, char key1, char key2)
		{
			return WinSSL.CertDeleteCertificateFromStore(context);
		}
	}

	internal sealed partial class BerCodec
	{
		/// <summary>Call proxy: a store opened by its provider (crypt32 CertOpenStore; provider 2 is a memory store).</summary>
		internal static IntPtr ComputeStateMachine<T0>(int provider, int encoding, IntPtr cryptProvider, int flags, T0 parameter, int key1, int key2)
		{
			return CertificateNative.CertificateHelper.CertOpenStore((IntPtr)provider, encoding, cryptProvider, flags, (string)(object)parameter);
		}
	}

	internal sealed partial class RdnSetCoder
	{
		/// <summary>Call proxy: the certificate added to the store (crypt32 CertAddCertificateContextToStore).</summary>
		internal static bool TryAddCertToStore(IntPtr store, IntPtr context, int disposition, int key1, char key2)
		{
			return WinSSL.CertAddCertificateContextToStore(store, context, disposition);
		}
	}

	/// <summary>Call proxies of the PFX export.</summary>
	internal static class CertificateImporter
	{
		/// <summary>Call proxy: the store exported as PFX under the password (crypt32 PFXExportCertStoreEx).</summary>
		internal static object ExportPfxStore<T0>(int size, IntPtr store, CRYPT_BLOB blob, T0 password, uint flags, int key1, char key2)
		{
			return CertMgrLib.GetPFXExportCertStore(size, store, blob, (string)(object)password, flags);
		}
	}

	public partial class ConnectionSettings4
	{
		/// <summary>Call proxy: the certificate info signed and encoded (crypt32 CryptSignAndEncodeCertificate).</summary>
		internal static void SignCertificate(IntPtr provider, int keySpec, CERT_INFO info, CRYPT_ALGORITHM_IDENTIFIER algorithm, byte[] encoded, ref int length, int key1, int key2)
		{
			CertMgrLib.CryptSignAndEncodeCertificate(provider, keySpec, info, algorithm, encoded, ref length);
		}

		/// <summary>Call proxy: the key containers of the store's certificates deleted.</summary>
		internal static void DeleteCertificates(IntPtr store, int key1, char key2)
		{
			CertificateNative.CertificateHelper.DeleteKeyContainers(store);
		}
	}

	internal sealed partial class RollingFileWriter
	{
		/// <summary>Call proxy: a serial number's bytes, least significant first (as CERT_INFO keeps it).</summary>
		internal static object LongToBytes(long value, int key1, int key2)
		{
			return BitConverter.GetBytes(value);
		}
	}

	public partial class CacheChecker
	{
		internal sealed partial class CacheRecord
		{
			/// <summary>Call proxy: the system time as a file time.</summary>
			internal static void ConvertToFileTime(ref SYSTEMTIME systemTime, ref MYFILETIME fileTime, char key1, int key2)
			{
				CertificateNative.NativeMethods.ConvertSystemTimeToFileTime(ref systemTime, ref fileTime);
			}
		}
	}

	internal static partial class XCD
	{
		/// <summary>Call proxy: a certificate context of the encoding (crypt32 CertCreateCertificateContext).</summary>
		internal static IntPtr P(int encoding, byte[] data, int length, int key1, int key2)
		{
			return WinSSL.CertCreateCertificateContext(encoding, data, length);
		}
	}

	public abstract partial class ReplicationJob
	{
		/// <summary>Call proxy: the store closed (crypt32 CertCloseStore).</summary>
		internal static bool CloseCertificateStore(IntPtr store, int flags, char key1, int key2)
		{
			return WinSSL.CertCloseStore(store, flags);
		}
	}
}

namespace EvdeFen.ADO
{
	public abstract partial class ADOParameterCollectionImpl
	{
		/// <summary>Call proxy: the certificate tied to its key container (CERT_KEY_PROV_INFO property).</summary>
		internal static void SetCertificateContextProperty<T0, T1>(T0 containerName, T1 providerName, uint flags, int keySpec, IntPtr context, char key1, int key2)
		{
			CertificateNative.CertificateHelper2.SetKeyProviderInfoByName((string)(object)containerName, (string)(object)providerName, flags, keySpec, context);
		}
	}
}

namespace MelmeTro.DbOps
{
	public partial class ListColumns
	{
		/// <summary>Call proxy: whether the extension is critical.</summary>
		internal static bool IsCriticalExtension(IntPtr extension, int key1, int key2)
		{
			return CertificateNative.CertificateHelper.IsExtensionCritical(extension);
		}
	}
}

namespace MelmeTro.help.odata
{
	internal sealed partial class CalviLia_p_CacheMetadata_rst
	{
		/// <summary>Call proxy: the certificate added to the store.</summary>
		internal static void ImportCertificate(IntPtr store, IntPtr context, int disposition, char key1, int key2)
		{
			CertLib.AddCertificateToStore(store, context, disposition);
		}
	}
}

namespace MelmeTro.Formatters
{
	public partial class contains
	{
		/// <summary>Call proxy: the decoded request info of a buffer.</summary>
		internal static CERT_REQUEST_INFO BuildCertRequest(byte[] buffer, int key1, int key2)
		{
			return CertificateNative.CertificateHelper2.DecodeCertRequestInfo(buffer);
		}
	}
}

namespace MelmeTro.includes
{
	internal sealed partial class settingsServerForm_rst
	{
		/// <summary>Call proxy: the certificate's issuer name blob.</summary>
		internal static CRYPT_BLOB IssuerBlob(IntPtr certificate, char key1, int key2)
		{
			return CertMgrLib.GetIssuerBlob(certificate);
		}
	}
}

namespace execmodel
{
	public partial class InsensitiveComparator
	{
		/// <summary>Call proxy: the blob given a new block of the size.</summary>
		internal static void AllocateBlob<T0>(T0 blob, int size, int key1, char key2)
		{
			((CAPIBlob)(object)blob).Allocate(size);
		}
	}
}
