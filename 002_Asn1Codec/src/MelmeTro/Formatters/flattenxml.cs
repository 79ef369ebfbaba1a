/*
 * Loads an XML string, runs the XPath from the first parameter against the document root, collects
 * one entry per selected node and joins them with a separator that defaults to a comma. Info
 * returns the descriptor markup. Load and XPath errors are rethrown as a LocalizedException naming
 * the XPath.
 */
using System;
using System.Xml;
using System.Data.Common;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using MelmeTro.ApiserverOps;
using EvdeFen.Functions;
using Asn1Codec;

namespace MelmeTro.Formatters
{
    public partial class flattenxml : SingleValueFormatter, MIRORELFormatter
    {

        public string Info()
        {
			return "<mirorel:info title='[rss:attr | " + this.FormatID() + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></mirorel:info>";
        }

        public override string Format(string xmlinput, string[] param)
        {
			ArrayList results = new ArrayList();
            string separator = ",";
            
            // With empty input or no parameters nothing is parsed, and the empty results list
            // still goes through the join below. Example: param {"//a", "|"} selects every a
            // element and joins with |.
            if (!string.IsNullOrEmpty(xmlinput) && param.Length > 0)
            {
                if (param.Length > 1) { separator = param[1]; } // option for separator
                try
                {
                    XmlDocument xd = new XmlDocument();
                    xd.LoadXml(xmlinput);
                    // SelectSingleNode("/") yields the document root, so param[0] is evaluated
                    // relative to it.
                    XmlNode xn = xd.SelectSingleNode("/");
                    XmlNodeList nl = xn.SelectNodes(param[0]);
                    foreach (XmlNode n in nl)
                    {
                        // for each selected node, get the string value of that node
                        SIGN.AddToList<ArrayList, object>(results, Publish.ReadInnerText<XmlNode>(n, 0, 0), 0, 0);
                    }
                }
                catch (Exception e) { throw new LocalizedException(e.Message + " For xpath = " + param[0]); }
            }

            // join all the outputs and return the result
            ArrayList combinedArrays = new ArrayList();
            // The results list is nested inside another list, and that outer list is what
            // SIGN.Join receives along with the separator.
            combinedArrays.Add(results);
            string output = SIGN.Join(combinedArrays, separator);
            return output;
		}

    }
}
