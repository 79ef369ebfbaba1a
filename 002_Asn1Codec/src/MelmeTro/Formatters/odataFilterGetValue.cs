/*
 * Returns, as a string, the value the OData parser bound to the name in param[0] for the given
 * $filter, or null when the name is absent or there is no value list. Parse and lookup failures
 * are rethrown as MIRORELException.
 */
using EvdeFen;
using EvdeFen.OData;
using Asn1Codec;
using MelmeTro;
using System;

namespace MelmeTro.Formatters {
    public class odataFilterGetValue : SingleValueNotNullFormatter, MIRORELFormatter {
        public string Info() {
            string fmt = "<mirorel:info title='odataFilterGetValue' desc='Get value of the column in the odata filter.'><input name='ColumnName' desc='The column name' req=true /><output desc='Value of the column in the odata filter'/></mirorel:info>";
            return fmt;
        }

        public override string Format(string filter, string[] param) {
            string value;
            if (StringUtil.aR(filter)) throw new MIRORELException("odataFilterGetValue", "$filter can not be empty.");
            try {
                ODataParser parser = ODataParser.ParseSelect(null, null, null, filter, null, null, null, null, null);
                if (parser != null && parser.ParameterNames != null
                    && parser.ParameterNames.Contains(param[0])) {
                    // IndexOf gives the first matching position, and ReadAt relies on
                    // ParameterValues being aligned index for index with ParameterNames.
                    int index = parser.ParameterNames.IndexOf(param[0]);
                    if (parser.ParameterValues != null) {
                        value = Convert.ToString(parser.ParameterValues.ReadAt(index));
                        return value;
                    }
                }
            } catch (Exception ex) { throw new MIRORELException("odataFilterGetValue", MimeCodecException.GetExceptionText(ex)); }
            return null;
        }
    }
}
