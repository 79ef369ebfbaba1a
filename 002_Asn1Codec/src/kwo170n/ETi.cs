using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace kwo170n
{
	/// <summary>
	/// Class to provide the functionality for the MelmeTro.String.IndexOf() 
	/// syntax provided by the evdefen API.
	/// </summary>
	public class ETi : SingleAttributeFormatter, iw
	{
		/// <summary>
		/// Gets the help output for this function.
		/// </summary>
		public string Iq()
		{
			return "<mirorel:info title='[rss:attr | " + StringTools.FA(this) +"(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></mirorel:info>";
		}

		/// <summary>
		/// Executes the function.
		/// </summary>
		/// <param name="value">The value for the attribute as determined by the rss syntax.</param>
		/// <param name="parameters">The comma separated parameters within the rss syntax for this function.</param>
		/// <returns>The first index where the parameter string was found.</returns>
		public override string lW(string value, string[] parameters)
		{
			if (parameters.Length < 1)
			{
				throw new ua(StringTools.FA(this), "You must set at least one parameter.");
			}

			// A missing start index counts as 0.
			int startIndex = parameters.Length > 1 ? StringTools.FK(parameters[1], 0) : 0;
			// The start index is clamped between 0 and the value length minus one, so for "abc" a
			// start of 9 becomes 2.
			startIndex = MathMinProxy.j(startIndex, aR.h<string>(value, '\u0358', '\u033D') - 1, 418, 464);
			startIndex = System.Math.Max(startIndex, 0);

			// Not finding the substring gives "-1".
			return StringTools.KZ(value.IndexOf(parameters[0], startIndex));
		}
	}
}
