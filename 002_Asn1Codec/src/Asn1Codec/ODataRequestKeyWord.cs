/*
 * Records request details on the context's current item: an optional wsdl switch, the request text
 * and host address, the posted body chosen by Content-Type, a link rebuilt from server variables,
 * and each request key starting with '$' under an "odata:" name. Results reach the caller only
 * through these entries, since the method always returns null.
 */
using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed class ODataRequestKeyWord
	{
		public FeedElement AddODataLinks(RequestContext c, HttpRequestWrapper d, bool e)
		{
			string variable = d.GetRequestText();
			string variable1 = d.GetUserHostAddress();
			FeedElement data = c.PeekItem();
			// The wsdl branch needs e to be true and the call on the current result item to return
			// non-null; it nulls "@wsdl" on _input, sets odata:wsdl to "true" and empties the
			// output format.
			bool flag = (!e ? false : !(c.PeekResultItem().Y("") == null));
			if (flag)
			{
				c.FindItem("_input").AG("@wsdl", (string)null);
				data.AG("odata:wsdl", "true");
				c.output.Format = "";
			}
			data.AG("odata:path", Utilities2.ToStringOrEmpty(variable));
			data.AG("odata:query", Utilities2.ToStringOrEmpty(variable1));
			object context = ContextHolder.J();
			// Body and link are recorded only when the object from ContextHolder is a WebContext
			// with a non-null request; an IOException inside that block skips the entries after
			// it.
			flag = (!(context is WebContext) ? false : !((context as WebContext).GetRequest() == null));
			if (flag)
			{
				string variable2 = (context as WebContext).GetRequest().GetHeader("Content-Type");
				try
				{
					flag = !(variable2 == null);
					if (flag)
					{
						// An Atom Content-Type stores a non-empty body under both odata:postdata
						// and atom:postdata, a JSON one under json:postdata; any other or missing
						// type reads no body.
						flag = !DsaSubjectKey.ContainsText<string, string>(variable2, ODataRequestKeyWord.AtomContentType, 784, 887);
						if (!flag)
						{
							string variable3 = (context as WebContext).GetRequest().ReadBodyText();
							flag = !Utilities2.IsEmpty(variable3);
							if (flag)
							{
								data.An("odata:postdata", variable3);
								data.An("atom:postdata", variable3);
							}
						}
						else
						{
							flag = !DsaSubjectKey.ContainsText<string, string>(variable2, ODataRequestKeyWord.JsonContentType, 600, 575);
							if (!flag)
							{
								string variable4 = (context as WebContext).GetRequest().ReadBodyText();
								flag = !Utilities2.IsEmpty(variable4);
								if (flag)
								{
									data.An("json:postdata", variable4);
								}
							}
						}
					}
					string obj = "http";
					bool flag1 = MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>((context as WebContext).GetRequest().GetServerVariable("HTTPS"), 885, 834), "on", 531, 622);
					flag = !flag1;
					if (!flag)
					{
						obj = "https";
					}
					string variable5 = ParameterHandlerBase.ConcatStrings<string, string, string, string>(obj, "://", (context as WebContext).GetRequest().GetServerVariable("HTTP_HOST"), (context as WebContext).GetRequest().GetRequestUri(), '\u00BC', 149);
					string convertible1 = (context as WebContext).GetRequest().GetUserHostAddress();
					flag = !Utilities2.IsEmpty(convertible1);
					if (flag)
					{
						variable5 = MessageFormatter.y<string, string, string>(variable5, "?", convertible1, '\u016B', 327);
					}
					data.An("odata:link", variable5);
				}
				catch (IOException)
				{
				}
			}
			string[] variable7 = d.GetAllKeys();
			for (int i = 0; i < variable7.Length; i++)
			{
				string variable8 = variable7[i];
				// Only non-empty keys whose first character is '$' are copied, the '$' replaced by
				// "odata:" ("$top" becomes "odata:top"), with the first-plain, rest-with-"#" value
				// scheme.
				flag = !Utilities2.IsEmpty(variable8) && ColumnVisitor.ReadCharAt<string>(variable8, 0, '\u018E', '\u01E1') == '$';
				if (!flag)
				{
					continue;
				}
				string[] variable9 = d.GetValues(variable8);
				string variable10 = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("odata:", ByteConverter.SubstringFrom(variable8, 1), 79, 'v');
				flag = !(variable9.Length == 0);
				if (!flag)
				{
					data.nZ(variable10, "");
				}
				else
				{
					for (int j = 0; j < variable9.Length; j++)
					{
						flag = !(j == 0);
						if (!flag)
						{
							data.nZ(variable10, variable9[j]);
						}
						else
						{
							data.nZ(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(variable10, "#", 488, '\u01D1'), variable9[j]);
						}
					}
				}
			}
			return null;
		}

		public ODataRequestKeyWord()
		{
		}

		private static string AtomContentType = "application/atom+xml";

		private static string JsonContentType = "application/json";
	}
}
