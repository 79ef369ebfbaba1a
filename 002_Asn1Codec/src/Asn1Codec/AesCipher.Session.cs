namespace Asn1Codec
{
	internal partial class AesCipher
	{
		internal sealed class Session
		{
			internal ConnectionProvider Context;
			
			internal System.Data.Common.DbConnection Connection;
			
			internal string Name;
			
			internal string Path;
			
			internal QueryConnection Reader;
			
			internal CacheDataAccess Writer;									
		}
	}
}
