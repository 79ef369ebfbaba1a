/*
 * Exposes parts of a parsed SQL statement as named string properties. The constructor keeps the
 * SqlParser and stores the parameters and schema-only value in a query item state object.
 * GetProperty passes a property name to GetValue. GetValue asks the parser for its statement,
 * compares the name against the key constants in turn with StringUtil.ru, and renders the matching
 * part through a fresh SqlBuilder. GetProperty rethrows any failure there as an MIRORELException,
 * SetProperty changes nothing, and GetPropertyNames reports the eighteen supported keys.
 */
namespace Asn1Codec {
    using EvdeFen.Sql;
    using MelmeTro;
    using System;

    public class SqlQueryItem : SpecialItem {
        
        /// <summary>
        /// These are the names callers pass to GetProperty. GetValue matches against them, and
        /// GetPropertyNames returns the same set.
        /// </summary>
        private static string QueryKey = "Query";
        
        private static string SelectColumnsKey = "SelectColumns";
        
        private static string TableKey = "Table";
        
        private static string IsJoinKey = "Isjoin";
        
        private static string JoinTableKey = "Jointable";
        
        private static string CriteriaKey = "Criteria";
        
        private static string OrderByKey = "Orderby";
        
        private static string GroupByKey = "Groupby";
        
        private static string LimitKey = "Limit";
        
        private static string OffsetKey = "Offset";
        
        private static string InsertSelectKey = "Insertselect";
        
        private static string UpdateSelectKey = "Updateselect";
        
        private static string UpsertSelectKey = "Upsertselect";
        
        private static string DeleteSelectKey = "Deleteselect";
        
        private static string BulkOperationColumnsKey = "Bulkoperationcolumns";
        
        private static string TempTableColumnsKey = "Temptablecolumns";
        
        private static string NullUpdatesKey = "Nullupdates";
        
        private static string IsSchemaOnlyKey = "Isschemaonly";
        
        private SqlParser parser;

        /// <summary>
        /// Y holds the constructor's parameters and B its schema-only value, which the IsSchemaOnly
        /// property reads.
        /// </summary>
        private XCh.QueryItemState state = new XCh.QueryItemState();

        public SqlQueryItem(SqlParser strItem, QueryParameterCollection parameters, int schemaOnly)
                : base() {
            this.parser = strItem;
            this.state.Y = parameters;
            // IsSchemaOnly later reports "True" only when this value is 2; for example, 0 or 1
            // yield "False".
            this.state.B = schemaOnly;
        }
        
        /// <summary>
        /// Any failure while building a value is rethrown as an MIRORELException carrying the original
        /// exception text.
        /// </summary>
        public string GetProperty(string objItem) {
            try {
                return GetValue(objItem);
            }
            catch (Exception e) {
                throw new MIRORELException("ADOQueryItem", MimeCodecException.GetExceptionText(e));
            }
        }
        
        /// <summary>
        /// Writing is not supported: both arguments are ignored and an empty string comes back.
        /// </summary>
        public string SetProperty(string objItem, string strPrefix) {
            return "";
        }
        
        public string[] GetPropertyNames() {
            return new string[] {
                    QueryKey,
                    SelectColumnsKey,
                    TableKey,
                    IsJoinKey,
                    JoinTableKey,
                    CriteriaKey,
                    OrderByKey,
                    GroupByKey,
                    LimitKey,
                    OffsetKey,
                    InsertSelectKey,
                    UpdateSelectKey,
                    UpsertSelectKey,
                    DeleteSelectKey,
                    BulkOperationColumnsKey,
                    TempTableColumnsKey,
                    NullUpdatesKey,
                    IsSchemaOnlyKey};
        }
        
        /// <summary>
        /// Every instance returns the same fixed key.
        /// </summary>
        public string GetConnectionKey() {
            return "_query";
        }
        
