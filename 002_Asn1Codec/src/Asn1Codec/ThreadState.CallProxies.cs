namespace Asn1Codec
{
	internal static partial class ThreadState
	{
		/// <summary>Whether the thread is running.</summary>
		internal static bool a<T0>(T0 thread, int key1, char key2)
		{
			return ((System.Threading.Thread)(object)thread).IsAlive;
		}
	}
}
