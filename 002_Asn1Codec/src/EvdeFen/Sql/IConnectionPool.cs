namespace EvdeFen.Sql
{
	/// <summary>
	/// The pool of open data connections, keyed by connection string (the connection pools
	/// implement it; ADO connections acquire and release through it).
	/// </summary>
	public interface IConnectionPool
	{
		IDataConnection Acquire(string connectionString);
		void ReleaseConn(IDataConnection connection);
		void ClearAll();
	}
}
