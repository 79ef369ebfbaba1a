namespace Asn1Codec
{
	sealed partial class HmacMd5
	{
		/// <summary>Call proxy: take the lock.</summary>
		internal static void ReleaseResources<T0>(T0 lockObject, int key1, char key2) where T0 : class
		{
			System.Threading.Monitor.Enter(lockObject);
		}
	}
}
