/*
 * Loads the rows of a result cursor into the target table by way of a temporary table. It creates
 * a temporary table from the target, inserts every row into it through the inherited y, and then
 * merges it into the target with MergeTable. All of this runs on the connection from dbDataAccess,
 * between Yd.w and MonitorExitProxy.e. Whatever happens, the finally block drops the temporary
 * table through ETa.K and passes the command to RYv.h.
 */
using System;
using System.Data;

using System.Data.Common;
using dbops;
using System.ComponentModel;
using kExp = qxl33a4m.K2d31n.kEx;
namespace kwo170n {
	/// <summary>
	///  A class representing the "temporary" table strategy. It 
	///  creates a temporary table, inserts the data into the temporary 
	///  table, and merge the data into the actual table (that is, the 
	///  parameter "table").
	/// </summary>
	internal sealed class ETL: ETv {
		public ETL(dbops.RealDbDataAccess dataAccess, IProviderLog logger):
		base(dataAccess, logger){ }

		/// <summary>
		///  A strategy to write the rows.
		/// </summary>
		public override nid M(IResultCursor reader, StatementTable table, ColumnDescription[] columns, niS options){
			// temporary table
			object result=null;
			DbCommand command=null;
			StatementTable tempTable=null;
			DataTable schema;
			try {
				if(providerLog != null) {
					providerLog.q(dbops.RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", 
					new string[]{table.J('[',']')});
				}
				object connection=dbDataAccess.GetDbConnection();
				Yd.w<object>(connection, 922, 941);
				// Create a temporary table
				try {
					// The name is the target's f() plus "(evdefen_temporary_table)"; the object
					// CreateTemporaryTable returns replaces it and is the one dropped later.
					tempTable=new StatementTable(table.y(), table.v(), table.f()+"(evdefen_temporary_table)");
					// The object that CreateTemporaryTable returns replaces tempTable after an as
					// cast; if that cast gives null, the finally block drops nothing.
					tempTable=dbDataAccess.CreateTemporaryTable(table, tempTable, true) as StatementTable;
					if(providerLog != null) {
						providerLog.q(dbops.RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ", "The temporary table {0} was created. ", 
						new string[]{tempTable.J('[',']')});
					}
					// The command is prepared against tempTable, not the target, so y fills only
					// the temporary table.
					command=xo(tempTable, reader.GetMetadata(), out schema);
					niS settings=options.i();
					if(settings.W < 0) {
						// A negative W becomes U*500, so U=4 gives 2000.
						settings.W=settings.U*500;
					}
					result=y(command, schema, reader, columns, settings);
					if(providerLog != null) {
						providerLog.q(dbops.RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", 
						new string[]{result is nid ? (result as nid).R.ToString() : "0", tempTable.J('[',']')});
					}
					// options.dlz chooses whether the merge runs inside a transaction.
					MergeTable(tempTable, table, options.dlz);
					if(providerLog != null) {
						providerLog.q(dbops.RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ", "Merge rows from table {0} to {1}", 
						new string[]{tempTable.J('[',']'), table.J('[',']')});
					}
				} finally {
					MonitorExitProxy.e<object>(connection, 774, 'Ͳ');
				}
				if(providerLog != null) {
					providerLog.q(dbops.RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ", "{0} row(s) is inserted/updated into the table {1}.", 
					new string[]{result is nid ? (result as nid).R.ToString() : "0", table.J('[',']')});
				}
			} catch(Exception ex) {
				// Any exception raised above, including one from MergeTable, is only logged here
				// and M returns normally. If only the merge failed, result still holds the nid
				// from y.
				if(providerLog != null) {
					providerLog.xx(dbops.RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ", "Unable to transfer rows. "+StringTools.FK(ex));
				}
			} finally {
				if(tempTable != null) {
					try {
						ETa.K(dbDataAccess, tempTable);
						if(providerLog != null) {
							providerLog.q(dbops.RealDbDataAccess.VERBOSITY_INFO, "[Temporary Table Mode] ", "The temporary table {0} is deleted.", 
							new string[]{tempTable.J('[',']')});
						}
					} catch(Exception dropError) {
						// A failed drop is logged as a warning and not rethrown, so it cannot
						// replace the outcome of the transfer.
						if(providerLog != null) {
							providerLog.q(dbops.RealDbDataAccess.VERBOSITY_WARNING, "[Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", 
							new string[]{tempTable.J('[',']'), StringTools.FK(dropError)});
						}
					}
				}
				if(command != null)
				RYv.h<System.ComponentModel.Component>(command, 36, 33);
			}
			if((result as nid) == null) {
				result=new nid();
			}
			return result as nid;
		}

		/// <summary>
		/// Builds the parameterized SQL (@p1, @p2, ...) for a row of the table.
		/// </summary>
		protected internal override string cz(StatementTable table, ColumnDescription[] columns){
			// Each column's r() is paired with a placeholder numbered from 1 in column order, so
			// three columns give @p1, @p2 and @p3. dbDataAccess then renders the statement as
			// native SQL.
			CloneableList<ERj> parameters=new CloneableList<ERj>();
			for(int i=0; i < columns.Length; i++)
			parameters.Add(new EFg(columns[i].r(), new EgM("@p"+(i+1))));
			EFv statement;
			string sql;
			statement=new EFv(null);
			statement.Wh(table);
			statement.Wd(parameters);
			sql=dbDataAccess.BuildNativeSQL(statement);
			return sql;
		}

		private void MergeTable(StatementTable source, StatementTable target, bool useTransaction){
			// With useTransaction, a successful merge is committed, while any exception rolls the
			// transaction back and is rethrown. Without it, exceptions pass straight to M.
			if(useTransaction) {
				dbDataAccess.BeginTransaction();
			}
			try {
				dbDataAccess.MergeTableRows(source, target);
				if(useTransaction) {
					dbDataAccess.CommitTransaction();
				}
			} catch(Exception ex) {
				if(useTransaction) {
					dbDataAccess.RollbackTransaction();
				}
				throw ex;
			}
		}
	}
}
