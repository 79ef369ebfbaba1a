using System;
namespace SqlFunctions
{
	// <summary>
	// Converts a valid file time to the specified format.
	// @attr fromfiletime
	// @param The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.
	// @returns The filetime converted to a valid datetime string.
	// </summary>
	internal class FileTimeFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'>" +
				"<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
				"<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' />" +
				"<output desc='The filetime converted to a valid datetime string.'/>" +
				"</mirorel:info>"; }

		/// <summary>
		/// Only the first argument is read as the output format; extra arguments are ignored. A
		/// missing argument passes null to Format.
		/// </summary>
		public override string Format(string value, string[] args) {
			try	{
				// The second argument is the fallback DateValue taken from the current moment for
				// ParseConfigValue.
				DateValue date = Utilities.ParseConfigValue(value, DateValue.CreateNow());
				return date.Format(args != null && args.Length > 0 ? args[0] : null);
			} catch(System.Exception ex) {
				// Any failure in parsing or formatting is rethrown as a NamedException tagged with
				// this formatter's type name.
				throw new NamedException(Utilities.GetTypeName(this), Utilities.GetMessage(ex));
			}
		}
	}
}
