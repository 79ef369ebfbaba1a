/*
 * Implements SCOPE_IDENTITY, with zero declared arguments and return type code 16. Evaluate needs
 * a SqlFormula in the first of at least two parameters and takes the active session of its
 * connection as a ResultSetWrapper. It finds that session's table columns and returns the value of
 * the first key column that has a string name and non-empty items.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;
namespace Asn1Codec {
internal sealed class ScopeIdentityFunction : global::Asn1Codec.SqlFunction
{

	public const string ScopeIdentityName = "SCOPE_IDENTITY";

	public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0)
	{
	}

	public override object Evaluate(object[] parameters)
	{
		EvdeFen.Sql.IFormula formula;
		global::Asn1Codec.ConnectionBase4 owner;
		object session;
		global::Asn1Codec.LookupCollection<EvdeFen.Sql.ColumnInfo> columns;
		int index;
		System.IComparable columnName;
		object items;
		// Fewer than two parameters, or any missing link along the chain, gives null.
		if (parameters != null && parameters.Length >= 2) {
			formula = (global::Asn1Codec.SqlFormula)parameters[0];
			if ((object)formula as global::Asn1Codec.SqlFormula != null) {
				owner = ((global::Asn1Codec.SqlFormula)(object)formula).GetConnection();
				if ((global::Asn1Codec.ApiServerConnectionBase)(object)owner != null) {
					session = ((global::Asn1Codec.ApiServerConnectionBase)(object)owner).GetActiveSession();
					if (session as global::Asn1Codec.ResultSetWrapper != null) {
						// Exceptions while reading columns or items are swallowed, and the result
						// is then null.
						try {
							columns = ((global::Asn1Codec.ApiServerConnectionBase)(object)owner).FindColumns(((global::Asn1Codec.ResultSetWrapper)session).GetCatalog(), ((global::Asn1Codec.ResultSetWrapper)session).GetSchema(), ((global::Asn1Codec.ResultSetWrapper)session).GetTableName());
							for (index = 0; index < ((global::Asn1Codec.ColumnInfoCollection)(object)columns).Count(); index++) {
								if (((global::Asn1Codec.ColumnInfoCollection)(object)columns).IsKeyAt(index)) {
									columnName = ((global::Asn1Codec.ColumnInfoCollection)(object)columns).ColumnNameAt(index);
									items = ((global::Asn1Codec.ResultSetWrapper)session).GetItems();
									if (items is global::Asn1Codec.TypedList<MelmeTro.MIRORELItem> && (items as global::Asn1Codec.TypedList<MelmeTro.MIRORELItem>).GetCount() > 0 && (object)columnName as string != null) {
										// The value always comes from item 0, looked up by
										// GetPathPart of the column name.
										return (items as global::Asn1Codec.TypedList<MelmeTro.MIRORELItem>).Get(0).GetAttr(MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)(object)columnName, 957, 906));
									}
								}
							}
						} catch (System.Exception) {
						}
					}
				}
			}
		}
		return null;
	}
}
}
