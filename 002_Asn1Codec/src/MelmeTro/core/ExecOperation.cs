/*
 * Runs a SQL statement taken from the context's query input and writes its result set back to the
 * context as items. Exec binds each statement parameter from attributes of the current input item,
 * picks the data access object to run on, and hands the result to WriteColumns. WriteColumns first
 * pushes one schema item per column and then one item per row. Output order is therefore fixed:
 * all schema items come before all data items.
 */
using System;
using System.Xml;
using System.Collections;

using MelmeTro;
using MelmeTro.help.odata;
using MelmeTro.includes;

namespace MelmeTro.core {

/// <summary>
/// <mirorel:template syntax="csharp">
/// <head>using System;
/// using System.Xml;
/// using System.Collections;
/// 
/// using MelmeTro;
/// </head>
/// <body>
/// <mirorel:info title="ExecOperation" desc="Execute a query by IDataAccess mode.">
///   <input name="query"       desc="The query content." required="True"/>
///   <input name="param#"      desc="The parameter."/>
///   <output name="*"      
/// </mirorel:info>
/// </body>
/// </mirorel:template>
/// </summary>
internal sealed class ExecOperation : MIRORELOperation {		

	public const string QueryKey = "query";
	public const string ParamKey = "param";
	
	/// <summary>
	/// Returns the same descriptor text as the template in the doc comment above.
	/// </summary>
	public string Info(){
		return "<mirorel:info title=\"ExecOperation\" desc=\"Execute a query by IDataAccess mode.\">\r\n  <input name=\"query\"       desc=\"The query content.\" required=\"True\"/>\r\n  <input name=\"param#\"      desc=\"The parameter.\"/>\r\n  <output name=\"*\"      \r\n</mirorel:info>";
	}
	
	
	/// <summary>
	/// Does nothing unless the query input passes the guard and the parser yields a statement.
	/// </summary>
	public void			Exec(MIRORELContext ctx) {
		
		if (!Asn1Codec.StringUtil.aR(ctx.GetInput(QueryKey))) {
						
			object sqlparser_ = EvdeFen.Sql.SqlParser.Parse(ctx.GetInput(QueryKey));
			
			if (null != ((EvdeFen.Sql.SqlParser)sqlparser_).GetStatement()) {

				object it_			= ctx.GetInputItem();
				object parameters	= (sqlparser_  as EvdeFen.Sql.SqlParser).GetStatement().GetParameterList();
				object ps			= new EvdeFen.Sql.QueryParameterCollection();
			
				for(int i = 0 ; i < ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression>)parameters).Size() ; i++ ) {
					
					object spe		= ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression>)parameters).Get(i);
					IComparable pn	= ((EvdeFen.Sql.SqlValueExpression)spe).GetParameterName();
						
