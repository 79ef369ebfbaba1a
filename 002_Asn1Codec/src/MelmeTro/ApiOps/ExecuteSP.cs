/*
 * Runs a stored procedure for the current meta item and returns its results through
 * ConnectionTester.AddTargetResults. After the connection lookup and license check, the input
 * attribute names are validated against the procedure's declared inputs. The procedure name is
 * taken from the "procedure" input, or else from the callback's procName, and the parameters are
 * built from the context and callback. Nothing here catches exceptions, so failures reach the
 * caller unchanged.
 */
using System.Data.Common;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using EvdeFen.OData;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public class ExecuteSP : ConnectionBase3, MIRORELOperation
{
	public string Info()
	{
		return "<mirorel:info desc='Executes the stored procedure.'><input name='procedure' desc='The name of the procedure to be executed.'/><input name='connection' desc='The connection string.'/><input name='param:*' desc='The parameters to the stored procedure.'/><input name='commandTimeout' desc='How long to wait while executing a command before terminating the attempt and generating an error'/><output name='*' desc='The results returned by the stored procedure.'/></mirorel:info>";
	}

	public void Exec(MIRORELContext ctx)
	{
		ConnectionTester.DataObjCallBack infoCallBack = ConnectionTester.GenerateCallBack(ctx);
		
		TypedHashtable<string, string> connProp = GetConnections.BuildConnectionInfo(ctx, ConnectionTester.GetConnName(infoCallBack, ctx.GetMetaItem()));
		string providerName = connProp.Get2("providername");
		int connCount = StringUtil.ConvertToInt(connProp.Get2("conncount"), 0);

		LicenseManager.CheckLicense(ctx, new object[] { providerName, connCount });

		string[] inputs = ctx.GetInputItem().ListAttrs();
		ODataValidator.ValidateSPInputs(inputs, infoCallBack.procedureInputs);
		
		// implementing the execution.
		string query = ctx.GetInput("procedure");
		if (StringUtil.IsNullOrEmpty(query))
		{
			query = infoCallBack.procName;
		}
		// Both sources empty means there is no procedure to run.
		if (StringUtil.IsNullOrEmpty(query))
		{
			throw new MIRORELException("ExecuteSP", "Cannot find the procedure name.");
		}

		// Logged before the parameters are built, so the log shows only the procedure name with an
		// empty parameter set.
		ConnectionTester.LogQuery(ctx, query, new QueryParameterCollection());
		QueryParameterCollection queryParams = ConnectionTester.GetParameterCollection(ctx, infoCallBack);

		
		ConnectionTester.AddTargetResults(this, ctx, connProp.Get2("connectionstring"), query, queryParams, infoCallBack, providerName);
	}
}

}
