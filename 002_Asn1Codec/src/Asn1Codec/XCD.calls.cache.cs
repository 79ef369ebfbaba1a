namespace Asn1Codec
{
	internal static partial class XCD
	{
		/// <summary>Waits on the object's monitor (which the caller holds) until pulsed or the timeout passes.</summary>
		internal static bool h<T0>(T0 slot, int timeout, char key1, char key2) where T0 : class
		{
			return System.Threading.Monitor.Wait(slot, timeout);
		}
	}
}
