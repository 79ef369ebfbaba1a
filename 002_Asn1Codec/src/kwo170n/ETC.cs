using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace kwo170n
{
	/// <summary>
	/// Class to provide the functionality for the MelmeTro.String.Contains() 
	/// syntax provided by the evdefen API.
	/// </summary>
	public class ETC : SingleAttributeFormatter, iw
	{
		/// <summary>
		/// Gets the help for this function.
		/// </summary>
		/// <returns></returns>
		public string Iq()
		{
			return "<mirorel:info title='[rss:attr | " + StringTools.FA(this) +"(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></mirorel:info>";
		}
	
		/// <summary>
		/// Executes the function
		/// </summary>
		/// <param name="value">The value for the attribute as determined by the rss syntax.</param>
		/// <param name="parameters">The comma separated parameters within the rss syntax for this function.</param>
		/// <returns></returns>
		public override string lW(string value, string[] parameters)
		{
			string ifContains = "true";
			string ifNotContains = "false";

			// The value to search for is required; the two return values are optional.
			if (parameters.Length < 1)
			{
				throw new ua(StringTools.FA(this), "You must set at least one parameter.");
			}

			if (parameters.Length > 1)
			{
				ifContains = parameters[1];
			}

			if (parameters.Length > 2)
			{
				ifNotContains = parameters[2];
			}

			// IndexOf with one string argument uses a culture-sensitive, case-sensitive
			// comparison.
			return value.IndexOf(parameters[0]) >= 0 ? ifContains : ifNotContains;
		}
	}
}
