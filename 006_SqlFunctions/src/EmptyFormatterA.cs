/*
 * Declares two subclasses that add nothing to the RegexMatchFormatter behaviour they inherit.
 */
using SqlFunctions;

namespace SqlFunctions {
	#region Globals

	internal class EmptyFormatterA : RegexMatchFormatter {
	}

	internal class EmptyFormatterB : RegexMatchFormatter {
	}
	#endregion
}
