namespace EvdeFen.Sql
{
	public abstract partial class SqlColumn
	{
		/// <summary>Reads the named section of the application's configuration file.</summary>
		internal static object O<T0>(T0 sectionName, int key1, int key2)
		{
#pragma warning disable 618
			return System.Configuration.ConfigurationSettings.GetConfig((string)(object)sectionName);
#pragma warning restore 618
		}
	}
}
