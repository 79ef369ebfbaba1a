namespace kwo170n
{
	internal static class nnv
	{
		internal static System.Net.IPHostEntry K<T0>(T0 host, int key, int check)
		{
			return System.Net.Dns.GetHostEntry((string)(object)host);
		}
	}
}
