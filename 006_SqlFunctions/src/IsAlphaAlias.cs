namespace SqlFunctions
{

	// <summary>
	// Returns true if the attribute value is completely alphabetic (with at least one character), false otherwise.
	// @param The optional value returned if the attribute value is alphabetic.
	// @param The optional value returned if the attribute value is not alphabetic.
	// @returns The string true/false or ifalpha/ifnotalpha as described.
	// </summary>
	internal class IsAlphaAlias : IsAlphaFormatter {

		/// <summary>
		/// This alias only renames IsAlphaFormatter. The empty-input rule and the letter test are
		/// inherited unchanged.
		/// </summary>
		public IsAlphaAlias() : base() { }
	}
}
