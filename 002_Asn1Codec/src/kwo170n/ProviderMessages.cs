namespace kwo170n
{
	/// <summary>
	/// Messages and errors of the data provider, with their arguments filled in.
	/// </summary>
	internal static class ProviderMessages
	{
		internal static string f(string format, object[] args)
		{
			return MessageLocalizer.S(null, format, args);
		}

		internal static ua T(string code, string format, object[] args)
		{
			return MessageLocalizer.r(null, code, format, args);
		}
	}
}
