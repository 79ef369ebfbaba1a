/*
 * Lists the columns of a table on the named data connection. Exec only forwards itself and the
 * context to CallStackKeeper.GetTableColumns, which checks the context, resolves the connection
 * string and provider, and calls ConnectionTester.
 */
using System.Data.Common;
using EvdeFen.Sql;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public partial class GetProviderTableColumns : ConnectionBase3, MIRORELOperation
{
	public string Info()
	{
		string sRet = "<mirorel:info desc='Gets the column descriptor for the table specified. Uses the internal cache if applicable.'><input name='connectionName' desc='The name of the data connection'/><input name=table desc='The table for which to list the columns.' req='true'/><input name=listpseudocolumns desc='Should be listing pseudo column?' value='TRUE, FALSE' def='FALSE'/><output name='*:*' desc='The column listing.'/></mirorel:info>";
		return sRet;
	}

	public void Exec(MIRORELContext ctx)
	{
		CallStackKeeper.GetTableColumns(this, ctx);
	}
}

}
