namespace kwo170n
{
	/// <summary>
	/// Log messages of the data provider, with their arguments filled in.
	/// </summary>
	internal static class ProviderLogMessages
	{
		internal static string E(string format, object[] args)
		{
			return MessageLocalizer.S(null, format, args);
		}
	}
}
