/*
 * Writes SQL insert column lists and statement parameter rows as delimited lines to a file, and
 * passes transaction and catalog calls on to a next node when one is set. Connect reads the file
 * name and delimiter from the connection's properties and opens an append-mode UTF-8 writer.
 * ExecuteQuery then picks what to write. Disconnect or f closes the writer. Every open, write and
 * close goes through one static lock. With no next node, the catalog lookups return empty arrays
 * and the transaction settings fall back to fixed defaults.
 */
namespace kwo170n
{
	using System;
	using System.Collections;
	using System.Data.Common;
	using System.Data.SqlTypes;
	using System.Threading;

	internal class nTE : nvp, IObjectTreeNode
	{
		/// <summary>
		/// Static, so a single lock serializes writer access across every instance, not just within
		/// one connection.
		/// </summary>
		private static object SyncRoot = new object();

		private IObjectTreeNode parent;
		private string separator;
		private AuthenticatedSafeElement.ajb state;

		public nTE(nvp nvpVarinitParent)
		{
			// The writer field T starts null, so the first Connect opens a file. X keeps the given
			// node, which receives all forwarded calls below.
			this.state = new AuthenticatedSafeElement.ajb();

			object columns = new nn<string, nwg>();
			this.state.Y = (nn<string, nwg>)columns;
			IDisposable writer = null;
			this.state.T = (System.IO.TextWriter)(object)writer;
			object next = nvpVarinitParent;
			this.state.X = (nvp)next;
		}

		public DatabaseOptions GetDbOption()
		{
			return this.state.v.mS() as DatabaseOptions;
		}

		public void SetParent(IObjectTreeNode nvHVarinitParent)
		{
			this.parent = nvHVarinitParent;
		}

		public IObjectTreeNode GetParent()
		{
			object current = this.parent;
			return current as IObjectTreeNode;
		}

		public void SetConnection(IConnectionInfo nvSVarinitCon)
		{
			nTE nTEVar = this;
			object connection = (nvL)(object)nvSVarinitCon;
			nTEVar.state.v = connection as nvL;
		}

		/// <summary>
		/// With no next node, auto-commit reads as on, and the setter and transaction calls below
		/// silently do nothing.
		/// </summary>
		public bool GetAutoCommit()
		{
			bool result;
			bool flag = this.state.X == null;

			if (!flag)
			{
				result = this.state.X.GetAutoCommit();
			}
			else
			{
				result = true;
			}

			return result;
		}

		public void SetAutoCommit(bool hAutoCommit)
		{
			bool flag = this.state.X == null;

			if (!flag)
			{
				this.state.X.SetAutoCommit(hAutoCommit);
			}
		}

		public void BeginTransaction()
		{
			bool flag = this.state.X == null;

			if (!flag)
			{
				this.state.X.BeginTransaction();
			}
		}

		public void CommitTransaction()
		{
			bool flag = this.state.X == null;

			if (!flag)
			{
				this.state.X.CommitTransaction();
			}
		}

		public void RollbackTransaction()
		{
			bool flag = this.state.X == null;

			if (!flag)
			{
				this.state.X.RollbackTransaction();
			}
		}

		/// <summary>
		/// Without a next node the isolation level reads as 0, whatever SetIsolationLevel was
		/// given.
		/// </summary>
		public int GetIsolationLevel()
		{
			if (this.state.X != null)
			{
				return this.state.X.GetIsolationLevel();
			}

			return 0;
		}

		public void SetIsolationLevel(int iLevel)
		{
			bool flag = this.state.X == null;

			if (!flag)
			{
				this.state.X.SetIsolationLevel(iLevel);
			}
		}

		public void Reset()
		{
		}

		/// <summary>
		/// The catalog, schema, table, view, procedure and parameter lookups forward to the next
		/// node. When there is none, each returns an empty array of its element type rather than
		/// null.
		/// </summary>
		public string[] GetCatalogs()
		{
			System.Array result;
			bool flag = this.state.X == null;

			if (!flag)
			{
				result = this.state.X.GetCatalogs();
			}
			else
			{
				result = new string[0];
			}

			return (string[])(object)result;
		}

		public SchemaDescription[] GetSchemas(string strCatalog)
		{
			System.Array result;
			bool flag = this.state.X == null;

			if (!flag)
			{
				result = this.state.X.GetSchemas(strCatalog);
			}
			else
			{
				result = new SchemaDescription[0];
			}

			return (SchemaDescription[])(object)result;
		}

