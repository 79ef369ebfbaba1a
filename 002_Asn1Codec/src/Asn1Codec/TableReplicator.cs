/*
 * Copies a table to and from a companion backup table over a separate connection built from the
 * caller's settings. The constructor fixes both table names. CreateBackup, Restore and Replicate
 * each open that connection if needed, run their steps and dispose it at the end, and all three do
 * nothing for AccessOleDbDialect. The copy statement comes from GetJoinCondition, with its
 * argument order chosen by the copy direction.
 */
using System;
using EvdeFen.Sql;
namespace Asn1Codec
{
	//miscellaneous methods for Replication
	public class TableReplicator
	{
		private const string BackupSuffix = "_BACKUP";

		private SqlTable backupTable;

		private DelegatingDataAccess.TableContext context = new DelegatingDataAccess.TableContext();

		/// <summary>
		/// The schema falls back to the table's own when the connection has none, yet the new
		/// connection still receives connection.GetSchemaName(), possibly null. The backup name
		/// comes from ReplicateCommand.FitToColumnLength with the drl option, the table name and
		/// _BACKUP, and the backup table has no catalog or schema.
		/// </summary>
		internal TableReplicator(QueryConnection connection, SqlTable table)
		{
			string schema = connection.GetSchemaName();
			bool flag = schema == null;
			if (flag)
			{
				schema = table.GetSchema();
			}
			this.context.Source = new QueryConnection(connection.GetDataSource(), connection.GetConnectionString(), CacheDbType.a, connection.GetOptions(), connection.GetSchemaName());
			string name = table.GetName();
			string tableName = ReplicateCommand.FitToColumnLength(this.context.Source, this.context.Source.GetOptions().drl, name, TableReplicator.BackupSuffix);
			this.context.Table = new SqlTable(table.GetCatalog(), schema, name);
			this.backupTable = new SqlTable(null, null, tableName, tableName);
		}

		public void Restore()
		{
			bool flag = this.context.Source.GetDialect() is AccessOleDbDialect;
			if (!flag)
			{
				this.EnsureOpen();
				flag = !CacheDatabaseHelper.g(this.context.Source, this.backupTable);
				if (!flag)
				{
					// CreateBackup ends by disposing the connection, so it is reopened before the
					// copy runs.
					this.CreateBackup();
					this.EnsureOpen();
				}
				// Restore builds the statement with the live table first and the backup second.
				this.context.Source.PrepareCommand(this.BuildCopyStatement(false), false);
				this.context.Source.Execute();
				this.CloseConnection();
			}
		}

		public void Replicate()
		{
			bool flag = this.context.Source.GetDialect() is AccessOleDbDialect;
			if (!flag)
			{
				this.EnsureOpen();
				flag = !CacheDatabaseHelper.g(this.context.Source, this.backupTable);
				// Work happens only when CacheDatabaseHelper.g holds for the backup table;
				// otherwise the connection is just closed.
				if (!flag)
				{
					flag = !CacheDatabaseHelper.g(this.context.Source, this.context.Table);
					if (!flag)
					{
						CacheDatabaseHelper.S(this.context.Source, this.context.Table);
					}
					// Replicate builds the statement with the backup first and the live table
					// second, the reverse of Restore.
					this.context.Source.PrepareCommand(this.BuildCopyStatement(true), false);
					this.context.Source.Execute();
				}
				this.CloseConnection();
			}
		}

		public void CreateBackup()
		{
			bool flag = this.context.Source.GetDialect() is AccessOleDbDialect;
			if (!flag)
			{
				this.EnsureOpen();
				flag = !CacheDatabaseHelper.g(this.context.Source, this.backupTable);
				if (!flag)
				{
					CacheDatabaseHelper.S(this.context.Source, this.backupTable);
				}
				this.CloseConnection();
			}
		}

		/// <summary>
		/// The catch only rethrows, so failures from GetJoinCondition reach the caller unchanged.
		/// </summary>
		private string BuildCopyStatement(bool fromBackup)
		{
			string result;
			try
			{
				bool flag = fromBackup;
				if (flag)
				{
					result = this.context.Source.GetJoinCondition(this.backupTable, this.context.Table);
				}
				else
				{
					result = this.context.Source.GetJoinCondition(this.context.Table, this.backupTable);
				}
			}
			catch (Exception)
			{
				throw;
			}
			return result;
		}

		private void EnsureOpen()
		{
			bool flag = this.context.Source.IsClosed();
			if (flag)
			{
				this.context.Source.Open();
			}
		}

		/// <summary>
		/// The connection is disposed rather than closed, and only when it is not already closed.
		/// </summary>
		private void CloseConnection()
		{
			bool flag = this.context.Source.IsClosed();
			if (!flag)
			{
				this.context.Source.Dispose();
			}
		}

		internal sealed class CopyContext
		{
			internal PagedResultSet.ColumnSlot[] Rows;

			internal int Count;

			internal object[] Values;
		}
	}
}
