using System;
using System.IO;
using System.Web;

using MelmeTro;

namespace MelmeTro.Formatters
{
	/// <summary>
	/// Converts the path represented by the attribute value into a valid URL.
	/// <input  name='encodeslashes' desc='Whether to encode slashes' default='true' />
	/// <output desc='A valid url for the current excecution.'/>
	/// </summary>
	public partial class tourl : MIRORELFormatter
	{
		/// <summary>
		/// Basic infomation about the formatter
		/// </summary>
		public string Info()
		{
			return	 "<mirorel:info title='[rss:attr | tourl([encodeslashes][,host])]' " + 
				"desc='Converts the path represented by the attribute value into a valid URL.'>" +
				"<ns prefix='Path'           name=http://www.melmetro.com/formatters/path />" + 
				"<input name='encodeslashes' desc='Whether to encode slashes' default='true'/>" +
				"<input name='host' desc='The host of the URL.'/>" +
				"<output desc='A valid url for the current excecution.'/></mirorel:info>";
		}
/// <summary>
/// Formats the value/name pair as specified by the input parameter and the inputs of the current call.</summary>
/// <param name="aval">The attribute value(s) to format.</param>
/// <param name="param">The list of parameters to the formatter.</param>
/// <returns>The formatted string.</returns>

		public  string Format(string[] aval, string[] param) 
		{
			string userInfo;
			string tourl_rst, urlbase, http, https, removeConnectionString, protocol, host, port, result;
			string doesConnectionExists;
			string[] parts;
			string tableopcolumns;
			bool encodeSettings;
			if (param != null && param.Length > 0 && !string.IsNullOrEmpty(param[0]))
				encodeSettings = param[0].ToLower() == "true";
			else
				encodeSettings = true;

			if (HttpContext.Current == null)
				throw new MIRORELException(this + "", "The formatter " + this + " can only be called from a web server containing a valid HTTP Context.");
			try
			{
				urlbase = "";
				http = "80";
				https = "443";

				tableopcolumns = "";
				result = "";

				protocol = HttpContext.Current.Request.Url.Scheme;
				port	 = HttpContext.Current.Request.Url.Port.ToString();
				host	 = HttpContext.Current.Request.Url.Host;
				userInfo = HttpContext.Current.Request.Url.UserInfo;
				removeConnectionString = HttpContext.Current.Request.Url.AbsolutePath;
				if ((param != null && param.Length > 1 && !string.IsNullOrEmpty(param[1])))
					host = param[1];

				doesConnectionExists = removeConnectionString.Substring(0, removeConnectionString.LastIndexOf('/') + 1);
				urlbase = protocol + "://";

				if (!string.IsNullOrEmpty(userInfo))
					urlbase += userInfo + "@";

				urlbase += host;
				if (port != http && port != https)
					urlbase += ":" + port;

				if (aval == null || aval.Length == 0 || aval[0] == null)
				{
					result = urlbase + doesConnectionExists;
				}
				else
				{
					tableopcolumns = aval[0];

					if (tableopcolumns.StartsWith("~"))
					{
						urlbase += HttpContext.Current.Request.ApplicationPath;
						if (!urlbase.EndsWith("/"))
							urlbase += "/";
						tableopcolumns = tableopcolumns.Replace("~/", "");
					}
					else
					{
						if (tableopcolumns.StartsWith("/"))
							tableopcolumns = tableopcolumns.Substring(1);
						urlbase += doesConnectionExists;
					}

					parts = tableopcolumns.Split('?');
					result = urlbase;
					if (!encodeSettings)
					{
						for (int i = 0; i < parts[0].Length; i++)
						{
							if(parts[0][i] != '/')
								result += HttpUtility.UrlEncode(Convert.ToString(parts[0][i]));
							else
								result += parts[0][i];
						}
							
					}
					else
					{
						result += HttpUtility.UrlEncode(parts[0]);
					}

					if (parts.Length > 1)
						result = result + "?" + parts[1];
				}

				tourl_rst = result;
			}
			catch(Exception)
			{
				throw new MIRORELException(this + "", "The formatter " + this + " can only be called from a web server containing a valid HTTP Context.");
			}
			return tourl_rst;
		}
	}
}
