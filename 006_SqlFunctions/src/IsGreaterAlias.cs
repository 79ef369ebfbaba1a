namespace SqlFunctions
{

	// <summary>
	// Returns true if attr value is greater than param value, false otherwise.
	// @param The numeric value to compare with the attribute value.
	// @param The optional value returned if the attribute value is greater than the parameter value.
	// @param The optional value returned if the attribute value is not greater than the parameter value.
	// @returns The string true/false or ifgreater/ifnotgreater as described.
	// </summary>
	internal class IsGreaterAlias : IsGreaterFormatter {

		/// <summary>
		/// This alias only renames IsGreaterFormatter. The limit, the defaults and the strict
		/// comparison are all inherited unchanged.
		/// </summary>
		public IsGreaterAlias() : base() { }
	}
}
