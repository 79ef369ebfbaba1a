namespace Asn1Codec
{
	internal partial class InflaterStream
	{
		/// <summary>Call proxy: the end point's IP address.</summary>
		internal static System.Net.IPAddress GetEndpointAddress<T0>(T0 endPoint, int key1, int key2) where T0 : System.Net.IPEndPoint
		{
			return endPoint.Address;
		}
	}
}
