/*
 * Parses the attribute value as XML and evaluates the XPath from the first parameter against the
 * root element. It joins the inner XML of each selected node with a separator, which defaults to
 * "," or comes from the second parameter. Matches go into a TokenList, which is wrapped in a
 * second TokenList and handed to ListOps.Join. Load and XPath errors become a ConnectorException
 * whose message includes the XPath.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Net.Mail;
using System.Security.Permissions;
using System.Security.Principal; 
using MelmeTro;
using execmodel;

 namespace  WelviVel.Formatters { 
	public class XPathFlattenFormatter : EvdeFen.Internal.formatters.core. BaseListFormatter, EvdeFen.Internal.formatters.core.IFormatterMetadata { 
		public string GetInfo()
		{
			// Function definition 
			object info = "<mirorel:info title='[rss:attr | " + this.Name + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></mirorel:info>";
			return (string)info;
		} 

		 // Transformation 
		 public override string Apply(string Attr, string[] parameters){ 
			// Value transformation and return 
			object ret;
			ArrayList list = new TokenList();
			string separator = ",";
			// When the attribute is null or no XPath is given, list stays empty and only the join
			// below runs.
			if (!(MelmeTro.FunctionOps.StringOps.IsNull(Attr)) && parameters.Length > 0) {
				if (parameters.Length > 1) {
					separator = parameters[1];
				}
				try {
					System.Xml.XmlDocument xmlobj = new System.Xml.XmlDocument();
					// LoadXml throws XmlException on malformed input, and the catch below converts
					// that exception.
					xmlobj.LoadXml(Attr);
					// The XPath is evaluated relative to the root element, skipping any XML
					// declaration or comment that precedes it.
					System.Xml.XmlNode node = xmlobj.DocumentElement;
					// A relative XPath such as "item/name" resolves from the root element, while
					// one starting with "/" resolves from the document.
					System.Xml.XmlNodeList nl = node.SelectNodes(((string)(parameters[0])));

					foreach (System.Xml.XmlNode n in nl) {
						// InnerXml keeps child markup, so a node <name><b>x</b></name> contributes
						// "<b>x</b>" rather than plain text.
						list.Add(n.InnerXml);
					}

				} catch (Exception e) {
					// The XPath is appended so the message shows which expression failed.
					throw new MelmeTro.ConnectorCore.ConnectorException(e.Message + " For xpath = " + parameters[0]);
				}
			}

			TokenList tokens3 = new TokenList();
			// The match list is added as a single element of tokens3, and that outer list is what
			// Join receives with the separator.
			tokens3.Add(((TokenList)list));
			string listString  = MelmeTro.FunctionOps.ListOps.Join(((TokenList)tokens3), separator, false);
		
			ret  = ( listString );
			return System.Convert.ToString(ret);
		} 
	  } 

}
