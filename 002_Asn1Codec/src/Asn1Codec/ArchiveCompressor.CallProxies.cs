namespace Asn1Codec
{
	internal sealed partial class ArchiveCompressor
	{
		/// <summary>Call proxy: the application's appSettings.</summary>
		internal static System.Collections.Specialized.NameValueCollection ReadAppSettings(char key1, int key2)
		{
			return System.Configuration.ConfigurationManager.AppSettings;
		}
	}
}
