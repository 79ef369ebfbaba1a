namespace EvdeFen.Sql
{
	public partial class SqlParser
	{
		public SqlCheckCacheStatement GetCheckCache()
		{
			return _statement as SqlCheckCacheStatement;
		}
	}
}