					string paramName = (string)pn;
					// A leading @ is dropped for the attribute lookup only; the QueryParameter
					// below keeps the original name. Example: @id at position 0 is read from
					// attribute id, or, if that check fails, from param at index 0.
					if(CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)(object)pn, "@", 828, 788)){
						paramName = ((string)(object)pn).Substring(1);
					}
					

					IConvertible value		= (it_ as MIRORELItem).GetAttr(paramName);
					if(Asn1Codec.StringUtil.aR((string)value)){
					        value			= (it_ as MIRORELItem).GetAttr(ParamKey, i);	
					}
					object pe		= new EvdeFen.Sql.QueryParameter((string)pn, (object)(string)value);
					(ps as EvdeFen.Sql.QueryParameterCollection).Add((EvdeFen.Sql.QueryParameter)pe);
				}

				// The second SQLQuery argument is 1, or 4 when the parser reports a stored
				// procedure.
				int pType = 1;
				if (((EvdeFen.Sql.SqlParser)sqlparser_).IsStoredProcedure()) {
					pType = 4;
				}

				object sql	= new EvdeFen.Sql.SQLQuery( (EvdeFen.Sql.SqlParser)sqlparser_, pType);
				object da	= (EvdeFen.Sql.IDataAccess)ctx.GetObject("dataaccess");
				
				try{
					
					Asn1Codec.ParameterBinder.a(sqlparser_ as EvdeFen.Sql.SqlParser, (EvdeFen.Sql.QueryParameterCollection)ps, "yyyy-MM-dd'T'HH:mm:ss.fffzzz");
					
					// When the data access object returns a non-null next object, the query runs
					// on that object; otherwise it runs on the data access object itself.
					object tranda = ((EvdeFen.Sql.IDataAccess)da).GetNext();
					object rs		= null;
					if(null != tranda){
						rs				= ((EvdeFen.Sql.IDataAccess)tranda).ExecuteQuery( (EvdeFen.Sql.SQLQuery)sql, (EvdeFen.Sql.QueryParameterCollection)ps, EvdeFen.Sql.CommandBehaviors.DEFAULT);
					}else{
						rs				= ((EvdeFen.Sql.IDataAccess)da).ExecuteQuery( sql as EvdeFen.Sql.SQLQuery, (EvdeFen.Sql.QueryParameterCollection)ps, EvdeFen.Sql.CommandBehaviors.DEFAULT );
					}
										
					WriteColumns(ctx, rs as EvdeFen.Sql.IResultSet);

				} catch (Exception ex) {
					// Any failure while binding, executing or writing rows is rethrown as an
					// MIRORELException tagged "ExecOperation", so partial output may already have been
					// pushed.
					throw new MIRORELException("ExecOperation", Asn1Codec.StringUtil.cP(ex));
				}

			}

		}

	}



	public static void WriteColumns(MIRORELContext ctx, EvdeFen.Sql.IResultSet rs) {

		// The key index maps each column's alias-derived key to its ordinal, so every data item
		// carries the same name-to-position table.
		object om	= new Asn1Codec.ObjectHashtable();
		
		object md	= rs.GetMetadata();
		for (int i = 0; i < (md as EvdeFen.Sql.ColumnInfo[]).Length; i++) {
			
			object ci				= ((EvdeFen.Sql.ColumnInfo[])md)[i];
			IComparable<string> aln	= (ci as EvdeFen.Sql.ColumnInfo).GetColumnAlias();
				
			// Each column produces one schema item flagged @isschema, with its numbers and flags
			// written as text.
			ctx.SetOutput("Ordinal", Asn1Codec.ColumnVisitor.ConcatToString<object, object>(i, "", 969, 901));
			ctx.SetOutput("@isschema", "true");				
			ctx.SetOutput("IsKey", ((EvdeFen.Sql.ColumnInfo)ci).GetIsKey() ? "true" : "false");
			ctx.SetOutput("NumericScale", Asn1Codec.ColumnVisitor.ConcatToString<object, object>(((EvdeFen.Sql.ColumnInfo)ci).GetScale(), "", 44, 96));
			// NumericPrecision is set as an output, like the neighbouring
			// schema fields.
			ctx.SetOutput("NumericPrecision", Asn1Codec.ColumnVisitor.ConcatToString<object, object>((ci as EvdeFen.Sql.ColumnInfo).GetPrecision(), "", 114, 62));
			ctx.SetOutput("ColumnSize", Asn1Codec.ColumnVisitor.ConcatToString<object, object>(((EvdeFen.Sql.ColumnInfo)ci).GetColumnSize(), "", 217, 149));
			ctx.SetOutput("SystemDataType", Asn1Codec.SqlMetadataHelper.TypeNameFromCode(((EvdeFen.Sql.ColumnInfo)ci).GetDataType()));
			ctx.SetOutput("Description", (ci as EvdeFen.Sql.ColumnInfo).GetDescription());
			ctx.SetOutput("IsAutoIncrement", (ci as EvdeFen.Sql.ColumnInfo).GetIsAutoIncrement() ? "true" : "false");
			ctx.SetOutput("BaseCatalogName", ((EvdeFen.Sql.ColumnInfo)ci).GetCatalogName());
			ctx.SetOutput("BaseSchemaName", (ci as EvdeFen.Sql.ColumnInfo).GetSchemaName());
			ctx.SetOutput("BaseTableName", ((EvdeFen.Sql.ColumnInfo)ci).GetTableName());
			ctx.SetOutput("TableName", (ci as EvdeFen.Sql.ColumnInfo).GetTableAlias());
			ctx.SetOutput("BaseColumnName", ((EvdeFen.Sql.ColumnInfo)ci).GetColumnName());
			ctx.SetOutput("ColumnName", (string)aln);
			ctx.PushItem();					

			(om as Asn1Codec.ObjectHashtable).Put(infoModal_rst.GetPathPart<string>(aln as string, 23, 32), i);
		}

	// The output item switches to vector mode before any rows are written, after all the schema
	// items have been pushed.
	object it = ctx.GetOutputItem();
		(it as MIRORELItem).UseVectorItem(true);
		
		// Every value is fetched as varchar text. Example: a three-column result with two rows
		// pushes three schema items, then two data items.
		while (rs.Next()) {
			object al = new Asn1Codec.ObjectStack2();
			for (int i = 0; i < (md as EvdeFen.Sql.ColumnInfo[]).Length; i++) {
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((Asn1Codec.ObjectStack2)al, (string)rs.GetValue(i, EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR), 912, '\u0386');
			}
			((MIRORELItem)it).SetKeyIndex((Hashtable)(om as Asn1Codec.ObjectHashtable));
			(it as MIRORELItem).SetValues((ArrayList)(al as Asn1Codec.ObjectStack2));
			ctx.PushItem();
		}
	
	}
	
}	// class

}	// namespace