		public TableDescription[] GetTables(string strCatalog, string strSchema, string strTableName)
		{
			object result;
			bool flag = this.state.X == null;

			if (!flag)
			{
				result = this.state.X.GetTables(strCatalog, strSchema, strTableName);
			}
			else
			{
				result = new TableDescription[0];
			}

			return (TableDescription[])result;
		}

		public TableDescription[] GetViews(string strCatalog, string strSchema, string strTableName)
		{
			System.Array result;
			bool flag = this.state.X == null;

			if (!flag)
			{
				result = this.state.X.GetViews(strCatalog, strSchema, strTableName);
			}
			else
			{
				result = new TableDescription[0];
			}

			return (object)result as TableDescription[];
		}

		/// <summary>
		/// Columns and indexes are never forwarded: both return an empty array even when a next
		/// node exists.
		/// </summary>
		public ColumnDescription[] GetColumns(string strCatalog, string strSchema, string strTableName)
		{
			object columns = new ColumnDescription[0];
			return columns as ColumnDescription[];
		}

		public ESv[] GetIndexes(string strCatalog, string strSchema, string strTableName)
		{
			object indexes = new ESv[0];
			return indexes as ESv[];
		}

		public ProcedureDescription[] GetProcedures(string strCatalog, string strSchema, string strTableName)
		{
			object result;
			bool flag = this.state.X == null;

			if (!flag)
			{
				result = this.state.X.GetProcedures(strCatalog, strSchema, strTableName);
			}
			else
			{
				result = new ProcedureDescription[0];
			}

			return result as ProcedureDescription[];
		}

		public ProcedureParameterDescription[] GetProcedureParameters(string strCatalog, string strSchema, string strProcName)
		{
			System.Array result;
			bool flag = this.state.X == null;

			if (!flag)
			{
				result = this.state.X.GetProcedureParameters(strCatalog, strSchema, strProcName);
			}
			else
			{
				result = new ProcedureParameterDescription[0];
			}

			return (object)result as ProcedureParameterDescription[];
		}

		/// <summary>
		/// The command is kept in state.b only when there is no next node, and the result is then
		/// null. ExecuteQuery prefers this stored command over its own argument and writes
		/// parameter rows only if it is set.
		/// </summary>
		public IResultCursor PrepareQuery(ESa cmd)
		{
			object result = null;
			bool flag = this.state.X == null;

			if (!flag)
			{
				result = this.state.X.PrepareQuery(cmd);
			}
			else
			{
				nTE nTEVar = this;
				object command = cmd;
				nTEVar.state.b = (ESa)command;
				result = null;
			}

			return result as IResultCursor;
		}

		public IResultCursor ExecuteQuery(ESa cmd, StatementParameterList rows, int iRows)
		{
			// Uses the command stored by PrepareQuery if there is one, otherwise the passed
			// command.
			object query = (this.state.b == null ? cmd.y() : this.state.b.y());

			// A non-null E() takes priority: its column declarations are written. Parameter rows
			// are written only when E() is null, Z() is non-null and a command was stored. With a
			// stored command but neither part present, nothing is written.
			bool flag = (((EFX)query).E() != null);

			if (flag)
			{
				this.FormatInsert(((EFX)query).E());
			}
			else
			{
				flag = (((EFX)query).Z() != null);

				if (flag)
				{
					flag = (this.state.b != null);

					if (flag)
					{
						this.IterateRows(rows);
					}
				}
			}

			// The same nBB(1) is returned whether a line was written or not.
			var result = (IResultCursor)new nBB(1);
			return result;
		}

		public void TestConnection()
		{
		}

