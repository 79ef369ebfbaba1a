/*
 * Renames column references while a SQL tree is walked: each general column whose normalized name
 * maps to a ColumnInfo2 with a non-empty Name is rebuilt under that name, keeping its value
 * expression.
 */
using System;

using EvdeFen.Sql;

using System.Collections;

namespace Asn1Codec {
    internal sealed class ColumnNameRewriter:EvdeFen.Sql.SqlModifier {
        internal ObjectHashtable columnMap=null;
        public ColumnNameRewriter(ObjectHashtable c) {
            this.columnMap=c;
        }
        protected override SqlColumn Visit(SqlColumn c) {
            bool p;
            SqlColumn n;
            // A null map or a non-general column passes through unchanged.
            p=(this.columnMap==null||!(c is SqlGeneralColumn));
            if(p) {
                n=c;
            } else {
                System.String h;
                h=c.GetColumnName();
                // The same normalized key is used for the lookup and the fetch; a missing key
                // keeps the original column.
                p=!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable,object>(this.columnMap,StringUtil.NormalizeKey(h),78,113);
                if(!p) {
                    ConversionHelper.ColumnInfo2 j;
                    j=(ConversionHelper.ColumnInfo2)this.columnMap.Get(StringUtil.NormalizeKey(h));
                    p=StringUtil.IsNullOrEmpty(j.Name);
                    if(!p) {
                        System.String k;
                        k=j.Name;
                        // In the COLUMNS clause, a column without a value expression keeps its
                        // alias; in any other case the alias is carried over only when the column
                        // has one.
                        p=_clause!=EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.COLUMNS||c.GetValueExpr()!=null;
                        if(!p) {
                            c=(new SqlGeneralColumn(k,c.GetAlias(),c.GetValueExpr()));
                        }else {
                            p=!c.HasAlias();
                            if(!p) {
                                c=(new SqlGeneralColumn(k,c.GetAlias(),c.GetValueExpr()));
                            }else {
                                c=(new SqlGeneralColumn(k,c.GetValueExpr()));
                            }
                        }
                    }
                }
                n=c;
            }
            return n;
        }
    }
}
