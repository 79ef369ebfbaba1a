/*
 * Describes the inputs of a database query operation and runs it. Info concatenates input
 * descriptors with the shared connection, namespace and output fragments. Exec configures a
 * DbConnection2 from the context and binds each name/value pair. A pair with a type code is
 * converted by that code; one without a type code is added as its raw string. Exec then joins a
 * transaction when one is given and finally runs the query.
 */
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.DbOps
{
	public class Query : DatabaseTypeMapper, MIRORELOperation 
	{
		/// <summary>
		/// Provides service information.
		/// </summary>
		public string Info()
		{
			return string.Concat(new string[] {
				ExecuteQueryInfo,
				BuildConnectionInputsFull("db", "", true, true, true),
				"<input name=query desc='The SQL query string.' required=true/>" +
				"<input name=enforceparameterizedquery desc='Enforce the parameterized verification for the SQL statement.' source='enforce_paramaterized_query_global' />" +
				"<input name='commandtimeout' desc='CommandTimeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' />" +
				"<input name='fromrow' desc='Number of rows to skip from start.' required='false' default='0' />" +
				"<input name='maxrows' desc='Maximum number of rows to return from the database. Set to -1 to get all results.' required='false' default='-1' />" +
				"<input name='returnrows' desc='Indicates whether this SQL statement returns rows. For instance, SELECT queries or a stored proecedure can return rows, but an update will not. This attribute defaults to AUTO.' values='AUTO,YES,NO' default='AUTO' />" +
				"<input name='paramname#' desc='Parameter names in the SQL statement.' required='false' />" +
				"<input name='paramvalue#' desc='Parameter values in the SQL statement.' required='false' />" +
				"<input name=transactionid desc='The Id of the transaction.'/>",
				BuildNamespaceInput("db", "DbOps", ""),
				BuildWildcardOutputInput("db", QueryOutputText),
				InfoClosingTag
			});
		}

		public void Exec(MIRORELContext pcontext)
		{
			DbConnection2 oConn = new DbConnection2(8);
			oConn.SetConnectionInfo(GetProvider(pcontext), GetConnectionInput(pcontext), GetUser(pcontext), GetPassword(pcontext));
			oConn.SetResultCode(GetCommandTimeout(pcontext));
			oConn.SetRowLimit(GetFromRow(pcontext));
			oConn.SetRowOffset(GetMaxRows(pcontext));
			oConn.SetTimeout(GetReturnRows(pcontext));
			oConn.SetConnectionId(GetBlobOutPath(pcontext));
			oConn.SetAutoCommit(GetNormalizeQuery(pcontext));

			string[] names = GetParamNames(pcontext);
			string[] values = GetParamValues(pcontext);
			// The check runs before any parameter is bound, so a mismatch adds nothing to the
			// connection.
			if (names.Length != values.Length)
			{
				throw new LocalizedException("The number of param names and values do not match.");
			}

			// Type codes may be fewer than values; those extra values take the untyped branch
			// below.
			int[] types = GetParamTypeCodes(pcontext, 8);
			for (int i = 0; i < values.Length; i++)
			{
				string name = null;
				if (i < names.Length)
				{
					name = names[i];
				}
				string value = values[i];
				if (i < types.Length)
				{
					int type = types[i];
					// Conversion uses the context together with the type code, and the same code
					// is passed on so the parameter is bound with it.
					object converted = oConn.ConvertValue(pcontext, value, type);
					oConn.AddParameter(name, converted, type);
				}
				else
				{
					// Without a type code, the value is added as the original string.
					oConn.AddParameter(name, value);
				}
			}

			// When StringUtil.aR returns false for the transaction id, auto-commit is switched off
			// and the id is attached, overriding the earlier SetAutoCommit value.
			if (!StringUtil.aR(GetTransactionId(pcontext)))
			{
				oConn.SetAutoCommit(false);
				oConn.SetTransactionId(GetTransactionId(pcontext));
			}

			// Runs last, so all settings, parameters and transaction details are already on the
			// connection.
			oConn.RunQueryOrExecute(pcontext, GetQuery(pcontext));
		}
	}
}
