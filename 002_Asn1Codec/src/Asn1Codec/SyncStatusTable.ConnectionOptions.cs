namespace Asn1Codec
{
	public partial class SyncStatusTable
	{
		public partial class SyncEntry
		{
			internal sealed class ConnectionOptions
			{
				internal LdapConnection Settings;

				internal LdapListener Options;

				internal ConnectionOptions()
				{
				}
			}
		}
	}
}
