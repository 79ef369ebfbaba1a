/*
 * Implements the XML_EXTRACT function: Evaluate takes the XML text as the first argument, copies
 * every remaining argument, the XPath and an optional separator, into an options array in the same
 * order, and passes both to a shared XPathFlattenFormatter; Info returns the XML metadata.
 */
namespace SqlFunctions {
	
	
	/// <summary>
	/// Flattens an XML document based on the supplied xpath and delimiter.
	/// </summary>
	internal class XmlExtractFunction : FunctionBase, RssFormatterBase {
		
		/// <summary>
		/// Static, so all instances and calls share one flattener.
		/// </summary>
		private static XPathFlattenFormatter flattener = new XPathFlattenFormatter();
		
		public string Info() {
			string info = "<mirorel:info title=\'XML_EXTRACT(xml, xpath [, separator])\' desc=\'Extracts an XML documen" +
				"t using the specified XPath to flatten the XML. A comma is used to separate the" +
				" outputs by default, but this can be changed by specifying the third paramete" +
				"r.\'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input" +
				" name=\'xml\' desc=\'The XML document to extract.\' required=\'true\'/><input name=\'xpath\' desc=\'Th" +
				"e XPath used to select the nodes. The nodes selected will be returned in a tok" +
				"en-separated list.\' required=\'true\'/><input name=\'separator\' desc=\'The optional token use" +
				"d to separate the items in the flattened response. If this is not specified, th" +
				"e separator will be a comma.\' default=\',\'/><output desc=\'The result of adding the specifie" +
				"d parameter value to the attribute value.\' xsi:type=\'string\'/></mirorel:info>";
			return info;
		}
		
		public override string Evaluate(string[] args) {
			// At least the XML and the XPath are required; more than three arguments are still
			// forwarded.
			bool valid = (args.Length >= 2);
			if (!valid) {
				throw ErrorMessages2.CreateException("FLATTENXML", "You must set at least two parameters.", new object[0]);
			}
			// Options are the arguments shifted left by one, e.g. args [xml, "//item", ";"] give
			// options ["//item", ";"].
			string[] options = new string[(args.Length - 1)];
			for (int i = 1; (i < args.Length); i = (i + 1)) {
				options[(i - 1)] = args[i];
			}
			string result = flattener.Evaluate(args[0], options);
			return result;
		}
	}
}
