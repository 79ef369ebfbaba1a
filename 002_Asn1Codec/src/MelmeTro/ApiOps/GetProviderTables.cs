/*
 * Lists the tables of the named data connection; Exec forwards to CallStackKeeper.GetTables, which
 * resolves "connectionname" into a connection string and provider name before calling
 * ConnectionTester.GetTables.
 */
using System;
using System.Data.Common;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public partial class GetProviderTables : ConnectionBase3, MIRORELOperation
{
	public string Info()
	{
		return "<mirorel:info desc='Gets the tables available in the provider.'><input name='connectionName' desc='The name of the data connection'/><input name='tableorview' desc='The types (tables or views) that should be listed.' def='ALL' values='ALL, TABLES, VIEWS'/><output name='*:*' desc='The table listing.'/></mirorel:info>";
	}

	public void Exec(MIRORELContext ctx)
	{
		CallStackKeeper.GetTables(this, ctx);
	}
}

}
