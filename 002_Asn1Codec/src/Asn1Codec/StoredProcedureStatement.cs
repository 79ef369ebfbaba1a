using System;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
	/// <summary>
	/// Runs a stored procedure call (command type 4, or a parsed procedure call) through the
	/// connection's data access. Parameters named by position ("@2") take the procedure's own names.
	/// </summary>
	internal partial class StoredProcedureStatement : BaseDataStatement
	{
		protected internal IParameterRows ProcedureParameters = null;

		/// <summary>
		/// The parameter list is loaded once on first use and kept; any failure is rethrown with the
		/// code "StoredProcedureStatement".
		/// </summary>
		public IParameterRows GetProcedureParameters()
		{
			if (this.ProcedureParameters == null)
			{
				SqlTable table = this.ResolveProcedureTable();
				try
				{
					this.ProcedureParameters = ConnectionContext.FindProcedureParameters(table.GetCatalog(), table.GetSchema(), table.GetName());
				}
				catch (Exception ex)
				{
					throw new MIRORELException("StoredProcedureStatement", StringUtil.GetErrorMessage(ex));
				}
			}
			return this.ProcedureParameters;
		}

		protected internal override IResultSet CreateResultSet()
		{
			IDataAccess access = ConnectionContext.GetDataAccess();
			SQLQuery query = new SQLQuery(Parser, GetCommandType());
			return access.ExecuteQuery(query, Parameters, GetBehavior());
		}

		protected internal override void OnInitialize()
		{
			// A read-only data source rejects the call unless the query is passed through.
			if (ConnectionContext.GetConnectionBool("readonly", false) && !ConnectionContext.IsPassthroughQuery())
			{
				throw ErrorFactory2.Y("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
			}
		}

		protected internal override void PrepareParser()
		{
			IParameterRows procedureParameters = null;
			if (Parameters != null)
			{
				foreach (QueryParameter parameter in Parameters)
				{
					string name = parameter.GetName();
					if (name == null || name.Length <= 0)
					{
						continue;
					}
					// A leading "@" is dropped, so "@2" and "2" refer to the same position.
					if (name.StartsWith("@"))
					{
						name = name.Substring(1);
					}
					// A name starting with a digit 1 to 9 is a one-based position in the procedure's
					// parameter list; positions past its end, or a failed lookup, keep the name.
					if (name.Length > 0 && name[0] >= '1' && name[0] <= '9')
					{
						try
						{
							int position = int.Parse(name);
							if (procedureParameters == null)
							{
								procedureParameters = this.GetProcedureParameters();
							}
							if (position - 1 < procedureParameters.Count())
							{
								parameter.SetName(procedureParameters.GetName(position - 1));
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
			ParameterBinder.a(Parser, Parameters, AppConfig.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
		}

		/// <summary>
		/// A parsed call names its own table; otherwise the raw text is the procedure's name.
		/// </summary>
		protected internal virtual SqlTable ResolveProcedureTable()
		{
			if (Parser.GetCallable() != null)
			{
				return Parser.GetStatement().GetTable();
			}
			return new SqlTable(Parser.GetOriginal());
		}
	}
}
