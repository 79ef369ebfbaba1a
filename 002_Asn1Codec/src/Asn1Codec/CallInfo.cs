/*
 * Holds the action, namespace, operation, payload and header strings of one call. Each field
 * starts as an empty string rather than null.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Asn1Codec
{
	internal sealed class CallInfo
	{
		public string Action = "";
		public string Namespace = "";
		public string Operation = "";
		public string Payload = "";
		public string Header = "";
    }
}
