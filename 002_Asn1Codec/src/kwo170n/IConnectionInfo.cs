namespace kwo170n
{
	/// <summary>
	/// A data connection as the metadata nodes and the replication lock see it: its schema name and
	/// its connection properties (the role EvdeFen.Sql.IDataConnection plays in the readable code).
	/// </summary>
	internal interface IConnectionInfo
	{
		string GetSchemaName();

		string GetConnectionProperty(string name);
	}
}
