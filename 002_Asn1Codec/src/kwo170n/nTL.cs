namespace kwo170n
{
	/// <summary>
	/// A database connection as the provider sees it: connect, transactions, metadata and queries.
	/// </summary>
	internal interface nTL
	{
		void BeginTransaction();

		void CommitTransaction();

		void Connect();

		void Disconnect();

		nLC ExecuteQuery(ESa h, ESp s, int ab);

		bool GetAutoCommit();

		string[] GetCatalogs();

		ESn[] GetColumns(string h, string s, string ab);

		ESv[] GetIndexes(string h, string s, string ab);

		int GetIsolationLevel();

		ESY[] GetProcedureParameters(string h, string s, string ab);

		ESw[] GetProcedures(string h, string s, string ab);

		ESj[] GetSchemas(string h);

		ESQ[] GetTables(string h, string s, string ab);

		ESQ[] GetViews(string h, string s, string ab);

		void L();

		void Reset();

		void RollbackTransaction();

		void SetAutoCommit(bool h);

		void SetConnection(nvS h);

		void SetIsolationLevel(int h);

		void TestConnection();

		void Un();

		void i(nTF h);

		void w();
	}
}
