namespace kwo170n
{
	/// <summary>
	/// Class to provide the functionality for the MelmeTro.Date.Now() 
	/// syntax provided by the evdefen API.
	/// </summary>
	public class ETu : ExistingAttributeFormatter, iw
	{
		/// <summary>
		/// Gets the help output for this function.
		/// </summary>
		public string Iq()
		{
			return "<mirorel:info title='[rss:attr | " + (StringTools.FA(this)).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.vendor.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></mirorel:info>";
		}
		
		/// <summary>
		/// Formats the current date according to the format specifier provided.
		/// </summary>
		/// <param name="value">The value for the attribute as determined by the rss syntax.</param>
		/// <param name="parameters">The comma separated parameters within the rss syntax for this function.</param>
		/// <returns>The current date formatted as desired.</returns>
		public override string lW(string value, string[] parameters)
		{
			// With no parameters a null format is passed on to the formatter.
			return Asn1Codec.DateValue.CreateDefault().FormatPattern(parameters != null && parameters.Length > 0 ? parameters[0] : null);
		}
	}
	
}
namespace kwo170n
{
	/// <summary>
	/// Inherits the whole date function unchanged.
	/// </summary>
	public class ETZ : ETu
	{
	}
}
