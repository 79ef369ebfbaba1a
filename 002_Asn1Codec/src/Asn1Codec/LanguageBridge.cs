using System;
using System.Runtime.InteropServices;
using MelmeTro;

namespace Asn1Codec
{

	internal sealed partial class LanguageBridge : MIRORELLanguageService
	{
		private RequestContext requestContext = null;

		public LanguageBridge(RequestContext c)
		{
			this.requestContext = c;
		}

		public void Write(string c)
		{
			if (this.requestContext.GetBuffer() != null)
			{
				this.requestContext.GetBuffer().u(PemEncodingHelper.EncodeDefault(c));
				this.requestContext.GetBuffer().X();
			}
		}

		public MIRORELItem GetItem(string c)
		{

			MIRORELItem result = null;
			object expr_10 = this.requestContext.LookupItem(c);
			if ((FeedElement)expr_10 != null)
			{
				AttributeItem item = new AttributeItem(expr_10 as FeedElement);

				item.SetWritable(true);
				result = ((object)item) as MIRORELItem;
			}

			return result;
		}

		public string Format(string c, string[] d, string[] e)
		{
			IConvertible result = "";
			object result7 = this.requestContext.GetFormatter(c);
			if (result7 as MIRORELFormatter != null)
			{
				result = ((MIRORELFormatter)result7).Format(d, e);
			}
			return (string)(object)result;
		}

		public string Format(string c, MIRORELItem d, string[] e)
		{
			object result = "";
			object result7 = this.requestContext.GetItemFormatter(c);
			if (result7 as MIRORELItemFormatter != null)
			{
				result = ((MIRORELItemFormatter)result7).FormatItem(d, e);
			}
			return (string)result;
		}

		public string Format(string c, string d, string[] e)
		{
			this.requestContext.GetFeedFormatter(c);
			throw new MIRORELException("Not_Implemented", "The formatting for a feed has not yet been implemented in the language service.");
		}

		public void SetItem(string c, MIRORELItem d)
		{
			object result7 = ((AttributeItem)((object)d)).GetNode();
			object result7_2 = this.requestContext.CreateNamedItem(c);
			((FeedElement)result7_2).yk(result7 as FeedElement);
		}

		public void MirorelImport(string c, string d, string e)
		{
			object result7 = this.requestContext.GetWriter();
			((ProxySettings)result7).AddImport(c, d, e);
		}

		internal sealed class ServiceHolder
		{
			internal EcPoint Provider;
		}
	}
}
