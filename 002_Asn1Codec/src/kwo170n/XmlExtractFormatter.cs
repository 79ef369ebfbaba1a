/*
 * Implements XML_EXTRACT as a template function: Wq checks the argument count, shifts the
 * arguments into an options array and returns the formatter's output, and Iq returns fixed help
 * text describing xml, xpath and an optional separator.
 */
namespace kwo170n {
    using System.Security.Policy;

    /// <summary>
    /// XML_EXTRACT: args[0] is the XML and all further arguments are passed to the shared flattenxml formatter as
    /// options.
    /// </summary>
    public class XmlExtractFormatter : TemplateFunctionBase, iw {
        private static MelmeTro.Formatters.flattenxml flattenFormatter = new MelmeTro.Formatters.flattenxml();
        public override string Wq(string[] args) {
            // At least the XML and an XPath are required; the error reports the name FLATTENXML
            // rather than XML_EXTRACT.
            if (args.Length < 2) {
                throw SqlFunctionMessages.f("FLATTENXML", "You must set at least two parameters.", new object[0]);
            }

            // Every argument after the first becomes an option in order, so (xml, "/a/b", ";")
            // gives options ["/a/b", ";"].
            string[] newOptions = new string[args.Length - 1];

            for (int i = 1; i < args.Length; i++) {
                newOptions[i - 1] = args[i];
            }

            // No upper limit is placed on options here, so more than three arguments all reach the
            // formatter.
            return flattenFormatter.Format(args[0], newOptions);
        }

        public string Iq() {
            return @"<mirorel:info title='XML_EXTRACT(xml, xpath [, separator])' desc='Extracts an XML document using the specified XPath to flatten the XML. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='xml' desc='The XML document to extract.' required='true'/><input name='xpath' desc='The XPath used to select the nodes. The nodes selected will be returned in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. If this is not specified, the separator will be a comma.' default=','/><output desc='The result of adding the specified parameter value to the attribute value.' xsi:type='string'/></mirorel:info>";
        }
    }
}