		public void Connect()
		{
			// The "filename" property names the output file. If StringTools.jd holds for it, the
			// "_connection" property is used instead.
			System.IComparable<string> fileName = this.state.v.GetConnectionProperty("filename");
			object file;
			System.IConvertible delimiter;

			bool flag = StringTools.jd((string)(object)fileName);

			if (flag)
			{
				fileName = this.state.v.GetConnectionProperty("_connection");
			}

			// The L check on the file name runs under the shared lock, so it cannot interleave
			// with another instance opening, writing or closing.
			Monitor.Enter(SyncRoot);

			try
			{
				file = new L((string)(object)fileName);
				flag = ((L)file).P();

				if (flag)
				{
					(file as L).u();
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}

			// SetLogFile opens a writer only if none is open, so a second Connect without
			// Disconnect keeps writing to the first file.
			this.SetLogFile((object)fileName as string);
			// The delimiter defaults to "," when StringTools.jd holds for it. The names tab,
			// semicolon and comma, as matched by Ek.p, become "\t", ";" and ",". Any other value,
			// e.g. "|", is used as given.
			delimiter = this.state.v.GetConnectionProperty("delimiter");
			flag = StringTools.jd((object)delimiter as string);

			if (flag)
			{
				delimiter = ","; // Comma
			}

			flag = (Ek.p((object)delimiter as string, "tab"));

			if (flag)
			{
				delimiter = "\t"; // Tab
			}

			flag = (Ek.p((string)(object)delimiter, "semicolon"));

			if (flag)
			{
				delimiter = ";"; // SemiColon
			}

			flag = (Ek.p((object)delimiter as string, "comma"));

			if (flag)
			{
				delimiter = ","; // Comma
			}

			this.separator = (object)delimiter as string;
		}

		public void Disconnect()
		{
			this.CloseStreamWriter();
		}

		public nvp GetNext()
		{
			object next = this.state.X;
			return next as nvp;
		}

		/// <summary>
		/// Does the same as Disconnect but swallows any exception from closing, so it never throws.
		/// </summary>
		public void f()
		{
			try
			{
				this.CloseStreamWriter();
			}
			catch (System.Exception)
			{
			}
		}

		private void FormatInsert(ERu stmt)
		{
			// Each column declaration's R is added to a list in order. That list becomes the
			// single item of the line list, which StringTools.Km joins with the separator chosen
			// in Connect. The text is written without a flush.
			object values = stmt.B();

			object items = new p();
			var index = 0;

			while (index < (values as CloneableList<ColumnDeclaration>).v())
			{
				object value = (values as CloneableList<ColumnDeclaration>).u(index);
				ListAddProxy.R<object, System.Collections.ArrayList>((p)items, (value as ColumnDeclaration).R, 500, 407);
				index++;
			}

			object line = new p();
			ListAddProxy.R<object, System.Collections.ArrayList>(line as p, (p)items, 618, 521);
			System.IConvertible text = StringTools.Km(line as p, this.separator, false);
			this.WriteToLog((string)(object)text, false);
		}

		private int IterateRows(StatementParameterList tab)
		{
			// Collects each parameter's N() value in list order and joins them the same way as
			// FormatInsert. The returned 1 is ignored by ExecuteQuery.
			System.Collections.ArrayList alString = new p();

			for (var i = 0; i < tab.v(); i++)
			{
				ListAddProxy.R<object, System.Collections.ArrayList>((p)(object)alString, tab.u(i).N(), 297, 330);
			}

			object line = new p();
			ListAddProxy.R<object, System.Collections.ArrayList>(line as p, (object)alString as p, 532, 631);
			object strClm = StringTools.Km((p)line, this.separator, false);

			this.WriteToLog((string)strClm, false);

			return 1;
		}

		/// <summary>
		/// Opens the file in append mode, so earlier contents are kept. The null check keeps an
		/// already open writer, even if sFile differs.
		/// </summary>
		private void SetLogFile(string sFile)
		{
			Monitor.Enter(SyncRoot);

			try
			{
				if (this.state.T == null)
				{
					this.state.T = new System.IO.StreamWriter(sFile, true, System.Text.Encoding.UTF8);
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		/// <summary>
		/// Does nothing when no writer is open or the text is null. It flushes only if asked, and
		/// both callers pass false, so text stays buffered until the writer drains it or
		/// CloseStreamWriter closes it.
		/// </summary>
		private void WriteToLog(string sSQL, bool bFlush)
		{
			Monitor.Enter(SyncRoot);

			try
			{
				if (this.state.T != null && sSQL != null)
				{
					this.state.T.Write(sSQL);

					if (bFlush)
					{
						this.state.T.Flush();
					}
				}
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}

		/// <summary>
		/// Clears T after closing, so the next SetLogFile opens a new writer. With no writer open,
		/// a call only leaves T null.
		/// </summary>
		private void CloseStreamWriter()
		{
			Monitor.Enter(SyncRoot);

			try
			{
				if (this.state.T != null)
				{
					this.state.T.Close();
				}

				this.state.T = null;
			}
			finally
			{
				Monitor.Exit(SyncRoot);
			}
		}
	}
} // End namespace
