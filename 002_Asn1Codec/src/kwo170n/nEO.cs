/*
 * Copies request details into the feed element from requestInfo.bb(): the path and query, a wsdl
 * flag, a post body chosen by content type, a rebuilt request link, and each '$' query parameter
 * under an "odata:" key.
 */
#pragma warning disable 1591
namespace kwo170n
{
	internal sealed class nEO
	{
		public IFeedElement f(nnH requestInfo, nki request, bool other)
		{
			object odatapath = request.YA();
			System.Collections.Generic.IEnumerable<char> query = request.Yl();
			var odatainfo = (IFeedElement)requestInfo.bb();
			// Only when other is true and S("") gives null: the "@wsdl" entry under "_input" is
			// set to null, "odata:wsdl" becomes "true" and cty.E is cleared.
			if (other && requestInfo.bA().S("") == null)
			{
				requestInfo.yx("_input").xo("@wsdl", (string)null);
				odatainfo.xo("odata:wsdl", "true");
				requestInfo.cty.E = "";
			}
			odatainfo.xo("odata:path", CO.Fb(odatapath as string));
			odatainfo.xo("odata:query", CO.Fb(query as string));
			var data = (nkC)nFg.y();
			// The post body and the link are added only when nFg.y() yields an nkC whose Re() is
			// non-null.
			if (data?.Re() != null)
			{
				var contenttype = data.Re().Rb("Content-Type") as string;
				try
				{
					if (contenttype != null)
					{
						// StartsWith allows parameters after the media type, so "application/json;
						// charset=utf-8" still takes the JSON branch.
						if (contenttype.StartsWith(AtomContentType))
						{
							var postdata = data.Re().Rh() as string;
							if (!CO.m(postdata))
							{
								odatainfo.xq("odata:postdata", postdata);//put the optional arbitrary data aside for atom providers
								odatainfo.xq("atom:postdata", postdata);//put the optional arbitrary data aside for atom providers
							}
						}
						else if (contenttype.StartsWith(JsonContentType))
						{
							var postdata = data.Re().Rh() as string;
							if (!CO.m(postdata))
							{
								odatainfo.xq("json:postdata", postdata);//put the optional arbitrary data aside for json providers
							}
						}
					}
					bool isHttps = string.Equals((data.Re().Rs("HTTPS") as string)?.ToLower(), "on");
					string postdataurl = (isHttps ? "https" : "http") + "://" + data.Re().Rs("HTTP_HOST") + data.Re().Ro();
					var queryString = data.Re().Yl() as string;
					if (!CO.m(queryString))
					{
						postdataurl = postdataurl + "?" + queryString;
					}
					odatainfo.xq("odata:link", postdataurl);//put the uri in 
				}                
				catch (System.IO.IOException)
				{

				}
			}
			foreach (var nextKey in (string[])request.Rz())
			{
				// Only keys starting with '$' are copied, and the '$' becomes "odata:", so "$top"
				// is stored as "odata:top".
				if (string.IsNullOrEmpty(nextKey) || nextKey[0] != '$')
				{
					continue;
				}
				var values = request.RM(nextKey) as string[];
				var newkey = "odata:" + nextKey.Substring(1);
				// A key with no values still gets an empty entry. The first value goes under the
				// key and each later one under key + "#": "$orderby" with a and b gives
				// "odata:orderby"=a and "odata:orderby#"=b.
				if (values.Length == 0)
				{
					odatainfo.xn(newkey, "");
				}
				else
					for (int index = 0; index < values.Length; index++)
					{
						if (index == 0)
						{
							odatainfo.xn(newkey, values[index]);
						}
						else
						{
							odatainfo.xn(newkey + "#", values[index]);
						}
					}
			}
			return null as IFeedElement;
		}

		public nEO()
		{
		}

		private static string AtomContentType = "application/atom+xml";

		private static string JsonContentType = "application/json";
	}
}
#pragma warning restore 1591
