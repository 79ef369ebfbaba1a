namespace kwo170n
{
	internal sealed partial class EQE
	{
		/// <summary>
		/// Holder of two buffers and a number its owner keeps behind one field.
		/// </summary>
		internal sealed class W
		{
			internal GrowableByteBuffer O;

			internal GrowableByteBuffer V;

			internal int q;
		}
	}
}
