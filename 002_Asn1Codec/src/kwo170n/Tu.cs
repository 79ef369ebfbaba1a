namespace kwo170n
{
	internal sealed partial class Tu
	{
		/// <summary>
		/// Holder of a buffer its owner keeps behind one field.
		/// </summary>
		internal sealed class aau
		{
			internal GrowableByteBuffer w;
		}
	}
}
