using System;
using EvdeFen.Sql;

namespace Asn1Codec
{
	/// <summary>
	/// Answers a select from a system table (sys_tables, sys_columns, ...): the connection's
	/// metadata served as tables, queried through the in-memory query engine.
	/// </summary>
	internal sealed class UserTableSelectStatement : DualTableStatement
	{
		private IDataAccess metadataAccess;

		private bool UseQueryEngine;

		/// <summary>
		/// useQueryEngine chooses whether the metadata access runs under the query engine (and is
		/// connected at once); the default constructor passes true.
		/// </summary>
		public UserTableSelectStatement(bool useQueryEngine)
		{
			UseQueryEngine = useQueryEngine;
		}

		public UserTableSelectStatement()
			: this(true)
		{
		}

		/// <summary>
		/// The columns are always fetched, but stored only when a table name is given.
		/// </summary>
		protected internal override TypedHashtable<string, ColumnInfoCollection> BuildTableColumns(string catalog, string schema, string table, TypedList<SqlColumn> columns)
		{
			ColumnInfo[] found = GetMetadataAccess().GetColumns(catalog, schema, table);
			TypedHashtable<string, ColumnInfoCollection> tables = new TypedHashtable<string, ColumnInfoCollection>();
			if (!StringUtil.IsNullOrEmpty(table))
			{
				tables.Put(table.ToLower(), new ColumnInfoCollection(found));
			}
			return tables;
		}

		protected internal override IResultSet CreateResultSet()
		{
			SQLQuery query = new SQLQuery(Parser, CommandType);
			return GetMetadataAccess().ExecuteQuery(query, Parameters, Behavior);
		}

		/// <summary>
		/// The access is made on first use and then kept.
		/// </summary>
		private IDataAccess GetMetadataAccess()
		{
			if (metadataAccess == null)
			{
				metadataAccess = CreateMetadataAccess();
			}
			return metadataAccess;
		}

		private IDataAccess CreateMetadataAccess()
		{
			IDataAccess access;
			if (UseQueryEngine)
			{
				access = new execmodel.ExecModel(new MetadataConnection());
				access = new DelegatingDataAccess(access);
				access.SetConnection(ConnectionContext);
				// A failed connect is ignored: the access is returned all the same.
				try
				{
					access.Connect();
				}
				catch (Exception)
				{
				}
			}
			else
			{
				access = new MetadataConnection();
				access.SetConnection(ConnectionContext);
			}
			access.SetParent(this);
			return access;
		}
	}
}
