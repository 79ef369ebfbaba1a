namespace kwo170n
{
	internal sealed partial class Rva
	{
		/// <summary>
		/// Holder of an owned flag and a mutex its owner keeps behind one field.
		/// </summary>
		internal sealed class OwnedMutex
		{
			internal bool a;

			internal System.Threading.Mutex b;
		}
	}
}
