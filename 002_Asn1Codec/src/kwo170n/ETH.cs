/*
 * Writes the rows of a result cursor into the target table through an upsert command that
 * dbDataAccess prepares. M takes the connection from dbDataAccess and passes it to Yd.w before the
 * work and to MonitorExitProxy.e after it. In between, it prepares the command through xo, takes
 * settings from options.i() and hands everything to the inherited y. cz returns null and xo does
 * not call it.
 */
using System.Data;

using System.Data.Common;
using dbops;
using System.ComponentModel;
using kExp = qxl33a4m.K2d31n.kEx;
namespace kwo170n {
	/// <summary>
	///  A class representing the "upsert" strategy. It writes the rows 
	///  with the database's upsert statement.
	/// </summary>
	internal sealed class ETH: ETv {
		public ETH(dbops.RealDbDataAccess dataAccess, IProviderLog logger):
		base(dataAccess, logger){ }

		/// <summary>
		///  A strategy to write the rows.
		/// </summary>
		public override nid M(IResultCursor reader, StatementTable table, ColumnDescription[] columns, niS options){
			// regular execute
			DataTable schema;
			DbCommand command=null;
			object result;
			try {
				object connection=dbDataAccess.GetDbConnection();
				Yd.w<object>(connection, 426, 413);
				try {
					command=xo(table, reader.GetMetadata(), out schema);
					niS settings=options.i();
					// A negative W is replaced by 0 before the settings reach y.
					if(settings.W < 0) {
						settings.W=0;
					}
					result=y(command, schema, reader, columns, settings);
				} finally {
					MonitorExitProxy.e<object>(connection, 622, 'Ț');
				}
			} finally {
				// command stays null when xo threw or was never reached, so only a prepared
				// command is passed to RYv.h.
				if(command != null)
				RYv.h<System.ComponentModel.Component>(command, 172, 169);
			}
			// When y yields null or something that is not a nid, an empty nid is returned instead,
			// so M never returns null.
			if((result as nid) == null) {
				result=new nid();
			}
			return result as nid;
		}

		protected internal override string cz(StatementTable table, ColumnDescription[] columns){
			return null;
		}

		protected internal override DbCommand xo(StatementTable table, ColumnDescription[] columns, out DataTable schema){
			DbCommand command=null;
			if(providerLog != null) {
				providerLog.xx(4, "", "Preparing upsert statement.");
			}
			command=(DbCommand)dbDataAccess.PrepareUpsertStatement(table, columns, out schema);
			return command;
		}
	}
}
