namespace Ciphers
{
	/// <summary>
	/// The state every block-mode transform keeps, and the steps its modes are made of.
	/// </summary>
	internal abstract partial class CipherModeBase
	{
		// reuse and multi-block flags
		protected internal bool agk;
		protected internal bool agl;

		// block and feedback sizes in bytes
		protected internal int agm;
		protected internal int agn;

		// the working block, and the chaining value (the IV at the start)
		protected internal byte[] ago;
		protected internal byte[] agp;

		protected internal System.Security.Cryptography.CipherMode agq;
		protected internal System.Security.Cryptography.PaddingMode agr;

		// set by the keystream transforms
		protected internal bool ags;

		// up to two blocks held back for the final block
		protected internal byte[] agt;
		protected internal int L;

		protected internal bool agu;
		protected internal ListAccess.fs.HeaderState agv;

		// the fields above under the names some transforms use
		protected internal bool CanReuse { get { return agk; } set { agk = value; } }

		protected internal bool CanTransformMultiple { get { return agl; } set { agl = value; } }

		protected internal System.Security.Cryptography.CipherMode ActiveMode { get { return agq; } set { agq = value; } }

		protected abstract void ProcessEcb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		protected abstract void ProcessCbc(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		protected abstract void ProcessOfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		protected abstract void ProcessOfbShifted(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		protected abstract void ProcessCfb(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		protected abstract void ProcessCfbShifted(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		protected abstract void ProcessWholeBuffer(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

		protected abstract byte[] ProcessCtsTail(byte[] input, int inputOffset, int count);

		public abstract byte[] TransformFinalBlock(byte[] input, int inputOffset, int count);
	}

	internal abstract partial class EncryptionModeBase
	{
		// transforms the working block ago in place
		protected abstract void EncryptBlock();
	}

	internal abstract partial class DecryptionModeBase
	{
		// transforms the working block ago in place
		protected abstract void EncryptOrDecryptBlock();
	}
}
