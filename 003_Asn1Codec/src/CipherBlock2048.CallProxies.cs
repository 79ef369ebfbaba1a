namespace Asn1Codec
{
	internal sealed partial class CipherBlock2048
	{
		/// <summary>Call proxy: release the lock.</summary>
		internal static void ExitLock<T0>(T0 lockObject, int key1, char key2) where T0 : class
		{
			System.Threading.Monitor.Exit(lockObject);
		}
	}
}
