/*
 * Answers "true" or "false" for whether param[0] appears among the parameter names the OData
 * parser extracts from $filter; an empty filter or any parse failure raises MIRORELException
 * instead.
 */
using EvdeFen;
using EvdeFen.OData;
using Asn1Codec;
using MelmeTro;
using System;

namespace MelmeTro.Formatters {
    public partial class odataFilterHasColumn : SingleValueNotNullFormatter, MIRORELFormatter {
        public string Info() {
            string fmt = "<mirorel:info title='odataFilterHasColumn' desc='Check the filter does contains the column'><input name='ColumnName' desc='The column name' req=true /><output desc='return a boolean value'/></mirorel:info>";
            return fmt;
        }

        public override string Format(string filter, string[] param) {
            string result;
            if (StringUtil.aR(filter)) throw new MIRORELException("odataFilterHasColumn", "$filter can not be empty.");
            try {
                ODataParser parser = ODataParser.ParseSelect(null, null, null, filter, null, null, null, null, null);
                // Membership is tested on ParameterNames, not on the criteria tree, and the result
                // is the literal text "true".
                if (parser != null && parser.ParameterNames != null && parser.ParameterNames.Contains(param[0])) {
                    result = "true";
                    return result;
                }
            } catch (Exception ex) { throw new MIRORELException("odataFilterHasColumn", MimeCodecException.GetExceptionText(ex)); }
            // Also reached when the parser or its name list is null.
            result = "false";
            return result;
        }
    }
}
