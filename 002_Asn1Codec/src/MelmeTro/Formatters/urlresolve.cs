using System;
using System.Web;
using System.Web.UI;

namespace MelmeTro.Formatters
{
	/// <summary>
	/// Makes a relative path relative to the application root.
	/// <output desc='Relative file path.'/>
	/// </summary>
	public class urlresolve : SingleValueNotNullFormatter, MIRORELFormatter
	{
		public string Info()
		{
			return	 "<mirorel:info title='[rss:attr | urlresolve()]' " + 
					"desc='Makes a relative path relative to the application root.'>" +
					"<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />" +
					"<output desc='Relative file path.'/></mirorel:info>";
		}

		public override string Format(string aval, string[] param) 
		{
			Control control;
			string urlresolve_rst;
			if (string.IsNullOrEmpty(aval) || aval.StartsWith("/"))
			{
				aval = "~" + aval;
				urlresolve_rst = aval;
			}
			else
			{
				control = new Control();
				urlresolve_rst = control.ResolveUrl(aval);
			}

			return urlresolve_rst;
		}
	}
}
