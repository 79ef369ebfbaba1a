namespace kwo170n
{
	internal static class ExternalErrorCodeProxy
	{
		internal static int J<T0>(T0 error, int key, int check) where T0 : System.Runtime.InteropServices.ExternalException
		{
			return error.ErrorCode;
		}
	}
}
