/*
 * Runs an OData-style read for the current meta item. Exec resolves the connection and license and
 * narrows $top to the server paging size. When a count is asked for, GetCount runs a second Select
 * on "navigation/$count", and a count-only request ends there. DoSelect merges the filters and
 * builds a parameterised SELECT with ODataParser unless "server:query" supplies the statement. It
 * binds the parser's values as positional parameters with resolved types and runs the query
 * through ConnectionTester.DoSelect.
 */
using System;
using System.Data.Common;
using System.Runtime.InteropServices;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using EvdeFen.OData;
using Asn1Codec;

namespace MelmeTro.ApiOps
{
public partial class Select : ConnectionBase3, MIRORELOperation
{
	/// <summary>
	/// Invariant name of the SQL Server ADO.NET provider; only with it does a skip without orderby
	/// get the callback's default order.
	/// </summary>
	private const string PROVIDER_SQL = "System.Data.SqlClient";

	public string Info()
	{
		return "<mirorel:info desc='Executes the query.'><input name='commandTimeout' desc='How long to wait while executing a command before terminating the attempt and generating an error'/><output name='*:*' desc='The results.'/></mirorel:info>";
	}

	public void Exec(MIRORELContext ctx)
	{
		MIRORELItem metaItem = ctx.GetMetaItem();
		ConnectionTester.DataObjCallBack infoCallBack = ConnectionTester.GenerateCallBack(ctx);

		TypedHashtable<string, string> connProp = GetConnections.BuildConnectionInfo(ctx, ConnectionTester.GetConnName(infoCallBack, metaItem));
		string providerName = connProp.Get2("providername");
		string connectionString = connProp.Get2("connectionstring");
		int connCount = StringUtil.ConvertToInt(connProp.Get2("conncount"), 0);
		
		LicenseManager.CheckLicense(ctx, new object[] { providerName, connCount });
		
		string navigation = metaItem.GetAttr("odata:navigation");
		string top = metaItem.GetAttr("odata:top");
		
		try
		{
			// Paging caps top: with serverpagingsize 50, an empty top or top "100" becomes "50",
			// while top "20" stays. A non-numeric top converts to 0, so it is kept.
			int pagingSize = StringUtil.ConvertToInt(metaItem.GetAttr("odata:serverpagingsize"), 0);
			if (pagingSize > 0 && (StringUtil.IsNullOrEmpty(top) || pagingSize < StringUtil.ConvertToInt(top, 0)))
			{
				top = metaItem.GetAttr("odata:serverpagingsize");
			}

			// Any of countonly, count or inlinecount=allpages triggers one count query before the
			// select.
			if (StringUtil.ConvertToBool(metaItem.GetAttr("odata:countonly"), false) || StringUtil.ConvertToBool(metaItem.GetAttr("odata:count"), false) || StringUtil.IsEqualIgnoreCase(metaItem.GetAttr("odata:inlinecount"), "allpages"))
			{
				string count = GetCount(ctx, metaItem, navigation);
				if (StringUtil.ConvertToBool(metaItem.GetAttr("odata:countonly"), false))
				{
					ctx.SetOutput("count", count);
					ctx.PushItem();
					return;
				}
				// Otherwise the count rides on the meta item as odata:return_count, and the select
				// still runs.
				metaItem.SetAttr("odata:return_count", count);
				// With top "0" the current item is pushed now; DoSelect still runs afterwards.
				if (StringUtil.IsEqual(top, "0"))
				{
					ctx.PushItem();
				}
			}
			
			DoSelect(ctx, infoCallBack, metaItem, navigation, top, connectionString, providerName);
		}
		catch (Exception e)
		{
			throw new MIRORELException("Select", StringUtil.GetExceptionMessage(e));
		}
	}

