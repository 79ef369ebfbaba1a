namespace kwo170n
{
	internal static class Xp
	{
		internal static System.Net.IPAddress u<T0>(T0 endPoint, int key, int check) where T0 : System.Net.IPEndPoint
		{
			return endPoint.Address;
		}
	}
}
