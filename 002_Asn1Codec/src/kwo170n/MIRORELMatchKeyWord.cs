/*
 * Implements the mirorel:match step: a value is compared with a pattern, exactly, as a glob or as
 * a regular expression, and the child steps or an else step run depending on the result. The
 * constructor reads the attributes, Next attaches a following else sibling, Execute opens a scope
 * and runs the chosen branch through Matcher, and Prepare emits the same branching as VB .NET
 * code.
 */
using System;
using System.Text.RegularExpressions;

namespace kwo170n
{
  /// <summary>
  /// Runs a mirorel:match step: the child steps run when the value matches the pattern, otherwise
  /// the adopted else node runs, if there is one.
  /// </summary>
  internal sealed class MIRORELMatchKeyWord : ContainerKeyWord, NextSiblingKeyWord
  {
    private const int MATCH_EXACT = 0;
    private const int MATCH_GLOB  = 1;
    private const int MATCH_REGEX = 2;
    private DataKeyWord m_pattern;
    private Vector m_parent;
    private DataKeyWord m_value;
    private ContainerKeyWord m_elseNode;
    private Regex m_objRegEx;
    private int m_matchingType=MATCH_EXACT;
    public MIRORELMatchKeyWord(Vector parent)
    {
      m_parent = parent;
      m_elseNode = null;
      // "type" defaults to exact; value and pattern are required, and any type other than exact,
      // glob or regex throws.
      string matchType = "exact";
      // parse attributes
      foreach (VectorAttribute attribute in parent.Attributes)
      {
        string attribName = attribute.GetName();
        object value = attribute.GetValue();
        if(String.Equals(attribName, "pattern", StringComparison.Ordinal))
          m_pattern = new DataKeyWord((string)value, parent);
        else if(String.Equals(attribName, "type", StringComparison.Ordinal))
        {
          matchType = (string)value;
        }
        else if(String.Equals(attribName, "value", StringComparison.Ordinal))
          m_value = new DataKeyWord((string)value, parent);
        else
          throw new ExpressionEvalException("mirorel:match", String.Concat("Unknown attribute ", attribName, "."), parent);
      }
      if( m_value==null || m_pattern==null )
        throw new ExpressionEvalException("mirorel:match", "The attribute 'value' & 'pattern' must be specified for a mirorel:match.", parent);
      if(String.Equals(matchType, "exact", StringComparison.Ordinal))
      {
        m_matchingType=MATCH_EXACT;
      }
      else if(String.Equals(matchType, "glob", StringComparison.Ordinal))
      {
        m_matchingType=MATCH_GLOB;
      }
      else if(String.Equals(matchType, "regex", StringComparison.Ordinal))
      {
        m_matchingType=MATCH_REGEX;
      }
      else // unknown attribute value
      {
        throw new ExpressionEvalException("mirorel:match", "The attribute 'type' can only be 'exact', 'glob' or 'regex'.", parent);
      }
    }
    public void Execute(RuleStream stream)
    {
      stream.createNewScope();
      stream.setScopeMarker(m_parent.MarkID);
      if(Matcher(this, stream))
      {
        // Children run in order against the same stream and scope; a child vector without content
        // is skipped.
        foreach (Vector vect in m_parent.GetChildren())
        {
          ContainerKeyWord child = (ContainerKeyWord)vect.content;
          if (child != null)
          {
            child.Execute(stream);
          }
        }
      }
      else
      {
        if(m_elseNode!=null)
        {
          m_elseNode.Execute(stream);
        }
      }
    }
    public static bool Matcher(MIRORELMatchKeyWord pThis, RuleStream stream)
    {
      bool match = false;
      string value = pThis.m_value.Evaluate(stream);
      string pattern = pThis.m_pattern.Evaluate(stream);
      switch(pThis.m_matchingType)
      {
      case MATCH_EXACT:
        // Exact mode uses ordinal, case-sensitive string equality.
        if(pattern == value)
          match = true;
        break;
      case MATCH_GLOB:
        if(CGAPI.MatchWildcardsToRegex(value, pattern))
          match = true;
        break;
      case MATCH_REGEX:
        // The compiled Regex is kept and reused unless the pattern expression is dynamic; an
        // invalid pattern makes the Regex constructor throw ArgumentException.
        if(pThis.m_objRegEx==null || pThis.m_pattern.IsDynamic)
          pThis.m_objRegEx = new Regex(pattern);
        // Match looks for the pattern anywhere in the value, so "b" matches "abc" unless the
        // pattern is anchored with ^ and $.
        Match myMatch = pThis.m_objRegEx.Match(value);
        if(myMatch.Success)
          match = true;
        break;
      }
      return match;
    }
    /// <summary>
    /// Called with the following sibling: only an else node is adopted under this node's vector and
    /// kept as the branch run on no match; any other sibling is ignored.
    /// </summary>
    public void Next(Vector pThis)
    {
      if(pThis.content is MIRORELElseKeyWord)
      {
        m_parent.Adopt(pThis);
        m_elseNode = pThis.content as ContainerKeyWord;
      }
    }
    public MIRORELMatchKeyWord(String pattern, int matchingType, String value)
    {
      if(pattern!=null)
        m_pattern = new DataKeyWord(pattern, null);
      // The type is stored unchecked; a value other than 0, 1 or 2 matches no case, so Matcher
      // returns false.
      m_matchingType = matchingType;
      if(value!=null)
        m_value = new DataKeyWord(value, null);
    }
    public void Prepare(CodeGen pGen)
    {
      if(pGen is CGVBDotNET)
        Prepare((CGVBDotNET) pGen);
      else
        pGen.UnsupportedCmd("mirorel:match");
    }
    private void Prepare(CGVBDotNET pGen)
    {
      if(m_parent != null)
        pGen.WriteLocation(m_parent).NewLine();
      pGen.Write("if (MIRORELMatchKeyWord.Exec(");
      pGen.WriteNew("MIRORELMatchKeyWord", new object[] { m_pattern, m_matchingType, m_value }).Write(", ");
      // Children are emitted inside the if block, and an else block is emitted only when an else
      // node was attached.
      pGen.WriteStream().Write(")) {").NewLine().Indent();
      foreach (Vector vect in m_parent.GetChildren())
      {
        ContainerKeyWord child = (ContainerKeyWord)vect.content;
        if (child != null)
        {
          child.Prepare(pGen);
        }
      }
      if(m_elseNode!=null)
      {
        pGen.Outdent().Write("} else {").NewLine().Indent();
        m_elseNode.Prepare(pGen);
      }
      pGen.Outdent().Write("}").NewLine();
    }
  }
}
