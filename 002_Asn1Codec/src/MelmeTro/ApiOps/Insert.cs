/*
 * Inserts a row for the current meta item. After the connection lookup and license check, it
 * either runs the caller's "server:query" with parameters parsed from it, or gathers the column
 * values and has ODataParser build an INSERT. That statement is validated and given limit
 * information. The query is logged and run by ConnectionTester.DoInsert.
 */
using System;
using System.Data.Common;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using EvdeFen.OData;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public class Insert : ConnectionBase3, MIRORELOperation
{
	public string Info()
	{
		return "<mirorel:info desc='Inserts an item.'><input name='commandTimeout' desc='How long to wait while executing a command before terminating the attempt and generating an error'/><output name='*:*' desc='The result.'/></mirorel:info>";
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
	
		QueryParameterCollection queryParameters = new QueryParameterCollection();
		
		// Navigation and collection name are read before the try, so errors here are not
		// rewrapped.
		string updateTable = metaItem.GetAttr("odata:navigation");
		string insertPath = ConnectionTester.GetMetaCollectionName(infoCallBack, metaItem);

		try
		{
			string query = ctx.GetInput("server:query");
			if (StringUtil.IsNullOrEmpty(query))
			{
				string[] inserts = ConnectionTester.GetColumnValues(ctx, infoCallBack, queryParameters);
				// An empty column list is rejected; because this check is inside the try, the
				// catch below rewraps it with the source "Insert".
				if (inserts.Length == 0)
				{
					throw new MIRORELException("Insert", "Insert parameters cannot be empty.");
				}

				ODataParser oDataParser = ODataParser.ParseInsert(updateTable, insertPath, inserts);
				ODataValidator.Validate(oDataParser, infoCallBack.validationInfo);

				query = ConnectionTester.AddLimitInformation(oDataParser.Statement, infoCallBack.supportLimitLength);
			}
			else
			{
				ConnectionTester.ParseQueryParameters(ctx, infoCallBack, providerName, query, queryParameters);
			}

			// log
			ConnectionTester.LogQuery(ctx, query, queryParameters);

			ConnectionTester.DoInsert(this, ctx, connProp.Get2("connectionstring"), query, queryParameters, providerName);
		}
		catch (Exception e)
		{
			throw new MIRORELException("Insert", StringUtil.GetExceptionMessage(e));
		}
	}

}

}
