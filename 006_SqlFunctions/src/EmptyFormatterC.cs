/*
 * Declares a subclass that adds nothing to the RootDirectoryFormatter behaviour it inherits.
 */
using SqlFunctions;

namespace SqlFunctions {
	internal class EmptyFormatterC : RootDirectoryFormatter {
	}
}
