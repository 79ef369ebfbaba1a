namespace SqlFunctions
{

	// <summary>
	// @returns the absolute path for the specified path
	// </summary>
	internal class AbsolutePathAlias : AbsolutePathFormatter {

		/// <summary>
		/// The alias has no behaviour of its own; the name alone maps to AbsolutePathFormatter.
		/// </summary>
		public AbsolutePathAlias() :base() { }
	}
}
