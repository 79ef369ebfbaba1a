namespace kwo170n
{
	internal static class pC
	{
		internal static System.Net.Sockets.AddressFamily r<T0>(T0 address, int key, int check) where T0 : System.Net.IPAddress
		{
			return address.AddressFamily;
		}
	}
}
