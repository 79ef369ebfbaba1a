namespace SqlFunctions
{
	// <summary>
	// Returns true if the attribute value is completely numeric, false otherwise.
	// @param The optional value returned if the attribute value is numeric.
	// @param The optional value returned if the attribute value is not numeric.
	// @returns The string true/false or ifnum/ifnotnum as described.
	// </summary>
	internal class IsDigitAlias : IsDigitFormatter {

		/// <summary>
		/// This alias only renames IsDigitFormatter. Empty input still returns ifnotnum.
		/// </summary>
		public IsDigitAlias() : base() { }
	}
}
