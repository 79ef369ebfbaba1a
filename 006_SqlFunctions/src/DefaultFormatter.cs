/*
 * Exposes EqualsFormatter's behaviour unchanged under another type name.
 */
namespace SqlFunctions
{
	internal class DefaultFormatter : EqualsFormatter {
		public DefaultFormatter() : base() { }
	}
}
