namespace kwo170n
{
	internal static class vk
	{
		internal static string L(System.Exception error)
		{
			return error.Message;
		}
	}
}
