/*
 * Splits text into tokens separated by any character from a delimiter set and exposes them through
 * the ListEnumerator HasMore/NextItem interface. HasMoreTokens skips delimiters and remembers
 * where the next token starts, so a following ReadToken reuses that position instead of scanning
 * again. With returnDelimiters set no delimiters are skipped, and each delimiter character comes
 * back as its own one-character token: a,b with delimiter comma yields a, comma, b.
 */
using System;

namespace SqlFunctions
{ 
internal sealed class StringTokenizer : ListEnumerator 
{
  internal StringTokenizer(String text, String delimiters, bool returnDelimiters) {
    position = 0;
    nextStart = -1;
    delimitersChanged = false;
    // A null text is treated as empty, so HasMoreTokens is simply false.
    if (text == null)     text = "";
    this.text = text;
    length = text.Length;
    this.delimiters = delimiters;
    this.returnDelimiters = returnDelimiters;
    this.ComputeMaxDelimiter();
  }
  internal StringTokenizer(String text, String delimiters) : this(text, delimiters, false) {
  }
  private int SkipDelimiters(int start) {
    if (delimiters == null)     throw new NullReferenceException();
    int current = start;
    for (; returnDelimiters == false && current < length; ) 
    {
      char ch = text[current];
      // maxDelimiter is a quick reject: a character above every delimiter cannot be one, so the
      // IndexOf search is skipped.
      if (ch > maxDelimiter || delimiters.IndexOf(ch) < 0)       break;
      current++;
    }
    int result = current;
    return result;
  }
  private int ScanToken(int start) {
    int current = start;
    for (; current < length; ) 
    {
      char ch = text[current];
      if (ch <= maxDelimiter && delimiters.IndexOf(ch) >= 0)       break;
      current++;
    }
    // With returnDelimiters set, a scan that starts on a delimiter consumes exactly that one
    // character as the token.
    if (returnDelimiters == true && start == current) {
      char ch = text[current];
      if (ch <= maxDelimiter && delimiters.IndexOf(ch) >= 0)       current++;
    }
    int result = current;
    return result;
  }
  bool returnDelimiters;
  /// <summary>
  /// Highest character in delimiters, or '\0' when delimiters is null.
  /// </summary>
  char maxDelimiter;
  String text;
  int length;
  int position;
  String delimiters;
  bool delimitersChanged;
  /// <summary>
  /// Start of the next token as found by HasMoreTokens, or -1 when no lookahead is pending.
  /// </summary>
  int nextStart;
  private void ComputeMaxDelimiter() {
    if (delimiters == null)     maxDelimiter = '\0'; else     {
      char max = '\0';
      for (int i = 0; i < delimiters.Length; ++i) 
      {
        char ch = delimiters[i];
        if (max < ch)         max = ch;
      }
      maxDelimiter = max;
    }
  }
  internal bool HasMoreTokens() {
    nextStart = this.SkipDelimiters(position);
    bool hasMore = nextStart < length;
    return hasMore;
  }
  internal String ReadToken() {
    // Text " ab,c" with delimiters " ," works like this: the skip moves to position 1, ScanToken
    // stops at the comma at 3, and the token is "ab". The next call skips to 4 and returns "c".
    position = nextStart >= 0 && delimitersChanged == false?nextStart:this.SkipDelimiters(position);
    delimitersChanged = false;
    nextStart = -1;
    // Throws a plain Exception when only delimiters remain, so callers should check HasMoreTokens
    // first.
    if (position >= length)     throw new Exception();
    int start = position;
    position = this.ScanToken(position);
    String token = text.Substring(start, (position - start));
    return token;
  }
  public override bool HasMore() {
    bool hasMore = this.HasMoreTokens();
    return hasMore;
  }
  public override Object NextItem() {
    Object token = this.ReadToken();
    return token;
  }
}
}
