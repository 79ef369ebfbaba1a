namespace SqlFunctions
{
	// <summary>
	// Returns true if all the characters in the Attr are alphanumeric (at least one character is required), false otherwise.
	// @param The optional value returned if the attribute value contains only alphabetic or numeric characters.
	// @param The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.
	// @returns The string true/false or ifalphanum/ifnotalphanum as described.
	// </summary>
	internal class IsAlphaNumAlias : IsAlphaNumFormatter {

		/// <summary>
		/// This alias only renames IsAlphaNumFormatter, so the result is the same as calling it
		/// directly.
		/// </summary>
		public IsAlphaNumAlias() : base() { }
	}
}
