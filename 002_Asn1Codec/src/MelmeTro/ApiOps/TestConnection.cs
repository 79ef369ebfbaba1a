/*
 * Tests a data connection from the raw "connectionstring" and "providerClass" inputs; Exec
 * forwards to CallStackKeeper.TestConnection, which skips the named-connection lookup.
 */
using System.Data.Common;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public partial class TestConnection : ConnectionBase3, MIRORELOperation
{
	public string Info()
	{
		string sRet = "<mirorel:info desc='Test the connection.'><input name='connectionstring' desc='The connection string.'/><input name='providerclass' desc='The name of the ADO.NET provider.'/><output name='*:*' desc='The table listing.'/></mirorel:info>";
		return sRet;
	}

	public void Exec(MIRORELContext ctx)
	{
		CallStackKeeper.TestConnection(this, ctx);
	}
}

}
