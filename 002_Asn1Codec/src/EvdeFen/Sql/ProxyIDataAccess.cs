/*
 * Base for data-access wrappers linked in a chain. Each virtual call goes to the next IDataAccess
 * when one was given. Without one, it falls back to a neutral result: null, an empty array, true
 * for auto-commit or 0 for isolation level. Subclasses override only the calls they change.
 * GetNext walks the chain, and SetParent and GetParent keep the owning node.
 */
using MelmeTro;
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
	public abstract partial class ProxyIDataAccess : IDataAccess, IDataNode
	{

		internal global::Asn1Codec.ApiServerConnectionBase Session;
		internal string ProviderName;
		internal string ConnectionTag;
		internal global::Asn1Codec.ApiServerConnectionBase ActiveSession;

		/// <summary>
		/// May be null; every forwarding member checks it first, so a proxy with no next element
		/// acts as a no-op data source.
		/// </summary>
		protected IDataAccess _next = null;
		protected IDataNode _parent = null;

		public ProxyIDataAccess(IDataAccess next)
		{
			_next = next;
		}

		public virtual DbOption GetDbOption()
		{
			// Without a next element there is no option to report, so null comes back.
			return (_next != null) ? _next.GetDbOption() : null;
		}

		public virtual void SetConnection(IDataConnection connection)
		{
			if (_next != null) _next.SetConnection(connection);
		}

		public virtual bool GetAutoCommit()
		{
			// With nothing to ask, auto-commit is reported as on.
			return ((_next != null) ? _next.GetAutoCommit() : true);
		}

		public virtual void SetAutoCommit(bool commitOption)
		{
			if (_next != null) _next.SetAutoCommit(commitOption);
		}

		public virtual void BeginTransaction()
		{
			if (_next != null) _next.BeginTransaction();
		}

		public virtual void CommitTransaction()
		{
			if (_next != null) _next.CommitTransaction();
		}

		public virtual void RollbackTransaction()
		{
			if (_next != null) _next.RollbackTransaction();
		}

		public virtual int GetIsolationLevel()
		{
			// The fallback isolation level is 0.
			return (_next != null) ? _next.GetIsolationLevel() : 0;
		}

		public virtual void SetIsolationLevel(int level)
		{
			if (_next != null) _next.SetIsolationLevel(level);
		}

		/// <summary>
		/// Does nothing and is not passed down the chain; ConnectionPool.ReleaseConn calls Reset on
		/// a connection's data access when the connection returns to Idle.
		/// </summary>
		public virtual void Reset()
		{
		}

		public virtual string[] GetCatalogs()
		{
			// Metadata calls fall back to empty arrays rather than null, so callers can loop over
			// the result without a null check.
			return (_next != null) ? _next.GetCatalogs() : new string[0];
		}

		public virtual SchemaInfo[] GetSchemas(string catalog)
		{
			return (_next != null) ? _next.GetSchemas(catalog) : new SchemaInfo[0];
		}

		public virtual TableInfo[] GetTables(string catalog, string schema, string table)
		{
			return (_next != null) ? _next.GetTables(catalog, schema, table) : new TableInfo[0];
		}

		public virtual TableInfo[] GetViews(string catalog, string schema, string view)
		{
			return (_next != null) ? _next.GetViews(catalog, schema, view) : new TableInfo[0];
		}

		public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			return (_next != null) ? _next.GetColumns(catalog, schema, table) : new ColumnInfo[0];
		}

		public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			return (_next != null) ? _next.GetIndexes(catalog, schema, table) : new IndexInfo[0];
		}

		public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			return (_next != null) ? _next.GetProcedures(catalog, schema, procedure) : new SpInfo[0];
		}

		public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			return (_next != null) ? _next.GetProcedureParameters(catalog, schema, procedure) : new SpParameterInfo[0];
		}

		public virtual IResultSet PrepareQuery(SQLQuery sqlQuery)
		{
			// Query calls return null without a next element, so callers must handle a missing
			// result set.
			return (_next != null) ? _next.PrepareQuery(sqlQuery) : null;
		}

		public virtual IResultSet ExecuteQuery(SQLQuery sqlQuery, QueryParameterCollection commandParameters, int behavior)
		{
			return (_next != null) ? _next.ExecuteQuery(sqlQuery, commandParameters, behavior) : null;
		}

		public virtual void TestConnection()
		{
			if (_next != null) _next.TestConnection();
		}

		/// <summary>
		/// Connection lifecycle calls are skipped silently when there is no next element.
		/// </summary>
		public virtual void Connect()
		{
			if (_next != null) _next.Connect();
		}

		public virtual void Disconnect()
		{
			if (_next != null) _next.Disconnect();
		}

		public virtual IDataAccess GetNext()
		{
			return _next;
		}

		/// <summary>
		/// Only stores the parent; nothing here registers this proxy with it.
		/// </summary>
		public virtual void SetParent(IDataNode parent)
		{
			_parent = parent;
		}

		public virtual IDataNode GetParent()
		{
			return _parent;
		}

		internal sealed class ProxyScope
		{
			internal global::Asn1Codec.ObjectStack2 Metadata;

			internal global::Asn1Codec.XmlNode2 Parameters;
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ProxyMetadata
		{
			internal global::Asn1Codec.TypedHashtable<string, string> S;
		}

	}
}
