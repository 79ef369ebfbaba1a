namespace kwo170n
{
	internal sealed partial class uC
	{
		/// <summary>
		/// Holder of a filter's encoding and its source bytes its owner keeps behind one field.
		/// </summary>
		internal sealed class A
		{
			internal BerEncodingBuffer b;

			internal byte[] filterBytes;
		}
	}
}
