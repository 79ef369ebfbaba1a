/*
 * Rebuilds a string from a precomputed set of regex matches, emitting the text between matches and
 * each match expanded through Match.Result, so group references in the replacement are
 * substituted. The constructor calls Reset, which advances to the first match, and the cursor
 * fields then track the current match span and where the previous match ended.
 */
namespace SqlFunctions {
	using System;
	using System.Text.RegularExpressions;
	
	internal sealed class RegexReplacer
	{
		private Match currentMatch = null;
		private int matchStart = 0;
		private int matchEnd = 0;
		private int previousEnd = 0;
		private bool firstMatchFound = false;
		
		private MatchCollection matches = null;
		private int matchIndex = 0;
		private String input = "";
		
		public RegexReplacer(String input, MatchCollection matches)
		{
this.input = input;
this.matches = matches;
this.Reset();
}
		
		public bool HasMatch() {
bool result = this.firstMatchFound;
return result;
}
		
		public bool MoveNext() {
bool result = false;
if ((this.matches != null)) {
result = (this.matchIndex < this.matches.Count);
if (result) {
// previousEnd takes the old matchEnd before the new span is set. For "a1b2" with matches at 1 and
// 3, the second step has previousEnd 2 and matchStart 3, and ends with matchEnd 4.
this.currentMatch = this.matches[this.matchIndex++];
this.previousEnd = this.matchEnd;
this.matchStart = this.currentMatch.Index;
this.matchEnd = (this.matchStart + this.currentMatch.Length);
}
else {
this.currentMatch = null;
}
}
return result;
}
		
		public String GetGroupValue(int group)
		{
// Requires a current match, since after MoveNext returns false currentMatch is null.
String value = this.currentMatch.Groups[group].Value;
return value;
}
		
		public void Reset() {
this.matchIndex = 0;
this.currentMatch = null;
this.matchStart = 0;
this.matchEnd = 0;
this.previousEnd = 0;
this.firstMatchFound = this.MoveNext();
}
		
		public String TextBeforeMatch() {
String result = ByteUtils.B(this.input, this.previousEnd, this.matchStart);
return result;
}
		
		public void AppendReplacement(SpecWriter writer, String replacement) {
writer.wb(this.currentMatch.Result(replacement));
}
		
		public String RemainingText() {
String result = ByteUtils.V(this.input, this.matchEnd);
return result;
}
		
		public void ReplaceAll(SpecWriter writer, String replacement) {
this.Reset();
// The do-while emits the current match before calling MoveNext, so it needs at least one match,
// which Replace checks through HasMatch.
do {
writer.wb(this.TextBeforeMatch());
this.AppendReplacement(writer, replacement);
}
while (this.MoveNext());
writer.wb(this.RemainingText());
this.Reset();
}
		
		public String Replace(String replacement) {
SpecWriter writer = new SpecWriter();
if (this.HasMatch()) {
this.ReplaceAll(writer, replacement);
}
else {
// With no match, matchEnd stays 0, so the remaining text is read from the start of the input.
writer.wb(this.RemainingText());
}
String result = writer.P();
return result;
}
	}
}
