/*
 * Acts as one link in a chain of nvp handlers, and nearly every call is forwarded to the next link
 * Q. When there is no next link, calls return empty arrays, null, true or 0. ExecuteQuery may
 * first rewrite the statement's function aliases through njF, then groups the returned column
 * metadata by table. It then builds an njE converter set and an nwu context for the select, and
 * wraps the reader in nHY. SetConnection must run before GetDbOption, a or ExecuteQuery, since
 * they read the stored connection i.
 */
using System;
using System.Collections;
using MelmeTro;
namespace kwo170n
{
	internal class njR : nvp, IObjectTreeNode
	{
		/// <summary>
		/// t is the parent node, Q the next link and i the connection stored by SetConnection.
		/// </summary>
		protected internal IObjectTreeNode t;
		protected internal nvp Q;
		protected internal nvL i;
		public njR(nvp b)
		{
			// The next link is told that this node is its parent.
			this.Q = b;
			if (this.Q != null)
			{
				this.Q.SetParent(this);
			}
		}
		public void SetParent(IObjectTreeNode b)
		{
			this.t = b;
		}
		public IObjectTreeNode GetParent()
		{
			object parent = this.t;
			return (IObjectTreeNode)parent;
		}
		public void SetConnection(IConnectionInfo b)
		{
			// The connection is cast to nvL, then passed down the chain so each link gets the same
			// connection.
			this.i = (nvL)b;
			if (this.Q != null)
			{
				this.Q.SetConnection(b);
			}
		}
		public DatabaseOptions GetDbOption()
		{
			object option = this.i.mS();
			return (DatabaseOptions)option;
		}
		public bool GetAutoCommit()
		{
			bool result;
			if (this.Q != null)
			{
				result = this.Q.GetAutoCommit();
			}
			else
			{
				// With no next link, auto commit reports true and the isolation level reports 0.
				result = true;
			}
			return result;
		}
		public void SetAutoCommit(bool b)
		{
			if (this.Q != null)
			{
				this.Q.SetAutoCommit(b);
			}
		}
		public void BeginTransaction()
		{
			if (this.Q != null)
			{
				this.Q.BeginTransaction();
			}
		}
		public void CommitTransaction()
		{
			if (this.Q != null)
			{
				this.Q.CommitTransaction();
			}
		}
		public void RollbackTransaction()
		{
			if (this.Q != null)
			{
				this.Q.RollbackTransaction();
			}
		}
		public int GetIsolationLevel()
		{
			int result;
			if (this.Q != null)
			{
				result = this.Q.GetIsolationLevel();
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public void SetIsolationLevel(int b)
		{
			if (this.Q != null)
			{
				this.Q.SetIsolationLevel(b);
			}
		}
		public void Reset()
		{
		}
		public string[] GetCatalogs()
		{
			object result;
			if (this.Q != null)
			{
				result = this.Q.GetCatalogs();
			}
			else
			{
				result = new string[0];
			}
			return (string[])result;
		}
		public SchemaDescription[] GetSchemas(string b)
		{
			object result;
			if (this.Q != null)
			{
				result = this.Q.GetSchemas(b);
			}
			else
			{
				result = new SchemaDescription[0];
			}
			return (SchemaDescription[])result;
		}
		public TableDescription[] GetTables(string b, string c, string e)
		{
			object result;
			if (this.Q != null)
			{
				result = this.Q.GetTables(b, c, e);
			}
			else
			{
				result = new TableDescription[0];
			}
			return (result as TableDescription[]);
		}
		public TableDescription[] GetViews(string b, string c, string e)
		{
			object result;
			if (this.Q != null)
			{
				result = this.Q.GetViews(b, c, e);
			}
			else
			{
				result = new TableDescription[0];
			}
			return (TableDescription[])result;
		}
		public ColumnDescription[] GetColumns(string b, string c, string e)
		{
			object result;
			if (this.Q != null)
			{
				result = this.Q.GetColumns(b, c, e);
			}
			else
			{
				result = new ColumnDescription[0];
			}
			return (result as ColumnDescription[]);
		}
		public ESv[] GetIndexes(string b, string c, string e)
		{
			object result;
			if (this.Q != null)
			{
				result = this.Q.GetIndexes(b, c, e);
			}
			else
			{
				result = new ESv[0];
			}
			return result as ESv[];
		}
		public ProcedureDescription[] GetProcedures(string b, string c, string e)
		{
			object result;
			if (this.Q != null)
			{
				result = this.Q.GetProcedures(b, c, e);
			}
			else
			{
				result = new ProcedureDescription[0];
			}
			return result as ProcedureDescription[];
		}
		public ProcedureParameterDescription[] GetProcedureParameters(string b, string c, string e)
		{
			object result;
			if (this.Q != null)
			{
				result = this.Q.GetProcedureParameters(b, c, e);
			}
			else
			{
				result = new ProcedureParameterDescription[0];
			}
			return (ProcedureParameterDescription[])result;
		}
		public IResultCursor PrepareQuery(ESa b)
		{
			object result;
			if (this.Q != null)
			{
				result = this.Q.PrepareQuery(b);
			}
			else
			{
				result = null;
			}
			return result as IResultCursor;
		}
		public IResultCursor ExecuteQuery(ESa b, StatementParameterList c, int e)
		{
			object query = b.y();
			object result;
			// Statements whose a() is an Egn skip rewriting; their columns are instead built from
			// the reader's metadata.
			if (((EFX)query).a() is Egn)
			{
				result = this.ExecuteWithColumns(b, c, e);
			}
			else
			{
				object rewritten = query as EFX;
				// Alias rewriting and the nLj.D step run only when a() is set; nLj.D is skipped
				// when ColumnFlagBits.K(e) is true, and otherwise it gets the OptionKey.Rx date
				// format.
				if ((query as EFX).a() != null)
				{
					rewritten = this.a((EFX)query);
					if (!ColumnFlagBits.K(e))
					{
						nLj.D((EFX)rewritten, c, ProcessOptions.A.L(OptionKey.Rx, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
					}
					b = new ESa((EFX)rewritten, b.P(), b.B());
				}
				object reader = null;
				if (this.Q != null)
				{
					reader = this.Q.ExecuteQuery(b, c, e);
				}
				object select = (query as EFX).Q();
				object table = null;
				if (select != null)
				{
					table = (select as ERE).nk();
				}
				// An empty StatementTable is used when the select has no table, so the name
				// lookups below still have a target.
				if (table == null)
				{
					table = new StatementTable("");
				}
				// Converters are built only for statements with a() set that produced a reader;
				// otherwise the reader is returned unwrapped, possibly as null.
				if ((query as EFX).a() != null && reader != null)
				{
					nn<string, npw> tables = new nn<string, npw>();
					ColumnDescription[] metadata = (reader as IResultCursor).GetMetadata();
					for (int i = 0; i < metadata.Length; i++)
					{
						ColumnDescription column = metadata[i];
						object tableName = column.y();
						// Columns without a table name belong to the main table; otherwise the
						// name is resolved through the select's Ws, so an alias maps to its table.
						if (StringTools.jd((string)tableName))
						{
							tableName = (table as StatementTable).P();
						}
						else
						{
							ICopyable source = (select as ERE).Ws((string)tableName);
							if ((source as StatementTable) != null)
							{
								tableName = (source as StatementTable).P();
							}
						}
						object key = Http2ConnectionState.T<string>(tableName as string, 685, 'ʊ');
						npw columns;
						if (OrdinalKeyList.b<object, Hashtable>(tables, key as string, 591, 'ɋ'))
						{
							columns = tables.e((string)key);
						}
						else
						{
							// The first column of each table creates its npw, which is also
							// registered under InternalTableName when that is present, so both
							// keys share one collection.
							columns = new npw();
							tables.t((string)key, columns);
							object internalTableName = column.v("InternalTableName");
							if (!StringTools.jd(internalTableName as string))
							{
								object internalKey = Http2ConnectionState.T<string>((string)internalTableName, 72, 'o');
								tables.t(internalKey as string, columns);
							}
						}
						columns.N(column);
					}
					// When the rewritten statement's a().Q() holds, nLw.B derives a statement from
					// the reader, and it replaces query unless EwT.t reports a match.
					if (((EFX)rewritten).a() != null && ((EFX)rewritten).a().Q())
					{
						ICopyable resolved = nLw.B(query as EFX, (IResultCursor)reader);
						if (!EwT.t<object, object>((EFX)resolved, query as EFX, 305, 268))
						{
							query = (EFX)resolved;
						}
					}
					// njE receives the prefilled tables map, so tables already grouped here are
					// not fetched again from the connection.
					nHT resolver = new njE(this.i);
					((njE)resolver).v(query as EFX, tables);
					nSg context = new nwu(this.i, resolver, ((StatementTable)table).y(), (table as StatementTable).v(), ((StatementTable)table).P(), tables);
					(query as EFX).Q().WG((nwu)context);
					// nHY gets the OptionKey.RV flag, which is false by default.
					result = new nHY((IResultCursor)reader, ((EFX)query).Q(), this.i, ProcessOptions.A.f(OptionKey.RV, false));
				}
				else
				{
					result = (IResultCursor)reader;
				}
			}
			return (IResultCursor)result;
		}
		public void TestConnection()
		{
			if (this.Q != null)
			{
				this.Q.TestConnection();
			}
		}
		public void Connect()
		{
			if (this.Q != null)
			{
				this.Q.Connect();
			}
		}
		public void Disconnect()
		{
			if (this.Q != null)
			{
				this.Q.Disconnect();
			}
		}
		public nvp GetNext()
		{
			IObjectTreeNode next = this.Q;
			return (nvp)next;
		}
		public EFX a(EFX b)
		{
			// Works on a nY() copy, so b itself is left unchanged; the copy is returned, after
			// EEC.k is set on it, only when the visitor's O reports a change.
			object copy = (EFX)b.nY();
			nvg visitor = new njF((EFX)copy, this.i.GetFunctionResolver(), this.GetDbOption());
			object result;
			try
			{
				if ((visitor as njF).O(copy as EFX))
				{
					EEM options = new EEM();
					options.T(EEC.k, true);
					((EFX)copy).X(options.T());
					result = (EFX)copy;
				}
				else
				{
					result = b;
				}
			}
			catch (Exception ex)
			{
				// Any failure during rewriting is rethrown as a ua tagged FuncAliasContext.
				throw new ua("FuncAliasContext", StringTools.FK(ex));
			}
			return (EFX)result;
		}
		private IResultCursor ExecuteWithColumns(ESa statement, StatementParameterList parameters, int behavior)
		{
			object reader = null;
			ICopyable query = statement.y();
			if (this.Q != null)
			{
				reader = this.Q.ExecuteQuery(statement, parameters, behavior);
			}
			if (reader == null)
			{
				// Without a next link or a reader, null is returned.
				return null;
			}
			object columns = new CloneableList<ERj>();
			ColumnDescription[] metadata = (reader as IResultCursor).GetMetadata();
			for (int i = 0; i < metadata.Length; i++)
			{
				ColumnDescription column = metadata[i];
				// Each metadata column becomes an EFg built from the description's i(), f(), y(),
				// P() and r() values, and carries a BoundColumnInfo over that description.
				ERj field = new EFg(new StatementTable(column.i(), column.f(), column.y()), column.P(), column.r());
				field.K(new BoundColumnInfo(column));
				((CloneableList<ERj>)columns).Add(field);
			}
			EFZ select = new EFZ((njv)null);
			((ERE)select).Wd(columns as CloneableList<ERj>);
			object table = ((query as EFX).Q() as ERE).nk();
			// The select's table is rebuilt from the original table's f() and N() values.
			StatementTable source = new StatementTable((table as StatementTable).f(), (table as StatementTable).N());
			((ERE)select).Wh(source);
			object result = new nHY((IResultCursor)reader, (ERE)select, this.i, true);
			return (IResultCursor)result;
		}
	}
}
