/*
 * Serves queries against the one-row DUAL table. tn builds a table map for the statement table's
 * name, and only a name matched by Ek.p against "DUAL" gets columns. It then passes a new nwu with
 * that map to R.a().WG. td returns a cursor with a single row whose DUMMY column holds "X".
 */
namespace kwo170n
{
	internal class nTO : nLX
	{
		protected internal StatementTable e;

		private njE schemaProvider;

		internal bool b;

		/// <summary>
		/// One lock shared by all instances, held while the column list o is filled for the first
		/// time.
		/// </summary>
		protected internal static object j = new object();

		protected internal override void tn()
		{
			base.tn();
			e = this.g();
			ddb = G("", "", e.f(), default(ng<EFL>));
			schemaProvider = new njE(A);
			schemaProvider.v(R, ddb);
			// X runs only when the table name passes the StringTools.jd test and R.a() returns a
			// value.
			if (!StringTools.jd(e.f()) && null != R.a())
			{
				X(nLw.T(R, this));
			}
			R.a().WG(new nwu(A, (nHT)schemaProvider, e.y(), e.v(), e.f(), ddb));
		}

		protected internal override IResultCursor td()
		{
			ERE table = R.a();
			A.X();
			ng<IScriptItem> rows = new ng<IScriptItem>();
			object row = nBk.y();
			((IScriptItem)row).xz("DUMMY", "X");
			rows.Add(row as IScriptItem);
			object result = new nau(rows, (ERE)(table as EFC), A, this);
			return (IResultCursor)result;
		}

		protected internal virtual nn<string, npw> G(string catalog,string schema,string table,ng<EFL> columns)
		{
			object tables = new nn<string, npw>();
			if (Ek.p(table, "DUAL"))
			{
				(tables as nn<string, npw>).t(Http2ConnectionState.T<string>(table, 913, 'ζ'), this.CreateDualColumns(catalog, schema, Http2ConnectionState.T<string>(table, 753, '˖')));
			}
			return (nn<string, npw>)tables;
		}

		private npw CreateDualColumns(string catalog,string schema,string table)
		{
			int s;
			object syncRoot = j;
			Yd.w<object>(syncRoot, 683, 668);
			try
			{
				// Only the first call builds the single DUMMY column; later calls reuse o whatever
				// catalog or table they pass.
				if (o == null)
				{
					o = new ng<ColumnDescription>();
					s = 0;
					o.Add(nwZ.A(catalog, schema, table, "DUMMY", "255", s++, "string", false, true, null, "", "", "", false, null, false));
				}
			}
			finally
			{
				MonitorExitProxy.e<object>(syncRoot, 692, 'ˀ');
			}
			return new npw(o.p(typeof(ColumnDescription)));
		}

		public nTO()
		{
		}
	}
}
