/*
 * Reads and writes rows in named tables through provider connections by building SELECT, INSERT,
 * UPDATE, DELETE, CREATE and DROP statements as text. Each table operation first passes the object
 * name to GetInfo. GetInfo picks a connection and a table name and returns them as a SchemaEntry;
 * the connection is the default one in context.K, or the cache connection when the name carries a
 * "#" suffix matching "CACHE". QuoteName and GetTypeName ask that entry's connection for
 * identifier quoting and type names when it is an niv, and use fixed fallbacks otherwise. The
 * constructor must have set up both connections before any call.
 */
using System;
using System.Data;

namespace kwo170n
{
	public class BulkRowsAPIServer
	{
		/// <summary>
		/// Name of the table that CreateResultsTable creates; the four column constants below name
		/// its fixed columns.
		/// </summary>
		public const string LastResultInfo_TableName = "LastResultInfo";

		public const string LastResultInfo_Column_Success = "Success";

		public const string LastResultInfo_Column_ErrorStatusCode = "ErrorStatusCode";

		public const string LastResultInfo_Column_ErrorMessage = "ErrorMessage";

		public const string LastResultInfo_Column_ErrorDescription = "ErrorDescription";

		/// <summary>
		/// Connection used for names whose "#" suffix matches "CACHE" under StringTools.Fg; the
		/// constructor takes it from the provider's ddt.
		/// </summary>
		private nvp cacheConnection;

		/// <summary>
		/// H is the caller's connection, also used for logging through et, and K is the default
		/// table connection that GetInfo falls back to.
		/// </summary>
		private RMH.N context = new RMH.N();

		/// <summary>
		/// Both connections come from the provider returned by connection.mE(). GetInfo reads
		/// context.K and cacheConnection, so every other method depends on this setup.
		/// </summary>
		public BulkRowsAPIServer(nvL connection)
		{
			context.H = connection;
			var provider = (nHk)connection.mE();
			context.K = (nvp)provider.y();
			cacheConnection = provider.ddt;
		}

		/// <summary>
		/// GetInfo always returns a new entry, so this yields the connection it chose for the name.
		/// </summary>
		public nvp GetConnection(string objectName)
		{
			var entry = GetInfo(objectName);
			return entry != null ? entry.TableConnection : null;
		}

