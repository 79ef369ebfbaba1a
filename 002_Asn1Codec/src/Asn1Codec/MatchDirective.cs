/*
 * Conditional element that renders a value and a pattern and compares them by exact equality, glob
 * or regular expression. On a match the element's child elements run in order; otherwise the
 * attached else branch runs, if there is one. The else branch is taken from another node through
 * IConditional and removed from the children. WriteTo emits the same logic as an if/else block in
 * generated code.
 */
using System.Text.RegularExpressions;

#nullable disable
namespace Asn1Codec;

internal sealed class MatchDirective : ElementBase, IConditional
{
  void IConditional.Apply(PathNode2 c) { this.SetElse(c); }
  void ElementBase.Compile(CodeBuilder c) { this.WriteTo(c); }
  private DsaSigner.RegexHolder regexHolder = new DsaSigner.RegexHolder();
  /// <summary>
  /// These codes are also written into generated code and passed back through the (string, int,
  /// string) constructor.
  /// </summary>
  private const int ExactMatch = 0;
  private const int GlobMatch = 1;
  private int matchType = 0;
  private const int RegexMatch = 2;
  private FormatParser pattern;
  private FormatParser value;
  private PathNode2 element;
  /// <summary>
  /// Set only by SetElse; while null, a failed match does nothing.
  /// </summary>
  private ElementBase elseBranch;

  public MatchDirective(PathNode2 c)
  {
    this.element = c;
    this.elseBranch = (ElementBase) null;
    string type = "exact";
    object cursor = this.element.conditions.CreateCursor();
    while (((ArrayListEnumerator) cursor).HasNext())
    {
      SettingEntry entry = (SettingEntry) ((ArrayListEnumerator) cursor).Next();
      string name = entry.GetKey();
      string text = entry.GetValue();
      // Attribute names match case-insensitively, and a repeated attribute overwrites the earlier
      // one.
      if (ByteConverter.EqualsOrdinalIgnoreCase(name, "pattern"))
        this.pattern = new FormatParser(text, this.element);
      else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "type"))
        type = text;
      else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "value"))
        this.value = new FormatParser(text, this.element);
      else
        throw new SourceSyntaxException("mirorel:match", MessageFormatter.Concat<string, string, string>("Unknown attribute ", name, ".", 'ɟ', 627), this.element);
    }
    if (this.value == null || this.pattern == null)
      throw new SourceSyntaxException("mirorel:match", "The attribute 'value' & 'pattern' must be specified for a mirorel:match.", this.element);
    // The type is checked after all attributes are read and defaults to "exact" when absent.
    if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "exact", 1020, 897))
      this.matchType = ExactMatch;
    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "glob", 867, 798))
      this.matchType = GlobMatch;
    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "regex", 381, 256))
      this.matchType = RegexMatch;
    else
      throw new SourceSyntaxException("mirorel:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", this.element);
  }

  public void Execute(RequestContext c)
  {
    c.NotifyExecutor();
    c.SetDepth(this.element.flags);
    if (MatchDirective.IsMatch(this, c))
    {
      object cursor = this.element.GetDescendants().CreateCursor();
      while (((ArrayListEnumerator) cursor).HasNext())
      {
        // Nodes whose tag is not an ElementBase are skipped.
        ElementBase child = ((PathNode2) ((ArrayListEnumerator) cursor).Next()).tag as ElementBase;
        if (child != null)
          child.Execute(c);
      }
    }
    else
    {
      if (this.elseBranch == null)
        return;
      this.elseBranch.Execute(c);
    }
  }

  public static bool IsMatch(MatchDirective c, RequestContext e)
  {
    bool flag = false;
    string subject = c.value.Render(e);
    string patternText = c.pattern.Render(e);
    // A matchType outside the three codes, which the int constructor allows, always yields false.
    switch (c.matchType)
    {
      case ExactMatch:
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(patternText, subject, 381, 256))
          flag = true;
        break;
      case GlobMatch:
        if (WildcardMatcher.MatchPattern(subject, patternText))
          flag = true;
        break;
      case RegexMatch:
        // The compiled regex is kept in regexHolder and rebuilt only on first use or when the
        // pattern is rendered at runtime.
        if (c.regexHolder.Pattern == null || c.pattern.IsRuntime())
          c.regexHolder.Pattern = new Regex(patternText);
        Group match = ByteStream2.MatchPattern<Regex, string>(c.regexHolder.Pattern, subject, 313, 345);
        if (RdnSequenceElement.IsSuccess<Group>((Match) match, 221, '\u0094'))
          flag = true;
        break;
    }
    return flag;
  }

  public void SetElse(PathNode2 c)
  {
    if (!(c.tag is ElseHandler))
      return;
    // Removing the else node stops it from also running as an ordinary child when the match
    // succeeds.
    this.element.RemoveChild(c);
    this.elseBranch = (ElseHandler) c.tag;
  }

  /// <summary>
  /// matchType is stored unchecked; its values are ExactMatch, GlobMatch and RegexMatch.
  /// </summary>
  public MatchDirective(string c, int e, string f)
  {
    if (c != null)
      this.pattern = new FormatParser(c, (PathNode2) null);
    this.matchType = e;
    if (f == null)
      return;
    this.value = new FormatParser(f, (PathNode2) null);
  }

  public void WriteTo(CodeBuilder c)
  {
    if (c is DefaultCodeBuilder)
      this.WriteCode((DefaultCodeBuilder) c);
    else
      c.ThrowUnsupported("mirorel:match");
  }

  private void WriteCode(DefaultCodeBuilder c)
  {
    if (this.element != null)
      c.WriteCommentFor(this.element).NewLine();
    c.Write("if (MIRORELMatchKeyWord.Exec(");
    c.WriteConstructorCall("MIRORELMatchKeyWord", new object[3]
    {
      (object) this.pattern,
      (object) this.matchType,
      (object) this.value
    }).Write(", ");
    // Opens "if (MIRORELMatchKeyWord.Exec(new ..., context)) {", compiles each child inside it,
    // adds "} else {" with the else branch when present, and then closes the brace.
    c.WriteContextVariable().Write(")) {").NewLine().Indent();
    object cursor = this.element.GetDescendants().CreateCursor();
    while (((ArrayListEnumerator) cursor).HasNext())
    {
      ElementBase child = ((PathNode2) ((ArrayListEnumerator) cursor).Next()).tag as ElementBase;
      if (child != null)
        child.Compile(c);
    }
    if (this.elseBranch != null)
    {
      c.Outdent().Write("} else {").NewLine().Indent();
      this.elseBranch.Compile(c);
    }
    c.Outdent().Write("}").NewLine();
  }

  internal sealed class MatchState
  {
    internal int indent = 0;
    internal int level = 0;
    internal int flags = 0;
    internal string prefix;
    internal string suffix;
    internal string text;
    internal string label;
    internal bool isRoot;
    internal byte[] buffer;
    internal string name;
    internal System.IO.StringWriter writer;
    internal CertificateLogger parent;
    internal string comment;
  }
}
