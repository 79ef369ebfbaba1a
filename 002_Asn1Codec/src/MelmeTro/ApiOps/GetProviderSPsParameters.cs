/*
 * Lists the parameters of a stored procedure on the named data connection; Exec hands itself and
 * the context to CallStackKeeper.GetSPsParameters, which resolves the connection and delegates to
 * ConnectionTester.
 */
using System.Data.Common;
using EvdeFen.Sql;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public class GetProviderSPsParameters : ConnectionBase3, MIRORELOperation
{
	public string Info()
	{
		string sRet = "<mirorel:info desc='Gets the column descriptor for the table specified. Uses the internal cache if applicable.'><input name=sp desc='The StoredProcedure for which to list the parameters.' req='true'/><input name='connectionName' desc='The name of the data connection'/><output name='*:*' desc='The column listing.'/></mirorel:info>";
		return sRet;
	}

	public void Exec(MIRORELContext ctx)
	{
		CallStackKeeper.GetSPsParameters(this, ctx);
	}
}

}