	private void DoSelect(MIRORELContext ctx, ConnectionTester.DataObjCallBack infoCallBack, MIRORELItem metaItem, string navigation, string top, string connectionString, string providerName)
	{
		string skip = metaItem.GetAttr("odata:skip");
		string orderBy = metaItem.GetAttr("odata:orderby");
		string filter = metaItem.GetAttr("odata:filter");
		string extraFilter = metaItem.GetAttr("odata:extrafilter");
		string search = metaItem.GetAttr("odata:search");

		// Filters combine with AND, each parenthesised so its own ORs stay grouped: "a eq 1" and
		// "b eq 2" give "(a eq 1) AND (b eq 2)". If either is empty, the other is used alone.
		if (StringUtil.IsNullOrEmpty(filter))
		{
			filter = extraFilter;
		}
		else if (!StringUtil.IsNullOrEmpty(extraFilter))
		{
			filter = "(" + filter + ") AND (" + extraFilter + ")";
		}
		
		string select = metaItem.GetAttr("odata:select");
		string tableName = ConnectionTester.GetMetaCollectionName(infoCallBack, metaItem);
		TypedStack<string> keys = ConnectionTester.ListKeys(infoCallBack, metaItem);

		QueryParameterCollection queryParameters = new QueryParameterCollection();

		try
		{
			if (StringUtil.IsEqual(providerName, PROVIDER_SQL))
			{
				if (!StringUtil.IsNullOrEmpty(skip) && StringUtil.IsNullOrEmpty(orderBy))
				{
					orderBy = ConnectionTester.GetDefaultOrderby(infoCallBack);
				}
			}

			string query = ctx.GetInput("server:query");
			if (StringUtil.IsNullOrEmpty(query))
			{	
				ObjectHashtable validateInfo = ConnectionTester.GetValidateInfo(infoCallBack);
				ODataParser oDataParser = ODataParser.ParseSelect(navigation, tableName, select, filter, top, skip, orderBy, keys, null, validateInfo, search, infoCallBack.validationInfo, infoCallBack.supportWildcard);
				ODataValidator.Validate(oDataParser, infoCallBack.validationInfo);

				query = ConnectionTester.AddLimitInformation(oDataParser.Statement, infoCallBack.supportLimitLength);
				
				// get the parameter list
				TypedStack<SqlToken> parameterNames = oDataParser.ParameterNames;
				TypedStack<SqlToken> parameterValues = oDataParser.ParameterValues;
				TypedHashtable<string, string> parameterMap = oDataParser.ParameterTypeMap;

				int index = 0;
				// Names and values are read in parallel by index, so parameterNames must hold at
				// least as many tokens as parameterValues. Parameters are named by 1-based
				// position: index 0 becomes "1".
				while (index < parameterValues.GetCount())
				{
					string parameterName = parameterNames.ReadAt(index).Value;
					string parameterValue = parameterValues.ReadAt(index).Value;

					// create parameter
					QueryParameter parameter = new QueryParameter("" + (index + 1), parameterValue);
					
					// setup data type
					string parameterType = "String";
					// The type is chosen in order. If the part GetPathPart derives from the name
					// is in supportLimitLength, GetSPInputType decides from a second derived part.
					// Otherwise the parser's type map is used, and "String" is the fallback.
					if (infoCallBack.supportLimitLength.Contains(MelmeTro.includes.infoModal_rst.GetPathPart<string>(parameterName, 910, 953)))
					{
						parameterType = ConnectionTester.GetSPInputType(infoCallBack, MelmeTro.includes.infoModal_rst.GetPathPart<string>(parameterName, 440, 399));
					}
					else if (parameterMap.Contains(parameterName))
					{
						parameterType = parameterMap.Get2(parameterName);
					}

					// check if guid
					if (StringUtil.IsEqualIgnoreCase(parameterType, "guid"))
					{
						// For a "guid" type, matched case-insensitively, the value goes through
						// TrimValue before binding.
						string guidValue = ConnectionTester.TrimValue(parameterValue);
						parameter.SetValue(guidValue);
					}

					parameter.SetDataType(SqlMetadataHelper.ResolveTypeCode(parameterType));

					// add to parameter collection
					queryParameters.Add(parameter);

					index++;
				}
			}
			else
			{
				ConnectionTester.ParseQueryParameters(ctx, infoCallBack, providerName, query, queryParameters);
			}

			ConnectionTester.LogQuery(ctx, query, queryParameters);

			ConnectionTester.DoSelect(this, ctx, connectionString, query, queryParameters, infoCallBack, providerName);
		}
		catch (Exception e)
		{
			throw new MIRORELException("Select", StringUtil.GetExceptionMessage(e));
		}
	}

	/// <summary>
	/// Counts by running a fresh Select on a copy of the meta item whose navigation gets "/$count"
	/// appended, so "Orders" becomes "Orders/$count". The count flags and serverpagingsize are
	/// blanked so the nested Select runs as a plain read without a top cap.
	/// </summary>
	private static string GetCount(MIRORELContext ctx, MIRORELItem metaItem, string navigation)
	{
		MIRORELItem metaItemForCountQuery = ctx.CreateItem();
		metaItemForCountQuery.CopyFrom(metaItem);
		metaItemForCountQuery.SetAttr("odata:navigation", navigation + "/$count");
		metaItemForCountQuery.SetAttr("odata:count", "");
		metaItemForCountQuery.SetAttr("odata:inlinecount", "");
		metaItemForCountQuery.SetAttr("odata:countonly", "");
		metaItemForCountQuery.SetAttr("odata:serverpagingsize", "");

		MIRORELItem[] res = ctx.GetFeed(new Select(), ctx.CreateItem(), metaItemForCountQuery);
		// The count comes from the first result's "count" attribute, falling back to "prov:count"
		// on the count meta item. An empty result throws here, and Exec's catch rewraps it.
		string count = StringUtil.ConvertToString(res[0].GetAttr("count"), metaItemForCountQuery.GetAttr("prov:count"));
		
		if (StringUtil.IsNullOrEmpty(count))
		{
			throw new MIRORELException("Select", "Cannot get count of data.");
		}
		
		return count;
	}

	[StructLayout(LayoutKind.Auto)]
	internal struct ChunkBuffer
	{
		internal byte[] Bytes;
		internal int Length;
	}
}

}
