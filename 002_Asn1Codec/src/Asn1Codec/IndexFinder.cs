using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
	/// <summary>
	/// Runs an EXEC statement: the procedure comes from the EXEC clause and its arguments from the
	/// clause's column list.
	/// </summary>
	internal partial class IndexFinder : StoredProcedureStatement
	{
		protected internal override SqlTable ResolveProcedureTable()
		{
			return Parser.GetExec().GetTable();
		}

		/// <summary>
		/// The bound list is rebuilt from the EXEC arguments, and then the base class resolves
		/// positional names against it.
		/// </summary>
		protected internal override void PrepareParser()
		{
			ApplyDateFormat();
			QueryParameterCollection bound = new QueryParameterCollection();
			foreach (SqlColumn column in Parser.GetExec().GetColumns())
			{
				string name = column.GetColumnName();
				if (name.StartsWith("@"))
				{
					name = name.Substring(1);
				}
				object value;
				// An argument that names a parameter takes that parameter's value; binding fails if
				// the caller did not supply it.
				if (column.IsValueParameter())
				{
					QueryParameter source = ParameterBinder.FindParameter(Parameters, column.GetValueParameterName());
					if (source == null)
					{
						throw ErrorFactory2.Y("CommandException", "Unable to bind the parameter: {0}.", new object[] { name });
					}
					value = source.GetOriginalValue();
				}
				else
				{
					// Otherwise the argument's value, or null when there is none.
					SqlValue literal = column.GetValueExpr() == null ? null : column.GetValueExpr().Evaluate();
					value = literal == null ? null : literal.GetOriginalValue();
				}
				QueryParameter parameter = new QueryParameter(name, value);
				parameter.SetPreferredDateFormats(AppConfig.ConfigReader.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));
				bound.Add(parameter);
			}
			// The supplied parameters are replaced by the bound list before the base binding runs.
			Parameters = bound;
			base.PrepareParser();
		}
	}
}
