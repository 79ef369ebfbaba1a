/*
 * Declares a subclass that adds nothing to the SplitTokenFormatter behaviour it inherits.
 */
using SqlFunctions;

namespace SqlFunctions {

	internal class EmptyFormatterD : SplitTokenFormatter{
	}
}
