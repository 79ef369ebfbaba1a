namespace Asn1Codec
{
	/// <summary>
	/// An attribute name taken apart (Utilities2.ParseEndpoint): prefix:name#index, a leading '@' for a
	/// meta name, '*' for a wildcard.
	/// </summary>
	internal sealed class ParseState
	{
		/// <summary>The name without its prefix.</summary>
		internal string Source;

		/// <summary>The prefix before ':', null when there is none.</summary>
		internal string Target;

		/// <summary>The whole name again: prefix:name#index.</summary>
		internal string Label;

		/// <summary>The index text after '#'.</summary>
		internal string Caption;

		/// <summary>The 1-based index after '#'; -1 when none is given.</summary>
		internal int Position = -1;

		/// <summary>The name starts with '@'.</summary>
		internal bool IsOpen;

		/// <summary>The name holds a '*' wildcard.</summary>
		internal bool IsReadOnly;

		/// <summary>The name carries '#' and an index.</summary>
		internal bool IsRequired;
	}
}
