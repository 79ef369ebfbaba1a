using System;

namespace Asn1Codec {
	internal sealed class BracketEscaper {

		/// <summary>
		/// Escapes single brackets with a backslash and collapses doubled brackets to one. The
		/// value must be non-empty, because value[Length-1] is read. Example: "a[b" gives "a\[b".
		/// </summary>
		internal static string EscapeBrackets(String value) {

			int index = 0;
			int bracketIndex = 0;
			String ret = "";

			// Handle left and right brackets (i.e. [ and ]) specially
			for (index=1; index < value.Length; ++index) {
				
				char prev = value[index-1];
				char curr = value[index];

				// Left bracket - check state
				if (prev == '[') {
					if (curr == '[') {
						ret += '[';
						++index;
						
						if (bracketIndex++ != 0) {
							ret += '[';
						}
					} else {
						ret += "\\";
						ret += '[';
					}

				// Right bracket - check state
				} else if (prev == ']') {
					if (curr == ']') {
						ret += ']';
						++index;
						
						// In a pair of doubled closing brackets, the outermost one collapses to a
						// single ']'. Nested pairs keep both brackets.
						if (bracketIndex-- != 1) {
							ret += ']';
						}
					} else {
						ret += "\\";
						ret += ']';
					}

				} else {
					ret += prev;
				}
			}

			// Append the last character if it was not consumed
			if (index == value.Length) {
				char last = value[value.Length-1];
				if (last == '[' || last == ']') {
					ret += "\\";
				}
				ret += last;
			}

			return ret;
		}
	}
}
