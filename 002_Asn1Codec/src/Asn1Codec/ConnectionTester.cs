using System;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// The work behind the API operations (apiSelect, apiInsert, ..., apiTestConnection): what the
	/// API script declares (its table, connection, columns, keys and procedure inputs), the SQL
	/// built for a request and its run against the connection, through the db operations
	/// (dbQuery, dbNonQuery, dbCall, dbListTables, ...) with the provider name and connection string.
	/// </summary>
	internal static partial class ConnectionTester
	{
		/// <summary>
		/// Collects the info items of the API script (as mirorelGetInfo fires them).
		/// </summary>
		internal sealed class DataObjCallBack : MIRORELCallback
		{
			internal string title;
			internal string connection;
			internal string procName;
			/// <summary>Declared columns: lower-case name to name.</summary>
			internal TypedHashtable<string, string> validationInfo = new TypedHashtable<string, string>();
			internal bool supportWildcard = true;
			/// <summary>Declared columns and inputs: lower-case name to data type.</summary>
			internal TypedHashtable<string, string> supportLimitLength = new TypedHashtable<string, string>();
			/// <summary>Declared procedure inputs: lower-case name to "true" where required.</summary>
			internal TypedHashtable<string, string> procedureInputs = new TypedHashtable<string, string>();
			/// <summary>Alias of a column (lower case) to the table's name for it.</summary>
			internal ObjectHashtable columnNames = new ObjectHashtable();
			internal TypedStack<string> keys = new TypedStack<string>();

			public void FireItem(MIRORELItem item)
			{
				string type = item.GetAttr("info:type");
				string name = item.GetAttr("info:name");
				if (StringUtil.rP(type, "summary"))
				{
					title = item.GetAttr("info:title");
					connection = item.GetAttr("info:connection");
				}
				else if (StringUtil.rP(type, "data") && !StringUtil.IsNullOrEmpty(name))
				{
					string alias = item.GetAttr("info:alias");
					string column = StringUtil.IsNullOrEmpty(alias) ? name : alias;
					validationInfo.Put(column.ToLowerInvariant(), column);
					supportLimitLength.Put(column.ToLowerInvariant(), StringUtil.rj(item.GetAttr("info:datatype"), "string"));
					if (!StringUtil.IsNullOrEmpty(alias))
					{
						columnNames.Put(alias.ToLowerInvariant(), name);
					}
					if (StringUtil.rg(item.GetAttr("info:iskey"), false))
					{
						keys.Add(column);
					}
				}
				else if (StringUtil.rP(type, "input") && !StringUtil.IsNullOrEmpty(name))
				{
					procedureInputs.Put(name.ToLowerInvariant(), StringUtil.rg(item.GetAttr("info:required"), false) ? "true" : "false");
					supportLimitLength.Put(name.ToLowerInvariant(), StringUtil.rj(item.GetAttr("info:datatype"), "string"));
				}
			}
		}

		/// <summary>
		/// The info of the API script the request runs (odata:tablepath), where there is one.
		/// </summary>
		internal static DataObjCallBack GenerateCallBack(MIRORELContext ctx)
		{
			DataObjCallBack callBack = new DataObjCallBack();
			MIRORELItem meta = ctx.GetMetaItem();
			string script = meta == null ? null : meta.GetAttr("odata:tablepath");
			if (!StringUtil.IsNullOrEmpty(script))
			{
				MIRORELItem input = ctx.CreateItem();
				input.SetAttr("name", script);
				ctx.Call("mirorelGetInfo", input, callBack, ctx.CreateItem());
			}
			if (meta != null)
			{
				callBack.procName = meta.GetAttr("odata:procedure");
			}
			return callBack;
		}

		internal static string GetConnName(DataObjCallBack callBack, MIRORELItem meta)
		{
			string name = callBack.connection;
			if (StringUtil.IsNullOrEmpty(name) && meta != null)
			{
				name = meta.GetAttr("odata:connection");
			}
			return name;
		}

		internal static string GetMetaCollectionName(DataObjCallBack callBack, MIRORELItem meta)
		{
			string table = meta == null ? null : meta.GetAttr("odata:table");
			return StringUtil.IsNullOrEmpty(table) ? callBack.title : table;
		}

		/// <summary>
		/// The key columns the request names (odata:key#), else those the script declares.
		/// </summary>
		internal static TypedStack<string> ListKeys(DataObjCallBack callBack, MIRORELItem meta)
		{
			TypedStack<string> keys = new TypedStack<string>();
			int count = meta == null ? 0 : meta.GetAttrCount("odata:key#");
			for (int i = 0; i < count; i++)
			{
				keys.Add(meta.GetAttr("odata:key#", i));
			}
			return keys.GetCount() > 0 ? keys : callBack.keys;
		}

		internal static bool IsSupportOrderBy(MIRORELContext ctx, TypedStack<string> keys)
		{
			return keys != null && keys.GetCount() > 0;
		}

		internal static string GetDefaultOrderby(DataObjCallBack callBack)
		{
			return callBack.keys.GetCount() > 0 ? string.Join(",", (string[])callBack.keys.ToArray(typeof(string))) : null;
		}

		internal static ObjectHashtable GetValidateInfo(DataObjCallBack callBack)
		{
			return callBack.columnNames;
		}

		/// <summary>
		/// The statement as SQL, its LIMIT and OFFSET written out.
		/// </summary>
		internal static string AddLimitInformation(SqlStatement statement, TypedHashtable<string, string> columnTypes)
		{
			return statement.ToSql();
		}

		internal static string GetSPInputType(DataObjCallBack callBack, string name)
		{
			return StringUtil.rj(callBack.supportLimitLength.Get2(name), "string");
		}

		/// <summary>
		/// A GUID as written in a request, e.g. "{8d8f...}", without its braces.
		/// </summary>
		internal static string TrimValue(string value)
		{
			return value == null ? null : value.Trim().TrimStart('{').TrimEnd('}');
		}

		/// <summary>
		/// The parameters (@name) of a given query, each valued from the input of that name.
		/// </summary>
		internal static void ParseQueryParameters(MIRORELContext ctx, DataObjCallBack callBack, string providerName, string query, QueryParameterCollection parameters)
		{
			SqlTokenizer tokens = new SqlTokenizer(query);
			while (!tokens.EOF())
			{
				SqlToken token = tokens.NextToken();
				string name = token.Value.TrimStart('@', ':');
				if (!token.IsParameter || token.Value == "?" || HasParameter(parameters, name))
				{
					continue;
				}
				QueryParameter parameter = new QueryParameter(name, ctx.GetInput(name));
				parameter.SetDataType(SqlMetadataHelper.ResolveTypeCode(GetSPInputType(callBack, name.ToLowerInvariant())));
				parameters.Add(parameter);
			}
		}

		private static bool HasParameter(QueryParameterCollection parameters, string name)
		{
			for (int i = 0; i < parameters.Size(); i++)
			{
				if (StringUtil.rP(parameters.Get(i).GetName(), name))
				{
					return true;
				}
			}
			return false;
		}

		internal static void LogQuery(MIRORELContext ctx, string query, QueryParameterCollection parameters)
		{
			MIRORELLogService log = ctx.GetService("log.service") as MIRORELLogService;
			if (log == null)
			{
				return;
			}
			string text = "Query: " + query;
			for (int i = 0; i < parameters.Size(); i++)
			{
				text += "; @" + parameters.Get(i).GetName() + "=" + parameters.Get(i).GetValueAsString();
			}
			log.Log("debug", text);
		}

		/// <summary>
		/// The column values of an insert or update: each input that is a declared, writable
		/// column (any input outside the reserved prefixes where none is declared), added as the
		/// parameters @1.. in the order returned.
		/// </summary>
		internal static string[] GetColumnValues(MIRORELContext ctx, DataObjCallBack callBack, QueryParameterCollection parameters)
		{
			TypedStack<string> columns = new TypedStack<string>();
			foreach (string name in ctx.GetInputItem().ListAttrs())
			{
				if (name.IndexOf(':') >= 0 || name.StartsWith("@", StringComparison.Ordinal) || name.IndexOf('#') >= 0 || StringUtil.rP(name, "commandtimeout"))
				{
					continue;
				}
				if (callBack.validationInfo.GetCount() > 0 && !callBack.validationInfo.ContainsKey(name.ToLowerInvariant()))
				{
					continue;
				}
				columns.Add(name);
				QueryParameter parameter = new QueryParameter("" + columns.GetCount(), ctx.GetInput(name));
				parameter.SetDataType(SqlMetadataHelper.ResolveTypeCode(GetSPInputType(callBack, name.ToLowerInvariant())));
				parameters.Add(parameter);
			}
			return (string[])columns.ToArray(typeof(string));
		}

		/// <summary>
		/// The procedure's parameters, from the param:* inputs.
		/// </summary>
		internal static QueryParameterCollection GetParameterCollection(MIRORELContext ctx, DataObjCallBack callBack)
		{
			QueryParameterCollection parameters = new QueryParameterCollection();
			foreach (string name in ctx.GetInputItem().ListAttrs("param:*"))
			{
				string bare = name.Substring("param:".Length);
				QueryParameter parameter = new QueryParameter(bare, ctx.GetInput(name));
				parameter.SetDataType(SqlMetadataHelper.ResolveTypeCode(GetSPInputType(callBack, bare.ToLowerInvariant())));
				parameters.Add(parameter);
			}
			return parameters;
		}

		private static MIRORELItem DbInput(MIRORELContext ctx, string connectionString, string providerName)
		{
			if (StringUtil.IsNullOrEmpty(providerName) || StringUtil.IsNullOrEmpty(connectionString))
			{
				throw new MIRORELException("ConnectionTester", "The connection string and the provider are required.");
			}
			MIRORELItem input = ctx.CreateItem();
			input.SetAttr("driver", providerName);
			input.SetAttr("conn", connectionString);
			string timeout = ctx.GetInput("commandtimeout");
			if (!StringUtil.IsNullOrEmpty(timeout))
			{
				input.SetAttr("commandtimeout", timeout);
			}
			return input;
		}

		private static void AddParameters(MIRORELItem input, QueryParameterCollection parameters)
		{
			for (int i = 0; i < parameters.Size(); i++)
			{
				QueryParameter parameter = parameters.Get(i);
				input.SetAttr("paramname", parameter.GetName(), i);
				input.SetAttr("paramvalue", parameter.GetValueAsString(), i);
				input.SetAttr("paramtype", SqlMetadataHelper.TypeNameFromCode(parameter.GetDataType()), i);
			}
		}

		/// <summary>
		/// Keeps the "db:" outputs of each item an operation fires, without the prefix.
		/// </summary>
		private sealed class ResultCollector : MIRORELCallback
		{
			internal System.Collections.Generic.List<string[][]> Items = new System.Collections.Generic.List<string[][]>();

			public void FireItem(MIRORELItem item)
			{
				System.Collections.Generic.List<string[]> outputs = new System.Collections.Generic.List<string[]>();
				foreach (string name in item.ListAttrs("db:*"))
				{
					outputs.Add(new string[] { name.Substring(3), item.GetAttr(name) });
				}
				Items.Add(outputs.ToArray());
			}
		}

		// The names the pages (listAvailableTables, listTableColumns, the template editor) read.
		private static readonly System.Collections.Generic.Dictionary<string, string> TableOutputNames = new System.Collections.Generic.Dictionary<string, string> { { "name", "tablename" } };
		private static readonly System.Collections.Generic.Dictionary<string, string> ColumnOutputNames = new System.Collections.Generic.Dictionary<string, string> { { "nullable", "isnullable" }, { "autoincrement", "isautoincrement" } };

		/// <summary>
		/// Runs the operation and pushes each item it gives.
		/// </summary>
		private static void PushResults(MIRORELContext ctx, string operation, MIRORELItem input, System.Collections.Generic.Dictionary<string, string> names = null)
		{
			ResultCollector results = new ResultCollector();
			ctx.Call(operation, input, results, ctx.CreateItem(), ctx.CreateItem());
			foreach (string[][] item in results.Items)
			{
				foreach (string[] output in item)
				{
					string name;
					ctx.SetOutput(names != null && names.TryGetValue(output[0], out name) ? name : output[0], output[1]);
				}
				ctx.PushItem();
			}
		}

		internal static void DoSelect(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string query, QueryParameterCollection parameters, DataObjCallBack callBack, string providerName)
		{
			MIRORELItem input = DbInput(ctx, connectionString, providerName);
			input.SetAttr("query", query);
			input.SetAttr("returnrows", "YES");
			AddParameters(input, parameters);
			PushResults(ctx, "dbQuery", input);
		}

		private static void DoNonQuery(MIRORELContext ctx, string connectionString, string query, QueryParameterCollection parameters, string providerName)
		{
			MIRORELItem input = DbInput(ctx, connectionString, providerName);
			input.SetAttr("query", query);
			input.SetAttr("returnrows", "NO");
			AddParameters(input, parameters);
			PushResults(ctx, "dbQuery", input);
		}

		internal static void DoInsert(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string query, QueryParameterCollection parameters, string providerName)
		{
			DoNonQuery(ctx, connectionString, query, parameters, providerName);
		}

		internal static void DoUpdate(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string query, QueryParameterCollection parameters, string providerName)
		{
			DoNonQuery(ctx, connectionString, query, parameters, providerName);
		}

		internal static void DoDelete(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string query, QueryParameterCollection parameters, string providerName)
		{
			DoNonQuery(ctx, connectionString, query, parameters, providerName);
		}

		/// <summary>
		/// Runs the procedure with its parameters and pushes what it returns.
		/// </summary>
		internal static void AddTargetResults(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string procedure, QueryParameterCollection parameters, DataObjCallBack callBack, string providerName)
		{
			MIRORELItem input = DbInput(ctx, connectionString, providerName);
			input.SetAttr("sp", procedure);
			for (int i = 0; i < parameters.Size(); i++)
			{
				input.SetAttr("inparam:" + parameters.Get(i).GetName(), parameters.Get(i).GetValueAsString());
				input.SetAttr("paramtype:" + parameters.Get(i).GetName(), SqlMetadataHelper.TypeNameFromCode(parameters.Get(i).GetDataType()));
			}
			PushResults(ctx, "dbCall", input);
		}

		/// <summary>
		/// The tables, views or both (tableorview: ALL, TABLES, VIEWS).
		/// </summary>
		internal static void GetTables(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string providerName)
		{
			string kind = StringUtil.rj(ctx.GetInput("tableorview"), "ALL");
			if (!StringUtil.rP(kind, "VIEWS"))
			{
				PushResults(ctx, "dbListTables", DbInput(ctx, connectionString, providerName), TableOutputNames);
			}
			if (!StringUtil.rP(kind, "TABLES"))
			{
				PushResults(ctx, "dbListViews", DbInput(ctx, connectionString, providerName), TableOutputNames);
			}
		}

		internal static void GetTableColumns(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string providerName)
		{
			string table = ctx.GetInput("table");
			if (StringUtil.IsNullOrEmpty(table))
			{
				throw new MIRORELException("GetProviderTableColumns", "The table is required.");
			}
			MIRORELItem input = DbInput(ctx, connectionString, providerName);
			input.SetAttr("table", table);
			PushResults(ctx, "dbListColumns", input, ColumnOutputNames);
		}

		internal static void GetSPs(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string providerName)
		{
			PushResults(ctx, "dbListSPs", DbInput(ctx, connectionString, providerName));
		}

		internal static void GetSPsParameters(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string providerName)
		{
			string procedure = ctx.GetInput("sp");
			if (StringUtil.IsNullOrEmpty(procedure))
			{
				throw new MIRORELException("GetProviderSPsParameters", "The stored procedure is required.");
			}
			MIRORELItem input = DbInput(ctx, connectionString, providerName);
			input.SetAttr("sp", procedure);
			PushResults(ctx, "dbListSPsParameters", input);
		}

		/// <summary>
		/// Opens and closes a connection with the provider; pushes success, or fails with the
		/// provider's message.
		/// </summary>
		internal static void TestConnection(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string providerName)
		{
			if (StringUtil.IsNullOrEmpty(providerName) || StringUtil.IsNullOrEmpty(connectionString))
			{
				throw new MIRORELException("TestConnection", "The connection string and the provider are required.");
			}
			try
			{
				System.Data.Common.DbConnection connection = new ProviderSession(providerName).CreateConnection();
				connection.ConnectionString = connectionString;
				try
				{
					connection.Open();
					ctx.SetOutput("success", "true");
					ctx.SetOutput("serverversion", connection.ServerVersion);
				}
				finally
				{
					connection.Close();
				}
			}
			catch (MIRORELException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new MIRORELException("TestConnection", StringUtil.GetExceptionMessage(e));
			}
			ctx.PushItem();
		}

		internal static void Test(ConnectionBase3 operation, MIRORELContext ctx, string connectionString, string providerName)
		{
			TestConnection(operation, ctx, connectionString, providerName);
		}
	}
}
