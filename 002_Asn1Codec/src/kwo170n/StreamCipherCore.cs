using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
namespace kwo170n {
	internal sealed class StreamCipherCore : StreamCipher {
		[StructLayout(LayoutKind.Auto)]
		internal struct Buffer {
			internal char[] Chars;
			internal string Text;
		}
		internal static void XorKeystream(byte[] b, KeystreamGenerator c) {
			// One keystream byte is drawn per data byte, so the generator advances by exactly the
			// buffer length.
			byte[] keystream = new byte[b.Length];
			niS.n<RandomNumberGenerator>(c, keystream, 807, '͵');
			for (int i = 0; i < b.Length; i++) {
				b[i] ^= keystream[i];
			}
		}
		/// <summary>
		/// XOR is its own inverse, so decryption repeats the encryption step.
		/// </summary>
		internal static void Decrypt(byte[] b, KeystreamGenerator c) {
			XorKeystream(b, c);
		}
	}
}
