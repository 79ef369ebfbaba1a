/*
 * Binds the column references of a parsed query to column descriptions for one table. The first
 * constructor takes the table name from the data columns' "TableName" values and builds a bridge
 * (npw) from ColumnDescription entries read through an nQZ schema reader on the given connection.
 * The second constructor takes a ready bridge and reads the name from it. The kt overload for ERj
 * then resolves each column against that bridge and throws when nothing is bound.
 */
using System.Data;

namespace kwo170n
{
	internal class nHB : nSg
	{
		public nHB(nvL connection, string table, ng<IScriptItem> columns, ng<IScriptItem> dataColumns)
		{
			this.metadata = new nFM.HM.K();
			this.metadata.b = columns;
			string tableName = null;
			if (dataColumns != null)
			{
				// The loop stops at the first data column whose "TableName" value is non-null, and
				// later columns are not read.
				for (int num = 0; num < dataColumns.h(); num++)
				{
					if (tableName != null)
					{
						break;
					}
					tableName = dataColumns.Get(num).YY("TableName");
				}
				if (StringTools.jd(tableName))
				{
					tableName = table;
				}
				nQZ schemaReader = new nQZ(null);
				schemaReader.SetConnection(connection);
				ColumnDescription[] sourceColumns = (ColumnDescription[])schemaReader.S(tableName, dataColumns, false);
				ColumnDescription[] bridgeColumns = new ColumnDescription[sourceColumns.Length];
				// Positions are shared: schema entry num is paired with data column num, so
				// dataColumns needs at least as many items as the schema result. A null
				// "BaseColumnName" falls back to the schema column's own P() value.
				for (int num = 0; num < sourceColumns.Length; num++)
				{
					ColumnDescription sourceColumn = sourceColumns[num];
					string baseColumnName = dataColumns.Get(num).YY("BaseColumnName");
					if (baseColumnName == null)
					{
						baseColumnName = sourceColumn.P();
					}
					bridgeColumns[num] = new ColumnDescription(num, sourceColumn.v(), sourceColumn.y(), baseColumnName, sourceColumn.r(), sourceColumn);
				}
				this.dep = new npw(bridgeColumns);
			}
			// When dataColumns is null, dep stays null and the name stays null.
			this.metadata.a = tableName;
		}

		public nHB(string table, ng<IScriptItem> columns, npw bridge)
		{
			this.metadata = new nFM.HM.K();
			this.metadata.b = columns;
			string tableName = null;
			if (bridge.y() > 0)
			{
				tableName = bridge.w(0);
			}
			if (StringTools.jd(tableName))
			{
				tableName = table;
			}
			this.dep = bridge;
			this.metadata.a = tableName;
		}

		public npw J()
		{
			return this.dep;
		}

		public nn<string, npw> i()
		{
			nn<string, npw> nn = new nn<string, npw>();
			// The map holds at most one entry, keyed by the transformed table name.
			if (!StringTools.jd(this.metadata.a))
			{
				nn.t(Http2ConnectionState.T<string>(this.metadata.a, 290, 'ą'), this.J());
			}
			return nn;
		}

		public ng<IScriptItem> P()
		{
			return this.metadata.b;
		}

		public virtual void kt(StatementTable gasExpr)
		{
		}

		public virtual void kt(ERE exoExpr)
		{
		}

		public virtual void kt(ERj ercExpr)
		{
			this.ResolveColumn(ercExpr, this.dep);
			// ResolveColumn always calls K on the expression, and an error is raised only if a()
			// is still null afterwards.
			if (ercExpr.a() == null)
			{
				string sourceName = "MetadataSchemaMgr";
				string message = "Unrecognized column [{0}] in query for table [{1}].";
				object[] array = new object[2];
				array[0] = ercExpr.f();
				array[1] = "";
				throw ProviderMessages.T(sourceName, message, array);
			}
		}

		public virtual void kt(ERQ oerExpr)
		{
		}

		private void ResolveColumn(ERj exprColumn, npw bridge)
		{
			string column = exprColumn.f() as string;
			string table = exprColumn.P() as string;
			// When the bridge does not accept the column, or there is no bridge, the column gets a
			// bare description built from the raw name and table.
			if (bridge != null && bridge.y(column, table))
			{
				exprColumn.K(this.CreateColumnReference(column, table, bridge));
			}
			else
			{
				exprColumn.K(new BoundColumnInfo(new ColumnDescription(column, exprColumn.P())));
			}
		}

		private BoundColumnInfo CreateColumnReference(string column, string table, npw bridge)
		{
			ColumnDescription bridgeColumn = (ColumnDescription)bridge.u(column, table);
			BoundColumnInfo result = new BoundColumnInfo(bridgeColumn);
			result.f = bridgeColumn.r();
			return result;
		}

		protected internal npw dep;

		private nFM.HM.K metadata;

		internal IDataReader Y;
	}
}
