using System.Data;

using System.Data.Common;
using dbops;
using System.ComponentModel;
using kExp = qxl33a4m.K2d31n.kEx;
namespace kwo170n {
	/// <summary>
	///  A class representing the "insert/update" strategy.
	/// </summary>
	internal sealed class ETp: ETv {
		public ETp(dbops.RealDbDataAccess dataAccess, IProviderLog logger):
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
				Yd.w<object>(connection, 833, 886);
				try {
					command=xo(table, reader.GetMetadata(), out schema);
					niS settings=options.i();
					// A negative W becomes 0 here, as in the upsert strategy.
					if(settings.W < 0) {
						settings.W=0;
					}
					// Exceptions are not caught in M; they propagate after the command cleanup in
					// the outer finally.
					result=y(command, schema, reader, columns, settings);
				} finally {
					MonitorExitProxy.e<object>(connection, 749, 'ʙ');
				}
			} finally {
				if(command != null)
				RYv.h<System.ComponentModel.Component>(command, 957, 952);
			}
			if((result as nid) == null) {
				result=new nid();
			}
			return result as nid;
		}

		/// <summary>
		/// Builds the parameterized SQL (@p1, @p2, ...) for a row in Insert_Update mode.
		/// </summary>
		protected internal override string cz(StatementTable table, ColumnDescription[] columns){
			CloneableList<ERj> parameters=new CloneableList<ERj>();
			// Placeholders are numbered from 1 in column order, so columns [a, b] map to @p1 and
			// @p2; dbDataAccess turns the resulting statement into native SQL.
			for(int i=0; i < columns.Length; i++)
			parameters.Add(new EFg(columns[i].r(), new EgM("@p"+(i+1))));
			string sql;
			EFv statement;
			statement=new EFv(null);
			statement.Wh(table);
			statement.Wd(parameters);
			sql=dbDataAccess.BuildNativeSQL(statement);
			return sql;
		}
	}
}