		public IScriptItem[] Query(string objectName)
		{
			context.H.et(TwoPartConcatProxy.B("Query data from BulkRows table:", objectName, '̨', 824), 3);
			var entry = GetInfo(objectName);
			var sql = new EF();
			// Every column is selected, and the reader's metadata, not a fixed list, decides which
			// names the values are stored under.
			sql.l("SELECT * FROM ").l(QuoteName(entry, entry.Name));
			var query = new ESa(EFX.m(nXk.Y<object>(sql, 178, 'ÿ')), 1);
			var reader = entry.TableConnection.ExecuteQuery(query, null, 0);
			try
			{
				var rows = new ng<IScriptItem>();
				var columns = (ColumnDescription[])reader.GetMetadata();
				while (reader.Next())
				{
					IScriptItem row = nBk.y();
					for (int i = 0; i < columns.Length; i++)
					{
						string columnName = columns[i].P();
						try
						{
							// Each value is read with type code 16 and cast to string. A null
							// value is recorded through eA under "null:" plus the column name with
							// an empty value, and any other value through xz under the plain name.
							// A column whose read throws nwd is left out of the row rather than
							// failing the query.
							string value = (string)reader.GetValue(i, 16);
							if (value == null)
							{
								row.eA(TwoPartConcatProxy.B("null:", columnName, '͢', 882), "");
							}
							else
							{
								row.xz(columnName, value);
							}
						}
						catch (nwd)
						{
						}
					}
					rows.Add(row);
				}
				return rows.m() as IScriptItem[];
			}
			finally
			{
				// Closing in finally releases the reader even when a row read or conversion
				// throws.
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		public void Insert(string objectName, IScriptItem values)
		{
			context.H.et(TwoPartConcatProxy.B("Insert data to BulkRows table:", objectName, '\r', 29), 3);
			var entry = GetInfo(objectName);
			ColumnDescription[] columns;
			try
			{
				// Columns come from the live table, not from values, so every table column gets a
				// parameter, including ones absent from values.
				columns = (ColumnDescription[])entry.TableConnection.GetColumns(null, null, entry.Name);
			}
			catch (Exception ex)
			{
				throw new ua("", vk.L(ex));
			}
			if (columns != null && columns.Length > 0)
			{
				var columnList = new EF();
				var valueList = new EF();
				var parameters = new StatementParameterList();
				foreach (var column in columns)
				{
					// Separators go before every column except the first, judged by columnList.x.
					if (columnList.x > 0)
					{
						columnList.l(", ");
						valueList.l(", ");
					}
					string columnName = column.P();
					columnList.l(QuoteName(entry, columnName));
					// The name is built from parameters.v() taken before this column's Add, so
					// each column gets a name from a different count.
					string parameterName = ConcatProxy.K<object, object>(parameters.v(), "", '͆', '̹');
					valueList.l(TwoPartConcatProxy.B("@", parameterName, '̹', 809));
					int type = column.m();
					// When column.ab() matches "null" under FRC.F, conversion uses type 16 instead
					// of the column type. A type 3 column then keeps its raw string rather than
					// becoming a bool, while the parameter itself still carries column.m().
					if (FRC.F("null", column.ab(), 887, 846))
					{
						type = 16;
					}
					var value = ConvertValue(values.YY(columnName), type, 0);
					parameters.Add(new StatementParameter(parameterName, column.m(), value));
				}
				// For columns A and B this gives INSERT INTO <table> (<A>, <B>) VALUES (@<name1>,
				// @<name2>), all identifiers quoted through QuoteName.
				string sql = EkR.f(new string[] { "INSERT INTO ", QuoteName(entry, entry.Name), " (", nXk.Y<object>(columnList, 354, 'į'), ") VALUES (", nXk.Y<object>(valueList, 901, 'ψ'), ")" }, 'Ɛ', 438);
				EFX query = EFX.m(sql);
				try
				{
					// nLj.D receives the OptionKey.Rx option, defaulting to the ISO-like date
					// format, before the statement runs.
					nLj.D(query, parameters, ProcessOptions.A.L(OptionKey.Rx, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
					entry.TableConnection.ExecuteQuery(new ESa(query, 1), parameters, -100).Close();
				}
				catch (Exception ex)
				{
					context.H.et(vk.L(ex), 3);
					throw ex;
				}
			}
			else
			{
				// An empty or null column list means nothing can be inserted, so the call fails
				// naming the table.
				throw ProviderMessages.T("", "Unable to retrieve columns for table [{0}].", new object[] { entry.Name });
			}
		}

		public void Update(string objectName, IScriptItem values, string keyName, string keyValue)
		{
			context.H.et(TwoPartConcatProxy.B("Update data to BulkRows table:", objectName, 'ϱ', 993), 3);
			var entry = GetInfo(objectName);
			ColumnDescription[] columns;
			try
			{
				columns = (ColumnDescription[])entry.TableConnection.GetColumns(null, null, entry.Name);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			if (columns != null && columns.Length > 0)
			{
				var setList = new EF();
				var parameters = new StatementParameterList();
				// Only keys in values that StringTools.Fb matches to a table column are set, and
				// SET order follows the table's column order.
				foreach (var column in columns)
				{
					var keys = (string[])values.YY();
					foreach (var key in keys)
					{
						if (StringTools.Fb(column.P(), key))
						{
							if (setList.x > 0)
							{
								setList.l(", ");
							}
							// The SET target is quoted from the key as given in values, not from
							// the column's own name.
							setList.l(QuoteName(entry, key));
							string parameterName = ConcatProxy.K<object, object>(parameters.v(), "", 'ű', 'Ď');
							setList.l(TwoPartConcatProxy.B("= @", parameterName, 'Ǝ', 414));
							var value = ConvertValue(values.YY(key), column.m(), 0);
							parameters.Add(new StatementParameter(parameterName, column.m(), value));
						}
					}
				}
				// The key parameter is added last with type 16. With two columns set, it is the
				// third parameter and its name comes from a count of two.
				string keyParameterName = ConcatProxy.K<object, object>(parameters.v(), "", 'ű', 'Ď');
				parameters.Add(new StatementParameter(keyParameterName, 16, keyValue));
				// The WHERE clause compares keyName to the single keyValue, so every row holding
				// that value is updated.
				string sql = EkR.f(new string[] { "UPDATE ", QuoteName(entry, entry.Name), " SET ", nXk.Y<object>(setList, 269, 'ŀ'), " WHERE ", QuoteName(entry, keyName), " = @", keyParameterName }, 'ɇ', 609);
				EFX query = EFX.m(sql);
				try
				{
					// Unlike Insert, null is passed as the Rx option default.
					nLj.D(query, parameters, ProcessOptions.A.L(OptionKey.Rx, (string)null));
					entry.TableConnection.ExecuteQuery(new ESa(query, 1), parameters, 0).Close();
				}
				catch (Exception ex)
				{
					context.H.et(vk.L(ex), 3);
					throw ex;
				}
			}
			else
			{
				throw ProviderMessages.T("BulkRows", "Unable to retrieve columns for table [{0}].", new object[] { entry.Name });
			}
		}

		public void Clear(string objectName)
		{
			// Failures are logged and swallowed here, whereas Insert, Update, CreateObject and
			// DropObject log and rethrow.
			context.H.et(TwoPartConcatProxy.B("Clear data from BulkRows table:", objectName, '͞', 846), 3);
			var entry = GetInfo(objectName);
			string sql = TwoPartConcatProxy.B("DELETE FROM ", QuoteName(entry, entry.Name), 'Ǥ', 500);
			try
			{
				entry.TableConnection.ExecuteQuery(new ESa(EFX.m(sql), 1), null, 0).Close();
			}
			catch (Exception ex)
			{
				context.H.et(vk.L(ex), 3);
			}
		}

		public void CreateObject(string objectName, ColumnDescription[] columns)
		{
			context.H.et(TwoPartConcatProxy.B("Create BulkRows table:", objectName, 'Ɨ', 391), 3);
			var entry = GetInfo(objectName);
			var sql = new EF();
			sql.l("CREATE TABLE IF NOT EXISTS");
			sql.l(QuoteName(entry, entry.Name)).l(" ");
			sql.l("(");
			int count = 0;
			// The first column gets no separator; count tracks how many definitions are already
			// written.
			foreach (var column in columns)
			{
				if (count > 0)
				{
					sql.l(", ");
				}
				sql.l(QuoteName(entry, column.P())).l(" ");
				// The type text comes from the connection's niv.K when available, otherwise every
				// column is declared "TEXT".
				sql.l(GetTypeName(entry, column.af(), column.m(), column.Q(), column.O(), column.X()));
				count++;
			}
			sql.l(")");
			EFX query = EFX.m(nXk.Y<object>(sql, 94, '\u0013'));
			try
			{
				entry.TableConnection.ExecuteQuery(new ESa(query, 1), null, 0).Close();
			}
			catch (Exception ex)
			{
				context.H.et(vk.L(ex), 3);
				throw ex;
			}
		}

		public void CreateResultsTable()
		{
			context.H.et("Create BulkRows Results table.", 3);
			CreateResultsTable(new ColumnDescription[0]);
		}

		public void CreateResultsTable(ColumnDescription[] extraColumns)
		{
			var columns = new ng<ColumnDescription>();
			// The four fixed columns always come first in this order, with type codes 3, 11, 16
			// and 16, and extraColumns follow them. A null extraColumns adds nothing.
			columns.Add(new ColumnDescription(0, null, null, LastResultInfo_TableName, LastResultInfo_TableName, LastResultInfo_Column_Success, 3, 1, 1, 0, "Boolean", false, false, false, true, false, false, false, null, null, null));
			columns.Add(new ColumnDescription(1, null, null, LastResultInfo_TableName, LastResultInfo_TableName, LastResultInfo_Column_ErrorStatusCode, 11, 10, 10, 0, "INTEGER", false, false, false, true, false, false, false, null, null, null));
			columns.Add(new ColumnDescription(2, null, null, LastResultInfo_TableName, LastResultInfo_TableName, LastResultInfo_Column_ErrorMessage, 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));
			columns.Add(new ColumnDescription(3, null, null, LastResultInfo_TableName, LastResultInfo_TableName, LastResultInfo_Column_ErrorDescription, 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));
			if (extraColumns != null)
			{
				foreach (var column in extraColumns)
				{
					columns.Add(column);
				}
			}
			var allColumns = columns.p(typeof(ColumnDescription)) as ColumnDescription[];
			CreateObject(LastResultInfo_TableName, allColumns);
		}

		public bool HasColumns(string objectName)
		{
			var entry = GetInfo(objectName);
			ColumnDescription[] columns;
			try
			{
				// Any failure while reading columns counts as "no columns", so false covers both
				// an empty table definition and an unreadable one.
				columns = (ColumnDescription[])entry.TableConnection.GetColumns(null, null, entry.Name);
			}
			catch (Exception)
			{
				return false;
			}
			return columns != null && columns.Length > 0;
		}

		public void DropObject(string objectName)
		{
			context.H.et(TwoPartConcatProxy.B("Drop BulkRows table:", objectName, 'Ϛ', 970), 3);
			var entry = GetInfo(objectName);
			string sql = TwoPartConcatProxy.B("DROP TABLE ", QuoteName(entry, entry.Name), 'Ν', 909);
			try
			{
				entry.TableConnection.ExecuteQuery(new ESa(EFX.m(sql), 1), null, 0).Close();
			}
			catch (Exception ex)
			{
				context.H.et(vk.L(ex), 3);
				throw ex;
			}
		}

		public ColumnDescription[] GetColumns(string catalog, string schema, string table)
		{
			// Only table goes through GetInfo: "t#CACHE" reads columns of "t" from the cache
			// connection, while catalog and schema pass through unchanged.
			var entry = GetInfo(table);
			return (ColumnDescription[])entry.TableConnection.GetColumns(catalog, schema, entry.Name);
		}

		/// <summary>
		/// Neither connection is released here; both belong to the provider supplied at
		/// construction.
		/// </summary>
		public void Close()
		{
		}

		private SchemaEntry GetInfo(string objectName)
		{
			// With an index of -1 the whole name is used on the default connection. Otherwise Ek.M
			// and Ek.n cut the name and suffix around the index. Only a suffix that Fg matches to
			// "CACHE" switches connection; any other suffix is dropped and the default stays.
			int index = Ekp.x(objectName, "#", 914, 937);
			IObjectTreeNode connection = context.K;
			string name;
			if (index > -1)
			{
				name = Ek.M(objectName, 0, index);
				string suffix = Ek.n(objectName, index + 1);
				if (StringTools.Fg(suffix, "CACHE"))
				{
					connection = cacheConnection;
				}
			}
			else
			{
				name = objectName;
			}
			return new SchemaEntry((nvp)connection, objectName, name);
		}

		private static string QuoteName(SchemaEntry entry, string name)
		{
			var metadata = entry.TableConnection as niv;
			if (metadata != null)
			{
				return metadata.f(name);
			}
			// Without an niv connection, names are wrapped in brackets through RvB.J.
			return RvB.J("[", name, "]", '3', 5);
		}

		private static string GetTypeName(SchemaEntry entry, bool flag, int dataType, int size, int precision, int scale)
		{
			var metadata = entry.TableConnection as niv;
			if (metadata != null)
			{
				return metadata.K(flag, dataType, size, precision, scale);
			}
			return "TEXT";
		}

		private object ConvertValue(string value, int columnType, int reserved)
		{
			// Only type 3 is converted. It becomes true when value matches "1" under
			// StringEqualsProxy.Q or any of "y", "yes", "true", "T" under Ek.p, and false
			// otherwise; other types return the string unchanged.
			if (columnType == 3)
			{
				return StringEqualsProxy.Q(value, "1", 934, 924) || Ek.p(value, "y") || Ek.p(value, "yes") || Ek.p(value, "true") || Ek.p(value, "T");
			}
			return value;
		}

		/// <summary>
		/// ObjectName keeps the full name with any "#" suffix, while Name is the table name placed
		/// in SQL.
		/// </summary>
		private sealed class SchemaEntry
		{
			public readonly nvp TableConnection;

			public readonly string ObjectName;

			public readonly string Name;

			public SchemaEntry(nvp tableConnection, string objectName, string name)
			{
				TableConnection = tableConnection;
				ObjectName = objectName;
				Name = name;
			}
		}
	}
}
