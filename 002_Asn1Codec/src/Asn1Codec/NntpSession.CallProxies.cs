using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class NntpSession
	{
		internal static GCHandle AllocHandle<T0>(T0 target, GCHandleType type, int key1, int key2)
		{
			return GCHandle.Alloc(target, type);
		}

		/// <summary>Call proxy: whether the character is an ASCII letter or digit.</summary>
		internal static bool IsAlphanumericAt(char c, int key1, int key2)
		{
			return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
		}

		/// <summary>Call proxy: adds the certificate to the store.</summary>
		internal static void j<T0, T1>(T1 store, T0 certificate, int key1, int key2)
		{
			((X509Store)(object)store).Add((X509Certificate2)(object)certificate);
		}
	}
}