        /// <summary>
        /// The result is an empty string in three cases: the parser yields no statement, the name
        /// matches no key, or the statement lacks the part the key needs.
        /// </summary>
        private string GetValue(string strOrigValue) {
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            EvdeFen.Sql.SqlStatement stmt = parser.GetStatement();
            if ((stmt != null)) {
                // Query returns the parser's original text as it was given, instead of rebuilding
                // it through the builder.
                if (StringUtil.ru(QueryKey, strOrigValue)) {
                    if ((parser != null)) {
                        return parser.GetOriginal();
                    }
                }
                else {
                    // SelectColumns, Table and IsJoin are independent checks. A match returns at
                    // once; otherwise matching moves on to the chain below.
                    if (StringUtil.ru(SelectColumnsKey, strOrigValue)) {
                        return builder.BuildColumns(stmt.GetColumns());
                    }
                    if (StringUtil.ru(TableKey, strOrigValue)) {
                        return builder.BuildTable(stmt.GetTable());
                    }
                    if (StringUtil.ru(IsJoinKey, strOrigValue)) {
                        // IsJoin returns the literal "True" or "False", taken from the table's
                        // HasJoin.
                        object sqlTable = stmt.GetTable();
                        return ((SqlTable)(sqlTable)).HasJoin() ? "True" : "False";
                    }
                    // JoinTable renders the joined table only when HasJoin is true and GetJoin is
                    // non-null; otherwise the result is empty. The remaining keys sit in this if's
                    // else branch, so a JoinTable request never reaches them.
                    if (StringUtil.ru(JoinTableKey, strOrigValue)) {
                        object sqlTable = stmt.GetTable();
                        if ((((SqlTable)(sqlTable)).HasJoin() && (((SqlTable)sqlTable).GetJoin() != null))) {
                            return builder.BuildTable(((SqlTable)sqlTable).GetJoin().GetTable());
                        }
                    }
                    else {
                        if (StringUtil.ru(CriteriaKey, strOrigValue)) {
                            return builder.BuildCriteria(stmt.GetCriteria());
                        }
                        // OrderBy and GroupBy apply only to a SqlSelectStatement; for any other
                        // statement type they yield an empty string.
                        if (StringUtil.ru(OrderByKey, strOrigValue)) {
                            if ((stmt is SqlSelectStatement)) {
                                return builder.BuildOrderBy(((SqlSelectStatement)(stmt)).GetOrderBy());
                            }
                        }
                        else {
                            if (StringUtil.ru(GroupByKey, strOrigValue)) {
                                if ((stmt is SqlSelectStatement)) {
                                    return builder.BuildGroupBy(((SqlSelectStatement)(stmt)).GetGroupBy());
                                }
                            }
                            // Limit and Offset need a SqlQueryStatement, and they render its limit
                            // or offset expression through BuildExpr.
                            if (StringUtil.ru(LimitKey, strOrigValue)) {
                                if ((stmt is SqlQueryStatement)) {
                                    return builder.BuildExpr(((SqlQueryStatement)(stmt)).GetLimitExpr());
                                }
                            }
                            else {
                                if (StringUtil.ru(OffsetKey, strOrigValue)) {
                                    if ((stmt is SqlQueryStatement)) {
                                        return builder.BuildExpr(((SqlQueryStatement)(stmt)).GetOffsetExpr());
                                    }
                                }
                                else {
                                    // The four select keys render the whole statement with
                                    // builder.Build. This happens only when the statement is of
                                    // the named kind and carries a select. For example,
                                    // InsertSelect on an insert statement whose GetSelect is null
                                    // returns an empty string, as does InsertSelect on an update
                                    // statement.
                                    if (StringUtil.ru(InsertSelectKey, strOrigValue)) {
                                        if (((stmt is SqlInsertStatement) 
                                                    && (((SqlInsertStatement)(stmt)).GetSelect() != null))) {
                                            return builder.Build(stmt);
                                        }
                                    }
                                    else {
                                        if (StringUtil.ru(UpdateSelectKey, strOrigValue)) {
                                            if (((stmt is SqlUpdateStatement) 
                                                        && (((SqlUpdateStatement)(stmt)).GetSelect() != null))) {
                                                return builder.Build(stmt);
                                            }
                                        }
                                        else {
                                            if (StringUtil.ru(UpsertSelectKey, strOrigValue)) {
                                                if (((stmt is SqlUpsertStatement) 
                                                            && (((SqlUpsertStatement)(stmt)).GetSelect() != null))) {
                                                    return builder.Build(stmt);
                                                }
                                            }
                                            else {
                                                if (StringUtil.ru(DeleteSelectKey, strOrigValue)) {
                                                    if (((stmt is SqlDeleteStatement) 
                                                                && (((SqlDeleteStatement)(stmt)).GetSelect() != null))) {
                                                        return builder.Build(stmt);
                                                    }
                                                }
                                                else {
                                                    // For a statement that carries a select, insert,
                                                    // update and upsert report the statement's own
                                                    // columns. Delete instead reports the columns of its
                                                    // select.
                                                    if (StringUtil.ru(BulkOperationColumnsKey, strOrigValue)) {
                                                        if (((stmt is SqlInsertStatement) 
                                                                    && (((SqlInsertStatement)(stmt)).GetSelect() != null))) {
                                                            return builder.BuildColumns(stmt.GetColumns());
                                                        }
                                                        if (((stmt is SqlUpdateStatement) 
                                                                    && (((SqlUpdateStatement)(stmt)).GetSelect() != null))) {
                                                            return builder.BuildColumns(stmt.GetColumns());
                                                        }
                                                        if (((stmt is SqlUpsertStatement) 
                                                                    && (((SqlUpsertStatement)(stmt)).GetSelect() != null))) {
                                                            return builder.BuildColumns(stmt.GetColumns());
                                                        }
                                                        if (((stmt is SqlDeleteStatement) 
                                                                    && (((SqlDeleteStatement)(stmt)).GetSelect() != null))) {
                                                            return builder.BuildColumns(((SqlDeleteStatement)(stmt)).GetSelect().GetColumns());
                                                        }
                                                    }
                                                    else {
                                                        // TempTableColumns reports the select's columns for
                                                        // all four kinds. For example, an insert with a
                                                        // select yields the select's column list here, where
                                                        // BulkOperationColumns would yield the insert's own
                                                        // columns.
                                                        if (StringUtil.ru(TempTableColumnsKey, strOrigValue)) {
                                                            if (((stmt is SqlInsertStatement) 
                                                                        && (((SqlInsertStatement)(stmt)).GetSelect() != null))) {
                                                                return builder.BuildColumns(((SqlInsertStatement)(stmt)).GetSelect().GetColumns());
                                                            }
                                                            if (((stmt is SqlDeleteStatement) 
                                                                        && (((SqlDeleteStatement)(stmt)).GetSelect() != null))) {
                                                                return builder.BuildColumns(((SqlDeleteStatement)(stmt)).GetSelect().GetColumns());
                                                            }
                                                            if (((stmt is SqlUpdateStatement) 
                                                                        && (((SqlUpdateStatement)(stmt)).GetSelect() != null))) {
                                                                return builder.BuildColumns(((SqlUpdateStatement)(stmt)).GetSelect().GetColumns());
                                                            }
                                                            if (((stmt is SqlUpsertStatement) 
                                                                        && (((SqlUpsertStatement)(stmt)).GetSelect() != null))) {
                                                                return builder.BuildColumns(((SqlUpsertStatement)(stmt)).GetSelect().GetColumns());
                                                            }
                                                        }
                                                        else {
                                                            if (StringUtil.ru(NullUpdatesKey, strOrigValue)) {
                                                                // NullUpdates goes to a new SqlTextBuilder rather
                                                                // than the SqlBuilder used above, and it is built
                                                                // for any statement type without a type check.
                                                                return new SqlTextBuilder().BuildNullUpdateColumns(stmt);
                                                            }
                                                            if (StringUtil.ru(IsSchemaOnlyKey, strOrigValue)) {
                                                                return state.B==2?"True":"False";
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }
    }
}
