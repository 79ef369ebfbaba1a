using System.Runtime.InteropServices;
using System.Security.Cryptography;
namespace kwo170n {
	internal sealed class StreamCipherEncryptor : Euv {
		[StructLayout(LayoutKind.Auto)]
		internal struct State {
			internal RZu Header;
			internal GrowableByteBuffer First;
			internal GrowableByteBuffer Second;
			internal RSS Source;
			internal RSS Target;
			internal FEd Frame;
			internal StreamWrapperBase Record;
			internal long Offset;
			internal long Length;
			internal bool IsOpen;
			internal bool IsMoved;
			internal bool IsBusy;
			internal GrowableByteBuffer Last;
		}
		private KeystreamGenerator generator = new KeystreamGenerator();
		internal StreamCipherEncryptor(byte[] c, byte[] e, CipherMode f, PaddingMode h)
			: base(e, 8, 8, f, h) {
			// The keystream state is built from the key alone; the IV goes only to the base
			// transform.
			generator.SetKey(c);
			fuv = true;
			fun = true;
			fuo = true;
		}
		/// <summary>
		/// Each call XORs the working buffer in place, advancing the shared keystream, so blocks
		/// must be processed in order.
		/// </summary>
		protected override void dq() {
			StreamCipherCore.XorKeystream(fur, generator);
		}
	}
}
