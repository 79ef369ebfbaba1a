namespace Asn1Codec {

    internal sealed partial class HtmlResponseWriter {
        /// <summary>The OData version the values are formatted for.</summary>
        private double scale { get { return this.ODataVersion; } }
    }
}
