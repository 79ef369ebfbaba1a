/*
 * Parses an OData $filter string and returns the operator text of the comparison whose resolved
 * left-hand name matches param[0] under StringUtil.rP. It handles a filter that is a single
 * comparison or a condition with two sides, checking the left side first, and returns null when no
 * comparison matches. An empty filter is rejected up front, and any failure during parsing or
 * lookup is rethrown as MIRORELException.
 */
using EvdeFen;
using EvdeFen.OData;
using Asn1Codec;
using MelmeTro;
using MelmeTro.help.odata;
using System;
using System.Net.Sockets;

namespace MelmeTro.Formatters {
    public class odataFilterGetOperator : SingleValueNotNullFormatter, MIRORELFormatter {
        public string Info() {
            string fmt = "<mirorel:info title='odataFilterGetOperator' desc='Get operator of the column in the odata filter.'><input name='ColumnName' desc='The column name' req=true /><output desc='the operator of the column in the odata filter'/></mirorel:info>";
            return fmt;
        }

        public override string Format(string filter, string[] param) {
            string result;
            if (StringUtil.aR(filter)) throw new MIRORELException("ODataFilterGetOperator", "$filter can not be empty.");
            try {
                ODataParser parser = ODataParser.ParseSelect(null,
                    null, null, filter, null, null, null, null, null);
                if (parser != null) {
                    EvdeFen.Sql.SqlConditionNode criteria = parser.Statement.GetCriteria();
                    // Only one level is examined: a side that is itself a condition fails the "as
                    // SqlCriteria" cast and is skipped. For "Name eq 'x' and Age gt 3" with
                    // param[0] "Age", the left side does not match, so the right side's operator
                    // is returned.
                    if (criteria is EvdeFen.Sql.SqlCondition) {
                        EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)criteria;
                        EvdeFen.Sql.SqlCriteria left = condition.GetLeft() as EvdeFen.Sql.SqlCriteria;
                        EvdeFen.Sql.SqlCriteria right = condition.GetRight() as EvdeFen.Sql.SqlCriteria;
                        if (left != null && StringUtil.rP(left.GetResolvedLeftName(), param[0])) {
                            result = left.GetOperatorAsString();
                            return result;
                        } else if (right != null && StringUtil.rP(right.GetResolvedLeftName(), param[0])) {
                            result = right.GetOperatorAsString();
                            return result;
                        }
                    } else if (criteria is EvdeFen.Sql.SqlCriteria) {
                        if (StringUtil.rP(((EvdeFen.Sql.SqlCriteria)criteria).GetResolvedLeftName(), param[0])) {
                            result = ((EvdeFen.Sql.SqlCriteria)criteria).GetOperatorAsString();
                            return result;
                        }
                    }
                }
            } catch (Exception ex) { throw new MIRORELException("ODataFilterGetOperator", MimeCodecException.GetExceptionText(ex)); }
            return null;
        }
    }
}
