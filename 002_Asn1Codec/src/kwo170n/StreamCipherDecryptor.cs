using System.Security.Cryptography;
namespace kwo170n {
	internal sealed class StreamCipherDecryptor : EuH {
		private npH.N holder;
		internal StreamCipherDecryptor(byte[] b, byte[] c, CipherMode e, PaddingMode h)
			: base(c, 8, 8, e, h) {
			holder = new npH.N();
			holder.e = new KeystreamGenerator();
			// Decryption must key its own generator identically so its keystream lines up with the
			// encryptor's.
			holder.e.SetKey(b);
			fuv = true;
			fun = true;
			fuo = true;
		}
		protected override void dG() {
			StreamCipherCore.Decrypt(fur, holder.e);
		}
	}
}
