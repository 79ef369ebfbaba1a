namespace Ciphers
{
	internal partial class TransformHost
	{
		// the PPMd encoder's settings (PpmdEncoderStream)
		internal sealed class EncoderOptions
		{
			internal bool HeaderWritten;
			internal int ModelOrder;
			internal int MemorySize;
		}
	}
}
