namespace EvdeFen.Sql
{
	/// <summary>
	/// Descriptive values kept with a table or certificate record (Asn1Codec.TableInfo2): its name,
	/// alias, remarks, comment, default, kind, and a list of entries.
	/// </summary>
	public static class SqlTableMeta
	{
		public sealed class P
		{
			public string B;
			public string g;
			public string d;
			public string c;
			public string U;
			public string e;
			public object k;
		}
	}
}
