namespace kwo170n
{
	internal sealed partial class RTF
	{
		internal static object f<T0>(T0 sectionName, int key, int check)
		{
			return System.Configuration.ConfigurationSettings.GetConfig((string)(object)sectionName);
		}
	}
}
