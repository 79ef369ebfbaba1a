using System.Text;
using System.Text.RegularExpressions;

namespace Asn1Codec
{
	/// <summary>
	/// The matches of an AlgorithmNameRegex in one text, walked in order. After construction the
	/// first match, if any, is the current one.
	/// </summary>
	internal sealed partial class AsnNode
	{
		private string input;

		private MatchCollection matches;

		private int matchIndex;

		private Match currentMatch;

		private bool firstMatchFound;

		private int matchStart;

		private int matchEnd;

		private int previousEnd;

		internal AsnNode(string input, MatchCollection matches)
		{
			this.input = input;
			this.matches = matches;
			Reset();
		}

		public bool IsMatch()
		{
			return firstMatchFound;
		}

		public bool IsSuccess() { return IsMatch(); }

		internal bool h() { return IsMatch(); }

		internal bool i() { return IsMatch(); }

		/// <summary>
		/// Moves to the next match; false when there is none.
		/// </summary>
		public bool NextMatch()
		{
			if (matches == null || matchIndex >= matches.Count)
			{
				currentMatch = null;
				return false;
			}
			currentMatch = matches[matchIndex++];
			previousEnd = matchEnd;
			matchStart = currentMatch.Index;
			matchEnd = matchStart + currentMatch.Length;
			return true;
		}

		internal bool r() { return NextMatch(); }

		/// <summary>
		/// The text of a group of the current match.
		/// </summary>
		public string Group(int group)
		{
			return currentMatch.Groups[group].Value;
		}

		internal string B(int group) { return Group(group); }

		internal string F(int group) { return Group(group); }

		/// <summary>Whether a group of the current match is empty (did not take part or matched nothing).</summary>
		internal bool r(int group) { return Group(group).Length == 0; }

		/// <summary>
		/// The input with every match replaced by the replacement ($1 and the like name groups).
		/// The caller checks IsMatch first; afterwards the first match is current again.
		/// </summary>
		public string Replace(string replacement)
		{
			Reset();
			StringBuilder result = new StringBuilder();
			do
			{
				result.Append(input, previousEnd, matchStart - previousEnd);
				result.Append(currentMatch.Result(replacement));
			}
			while (NextMatch());
			result.Append(input.Substring(matchEnd));
			Reset();
			return result.ToString();
		}

		internal string S(string replacement) { return Replace(replacement); }

		private void Reset()
		{
			matchIndex = 0;
			currentMatch = null;
			matchStart = 0;
			matchEnd = 0;
			previousEnd = 0;
			firstMatchFound = NextMatch();
		}
	}
}
