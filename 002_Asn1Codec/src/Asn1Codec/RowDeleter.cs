/*
 * Three database helpers built on shared base classes. RowDeleter turns key columns into a
 * parameterised DELETE and passes incoming result rows through the inherited CacheRows path, using
 * a copy of the sync options. TableRenameBackup and TableMergeBackup each set a table's contents
 * aside and later put them back. Both use stateFlags: OnBackupCreated acts only in the DefaultFlag
 * state and moves to DropFlag on success, and OnBackupRemoved acts only in DropFlag and returns to
 * DefaultFlag. Every failure in these steps is caught and logged when a logger is present, never
 * rethrown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;

using EvdeFen.Sql;
using dbops;
using MelmeTro;

namespace Asn1Codec {
	/// <summary>
	/// Deletes rows matching the key columns.
	/// </summary>
	internal sealed class RowDeleter : CacheWriterBase {
		public RowDeleter(RealDbDataAccess dataAccess, ILogger logger) : base(dataAccess, logger) {
		}

		/// <summary>
		/// Prepares the command from the target table and the result metadata, then hands it, the
		/// schema table and the rows to CacheRows. A null result becomes an empty RunStatus. The
		/// work sits between paired EnterLock and ExitMonitor calls on the connection.
		/// </summary>
		public override RunStatus BuildResult(IResultSet resultSet, SqlTable tableToReplace, ColumnInfo[] columnData, SyncOptions assistInfo) {
			object[] parameters;
			IDbCommand selectCommand = null;
			try {
				var connection = DataAccess.GetDbConnection();
				ItemForwarder.EnterLock<object>(connection, 'ƺ', 466); try {
				selectCommand = PrepareCommand(tableToReplace, resultSet.GetMetadata(), out DataTable schemaTable);
				// The options are cloned so that the Offset clamp below leaves the caller's object
				// unchanged; a negative Offset becomes 0.
				object resultObject = assistInfo.Clone();
				var assist = (resultObject as SyncOptions);
				if (!(assist.Offset >= 0))
					assist.Offset = 0;
				return (RunStatus) CacheRows(selectCommand as DbCommand, schemaTable, resultSet, columnData, (SyncOptions) resultObject)
					?? new RunStatus();
				}
				finally { MelmeTro.ApiOps.Delete.ExitMonitor<object>(connection, 741, 749); }
			} finally {
				// selectCommand is set only once PrepareCommand returns, so a failure before that
				// point skips disposal here.
				if (selectCommand != null)
					ComponentDisposer.q<Component>(selectCommand as DbCommand, 267, 323);
			}
		}

		protected internal override string BuildCommandText(SqlTable table, ColumnInfo[] columns) {
			SqlExpression criteria = null;
			for (int j = 0; j < columns.Length; j++) {
				SqlColumn column = new SqlGeneralColumn(columns[j].GetColumnAlias());
				SqlExpression param = new SqlValueExpression("@p" + (j + 1));
				// On the first pass criteria is null and the else branch runs; later passes join
				// the previous criteria with AND when it is a SqlConditionNode.
				if (criteria is SqlConditionNode)
					criteria = new SqlCondition((SqlConditionNode) criteria, SqlLogicalOperator.And
						, new SqlCriteria(column as SqlGeneralColumn, ComparisonType.EQUAL, param as SqlValueExpression));
				else
					criteria = new SqlCriteria(column as SqlGeneralColumn, ComparisonType.EQUAL, param as SqlValueExpression);
			}
			SqlDeleteStatement deleteStatement = new SqlDeleteStatement((Dialect) null);
			deleteStatement.SetTable(table);
			deleteStatement.SetCriteria(criteria as SqlConditionNode);
			return DataAccess.BuildNativeSQL(deleteStatement);
		}
	}

	/// <summary>
	/// Backs up a table by renaming it.
	/// </summary>
	internal sealed class TableRenameBackup : BackupManagerBase {
		public TableRenameBackup(RealDbDataAccess dataAccess, ILogger logger) : base(dataAccess, logger) {
		}

		/// <summary>
		/// Any leftover backup table is dropped first so the rename has a free name. A failed drop
		/// is only logged, and the rename is still tried.
		/// </summary>
		public override void OnBackupCreated(SqlTable source) {
			if (!IsFlagSet(BackupManagerBase.DefaultFlag))
				return;
			SqlTable backup = MakeBackupTable(source);
			try {
				TableSql.DropTable(dataAccess, backup);
			} catch (Exception e) {
				if (logger != null)
					logger.Log(5, ""
					   , "Unable to drop the table '{0}' for backup. Error: {1}"
					   , new[] { source.GetFullName(), StringUtil.cP(e) });
			}
			try {
				TableSql.RenameTable(dataAccess, source, backup);
				// Set only after a successful rename, so OnBackupRemoved does nothing unless the
				// source really was moved.
				stateFlags = DropFlag;
			} catch (Exception e) {
				if (logger != null)
					logger.Log(2, ""
						, "Unable to rename the table '{0}' for backup. Error: {1}"
						, new[] { source.GetFullName(), StringUtil.cP(e) });
			}
		}

		/// <summary>
		/// Drops the current table to free its name, then renames the backup back. stateFlags
		/// returns to DefaultFlag only when that rename succeeds; otherwise it stays DropFlag.
		/// </summary>
		public override void OnBackupRemoved(SqlTable source) {
			if (!IsFlagSet(BackupManagerBase.DropFlag))
				return;
			SqlTable backup;
			try {
				TableSql.DropTable(dataAccess, source);
			} catch (Exception e) {
				if (logger != null)
					logger.Log(5, ""
						, "Unable to drop the table '{0}' for restoration. Error: {1}"
						, new[] { source.GetFullName(), StringUtil.cP(e) });
			}
			backup = MakeBackupTable(source);
			try {
				TableSql.RenameTable(dataAccess, backup, source);
				stateFlags = BackupManagerBase.DefaultFlag;
			} catch (Exception e) {
				if (logger != null)
					logger.Log(2, ""
						, "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}"
						, new[] { source.GetFullName(), StringUtil.cP(e) });
			}
		}

		/// <summary>
		/// Picks the source by (selector XOR mode) minus 86: a result of 0 decodes source as a
		/// Base64 string, 1 reads the file named by source, and any other result gives null.
		/// </summary>
		internal static byte[] LoadBytes<T>(T source, int mode, char selector) where T : class {
			switch ((selector ^ mode) - 86) {
				case 0:
					return Convert.FromBase64String(source as string);
				case 1:
					return File.ReadAllBytes(source as string);
				default:
					return null;
			}
		}

		internal sealed class BackupState {
			internal byte[] Data;
			internal string SourceName;
			internal string TargetName;
			internal string Schema;
			internal string Sql;
			internal string Alias;
			internal string Label;
			internal string Comment;
			internal bool IsDropped;
			internal ObjectStack2 State;
		}
	}

	/// <summary>
	/// Backs up a table by copying its rows into a temporary table.
	/// </summary>
	internal sealed partial class TableMergeBackup : BackupManagerBase {
		public TableMergeBackup(RealDbDataAccess dataAccess, ILogger logger) : base(dataAccess, logger) {
		}

		/// <summary>
		/// If the temporary table cannot be created, the method returns at once and leaves
		/// stateFlags at DefaultFlag, so no restore is attempted later.
		/// </summary>
		public override void OnBackupCreated(SqlTable source) {
			if (!IsFlagSet(DefaultFlag))
				return;
			ISqlElement backup = MakeBackupTable(source);
			try {
				// backup is replaced by the table CreateTemporaryTable returns, and the rows are
				// copied into that table.
				backup = dataAccess.CreateTemporaryTable(source, backup as SqlTable, true);
			} catch (Exception e) {
				if (logger != null)
					logger.Log(2, ""
						, "Unable to create the backup table of the '{0}' for backup. Error: {1}"
						, new[] { source.GetFullName(), StringUtil.cP(e) });
				return;
			}
			try {
				TableSql.CopyTableRows(dataAccess, source, backup as SqlTable);
				stateFlags = DropFlag;
			} catch (Exception e) {
				if (logger != null)
					logger.Log(2, ""
						, "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}"
						, new[] { source.GetFullName(), StringUtil.cP(e) });
			}
		}

		/// <summary>
		/// Clears the original table before copying the backup rows back, so saved rows are not
		/// added beside existing ones; if clearing fails it returns without copying. The backup
		/// table is dropped and the flag reset only when the copy succeeds.
		/// </summary>
		public override void OnBackupRemoved(SqlTable source) {
			if (!IsFlagSet(DropFlag))
				return;
			try {
				TableSql.DeleteAllRows(dataAccess, source);
			} catch (Exception e) {
				if (logger != null)
					logger.Log(2, ""
						, "Unable to clear rows of the original table '{0}'. Error: {1}"
						, new[] { source.GetFullName(), StringUtil.cP(e) });
				return;
			}
			ISqlElement backup = MakeBackupTable(source);
			try {
				TableSql.CopyTableRows(dataAccess, backup as SqlTable, source);
				DropBackupTable(source);
				stateFlags = DefaultFlag;
			} catch (Exception e) {
				if (logger != null)
					logger.Log(2, ""
						, "Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}"
						, new[] { source.GetFullName(), StringUtil.cP(e) });
			}
		}

	}
}
