namespace kwo170n
{
	internal static class iE
	{
		internal static int C<T0>(T0 endPoint, int key, int check) where T0 : System.Net.IPEndPoint
		{
			return endPoint.Port;
		}
	}
}
