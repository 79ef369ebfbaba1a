using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Permissions;

using System.Windows.Forms;

namespace Asn1Codec
{
	internal sealed class HmacSigner : HmacUtil {
		internal byte[] KeyBytes;

		internal System.Security.Cryptography.HashAlgorithm Hasher;

		/// <summary>
		/// Any failure to create the MD5 hasher is rethrown wrapped in OpmlException.
		/// </summary>
		internal HmacSigner(byte[] key) {
			try {
				Hasher = ProxySettings2.CreateHashAlgorithm<string>("MD5", 'ˢ', 699);
			}
			catch(System.Exception ex) {
				throw new OpmlException(ex);
			}

			// The key is normalized once here so each ComputeMac call gets a full 64-byte block.
			KeyBytes = HmacUtil.NormalizeKey(Hasher, key);
		}

		public byte[] ComputeMac(byte[] data) {
			return HmacUtil.ComputeHmac(Hasher, KeyBytes, data);
		}

		internal static DialogResult ShowMessageBox<T0, T1>(T1 text, T0 caption, MessageBoxButtons buttons, MessageBoxIcon icon, short key, char salt) where T0 : class where T1 : class {
			return MessageBox.Show((string)(object)text, (string)(object)caption, buttons, icon);
		}
	}
}
