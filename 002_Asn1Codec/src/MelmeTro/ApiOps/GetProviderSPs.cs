/*
 * Lists the stored procedures of the named data connection by passing itself and the context to
 * CallStackKeeper.GetSPs, which does the lookup and the output.
 */
using System.Data.Common;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public class GetProviderSPs : ConnectionBase3, MIRORELOperation
{
	public string Info()
	{
		return "<mirorel:info desc='Gets the storedProcedures available in the provider.'><input name='connectionName' desc='The name of the data connection'/><output name='*:*' desc='The table listing.'/></mirorel:info>";
	}

	public void Exec(MIRORELContext ctx)
	{
		CallStackKeeper.GetSPs(this, ctx);
	}
}

}
