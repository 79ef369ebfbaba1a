namespace kwo170n
{
	/// <summary>
	/// The data-access options this process runs with; an option nobody set reads as the default the
	/// caller gives (Asn1Codec.ConfigReader plays the same part).
	/// </summary>
	public static class ProcessOptions
	{
		public static readonly OptionSet A = new OptionSet();
	}
}
