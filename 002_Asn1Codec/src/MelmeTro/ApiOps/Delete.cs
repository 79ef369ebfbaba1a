/*
 * Deletes rows for the current meta item over a named connection. The connection name comes from
 * the callback and meta item, and the license is checked against the provider and connection
 * count. Then either the caller's "server:query" is used with parameters parsed from it, or
 * ODataParser generates a DELETE from the navigation, collection name and keys, which is validated
 * and given limit information. The query is logged and run by ConnectionTester.DoDelete.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using MelmeTro;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using EvdeFen.OData;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public partial class Delete : ConnectionBase3, MIRORELOperation
{
	public string Info()
	{
		return "<mirorel:info desc='Deletes an item'><input name='commandTimeout' desc='How long to wait while executing a command before terminating the attempt and generating an error'/><output name='*:*' desc='The result.'/></mirorel:info>";
	}

	public void Exec(MIRORELContext ctx)
	{
		MIRORELItem metaItem = ctx.GetMetaItem();
		ConnectionTester.DataObjCallBack infoCallBack = ConnectionTester.GenerateCallBack(ctx);
		TypedHashtable<string, string> connProp = GetConnections.BuildConnectionInfo(ctx, ConnectionTester.GetConnName(infoCallBack, metaItem));
		string providerName = connProp.Get2("providername");
		// A missing or non-numeric conncount becomes 0 for the license check.
		int connCount = StringUtil.ConvertToInt(connProp.Get2("conncount"), 0);
		LicenseManager.CheckLicense(ctx, new object[] { providerName, connCount });

		// Only failures after the license check are rewrapped as a MIRORELException tagged
		// "Delete" with the original message; lookup and license errors propagate as thrown.
		try
		{
			QueryParameterCollection queryParameters = new QueryParameterCollection();
			string query = ctx.GetInput("server:query");
			if (StringUtil.IsNullOrEmpty(query))
			{
				string navigation = metaItem.GetAttr("odata:navigation");
				string deletePath = ConnectionTester.GetMetaCollectionName(infoCallBack, metaItem);
				TypedStack<string> keys = ConnectionTester.ListKeys(infoCallBack, metaItem);
				bool isSupportOrderBy = ConnectionTester.IsSupportOrderBy(ctx, keys);
				ODataParser oDataParser = ODataParser.ParseDelete(navigation, deletePath, keys, isSupportOrderBy);
				ODataValidator.Validate(oDataParser, infoCallBack.validationInfo);
				query = ConnectionTester.AddLimitInformation(oDataParser.Statement, infoCallBack.supportLimitLength);
			}
			else
			{
				// queryParameters is filled only on this path; the generated statement is passed
				// on with the collection still empty.
				ConnectionTester.ParseQueryParameters(ctx, infoCallBack, providerName, query, queryParameters);
			}
			
			// log
			ConnectionTester.LogQuery(ctx, query, queryParameters);

			ConnectionTester.DoDelete(this, ctx, connProp.Get2("connectionstring"), query, queryParameters, providerName);
		}
		catch (Exception e)
		{
			throw new MIRORELException("Delete", StringUtil.GetExceptionMessage(e));
		}
	}
}

}
