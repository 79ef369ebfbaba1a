namespace SqlFunctions {
	internal partial class ValueConverter2 {
		/// <summary>
		/// The date convention a converter follows: the framework's own, the provider's (set for a
		/// connection), ISO 8601 (set from the configuration), or none given.
		/// </summary>
		public enum DateKind {
			DotNetFramework,
			EvdeFen,
			ISO8601,
			Unspecified
		}
	}
}
