/*
 * Copies attribute values from one item of the request context to another, according to a map of
 * destination and source names. The element constructor reads the from, to and map attributes into
 * renderers. ApplyMapping renders the item names, parses the map string into the instance's
 * mappings table on first use, then copies each source's values into numbered destination
 * attributes. WriteTo emits a call that rebuilds the directive through the three-string
 * constructor and runs it.
 */
using System.Collections;
using System.Runtime.InteropServices;

#nullable disable
namespace Asn1Codec;

internal sealed class MapDirective : ElementBase
{
  void ElementBase.Compile(CodeBuilder c) { this.WriteTo(c); }
  internal sealed class AppScope
  {

      internal FormatParser InputSet;

      /// <summary>
      /// Holds the "map" attribute text; the "to" item name lives in target instead.
      /// </summary>
      internal FormatParser OutputSet;

      internal PathNode2 Tag;

      internal AppScope()
      {
      }
  }

  private AppScope scope = new AppScope();
  private FormatParser target;
  /// <summary>
  /// Parsed map keyed by destination name; together with mapString it is kept on the instance
  /// across executions.
  /// </summary>
  internal ObjectHashtable mappings = (ObjectHashtable) null;
  internal string mapString = (string) null;

  public MapDirective(PathNode2 c)
  {
    this.scope.Tag = c;
    object cursor = this.scope.Tag.conditions.CreateCursor();
    while (((ArrayListEnumerator) cursor).HasNext())
    {
      SettingEntry entry = (SettingEntry) ((ArrayListEnumerator) cursor).Next();
      string name = entry.GetKey();
      string text = entry.GetValue();
      // Names match loosely: any name starting with "in" counts as the input and any starting with
      // "out" as the target, so "into" and "output" are accepted.
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "from", 418, 479) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "in", 213, 253))
        this.scope.InputSet = new FormatParser(text, this.scope.Tag);
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "to", 1007, 914) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "out", 213, 253))
        this.target = new FormatParser(text, this.scope.Tag);
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "map", 489, 404))
        this.scope.OutputSet = new FormatParser(text, this.scope.Tag);
      else
        throw new SourceSyntaxException("mirorel:map", MessageFormatter.Concat<string, string, string>("Unknown attribute \"", name, "\".", '\u0325', 777), this.scope.Tag);
    }
    if (this.scope.InputSet == null || this.target == null || this.scope.OutputSet == null)
      throw new SourceSyntaxException("mirorel:map", "The \"from\", \"to\" and \"map\" attributes must be specified.", this.scope.Tag);
  }

  private static void CopyValues(string c, string d, FeedElement e, FeedElement f)
  {
    // Each value of the source lands in destination#1, destination#2 and so on: three values of
    // "a" mapped to "b" become b#1, b#2 and b#3.
    ArrayList values = e.FindValues(c, true);
    if (values as ObjectStack2 == null)
      return;
    for (int index = 0; index < ((ObjectStack2) values).GetCount(); ++index)
      f.SetAttribute(MessageFormatter2.Concat<object, object, object>(d, "#", (object) (index + 1), '\u0083', '\u008A'), (string) ((ObjectStack2) values).GetAt(index));
  }

  public void Execute(RequestContext c)
  {
    c.NotifyExecutor();
    c.SetDepth(this.scope.Tag.flags);
    MapDirective.ApplyMapping(this, c);
  }

  public static void ApplyMapping(MapDirective c, RequestContext d)
  {
    object input = d.FindItem(c.scope.InputSet.Render(d));
    if ((FeedElement) input == null)
      throw new SourceSyntaxException("mirorel:map", MessageFormatter.Concat<string, string, string>("The input item ", c.scope.InputSet.Render(d), " could not be found.", '&', 10), c.scope.Tag);
    object output = d.GetOrAddItem(c.target.Render(d));
    // The map string is parsed once and reused, unless its renderer is runtime, in which case it
    // is re-rendered and re-parsed on every call.
    if (c.mapString == null || c.scope.OutputSet.IsRuntime())
    {
      c.mapString = c.scope.OutputSet.Render(d);
      c.mappings = new ObjectHashtable();
      string key = (string) null;
      string token = "";
      int expectKey = 1;
      int expectValue = 2;
      int state = expectKey;
      for (int index = 0; index < ValueHelper.MeasureStringLength<string>(c.mapString, 341, 320); ++index)
      {
        char ch = ColumnVisitor.ReadCharAt<string>(c.mapString, index, '\u035C', '\u0333');
        // Any other character ends the current token, and runs of separators yield no empty
        // tokens, so "a -> b" gives just the tokens "a" and "b".
        bool isNameChar = (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || ch == ':' || ch == '@' || ch == '#' || ch == '_' || ch == '*';
        if (isNameChar)
        {
          token = ColumnVisitor.ConcatToString<object, object>(token, (object) ch, 234, 166);
        }
        else if (!MelmeTro.unauth_rst.StringsEqual<string, string>(token, "", 682, 727))
        {
          // Tokens alternate: the first of each pair is the destination key and the second is its
          // source.
          if (state == expectKey)
          {
            state = expectValue;
            key = ValueHelper2.ConvertToString<object>(token, 'Ȯ', 525);
            token = "";
          }
          else
          {
            state = expectKey;
            c.mappings.Put(key, token);
            token = "";
          }
        }
      }
      // A trailing token must complete a pair, and a pair left without its second token is
      // rejected: "a b c" and "a b c " both throw.
      if (!MelmeTro.unauth_rst.StringsEqual<string, string>(token, "", 420, 473))
      {
        if (state != expectValue)
          throw new SourceSyntaxException("mirorel:map", "Invalid map string.", c.scope.Tag);
        c.mappings.Put(key, token);
      }
      else if (state == expectValue)
        throw new SourceSyntaxException("mirorel:map", "Invalid map string.", c.scope.Tag);
    }
    bool aggregate = false;
    object cursor = c.mappings.GetKeyList();
    while ((cursor as ArrayListEnumerator).HasNext())
    {
      // The flag is checked before the next entry is read, so an aggregate mapping fails only when
      // another mapping follows it in key order.
      if (aggregate)
        throw new SourceSyntaxException("mirorel:map", "The map can have only one mapping if an aggregate map (foo:* -> bar:*) is used.", c.scope.Tag);
      string destination = (string) (cursor as ArrayListEnumerator).Next();
      string source = (string) c.mappings.Get(destination);
      int destinationStar = ResponseState.FindCharIndex<string>(destination, '*', 'Ɖ', 'Ƶ');
      int sourceStar = ResponseState.FindCharIndex<string>(source, '*', 'Ǚ', 'ǥ');
      // Destination "out:*" with source "in:*" maps the input attribute "in:color" to "out:color",
      // joining the destination text before its '*' with the attribute text from the source's '*'
      // position on.
      if (sourceStar != -1)
      {
        aggregate = true;
        if (destinationStar == -1)
          throw new SourceSyntaxException("mirorel:map", "If the source maps to more than one attribute, the destination cannot be a single attribute.", c.scope.Tag);
        object attributes = ((FeedElement) input).SelectItems(source, true);
        for (int index = 0; index < ((ObjectStack2) attributes).GetCount(); ++index)
        {
          string name = "";
          name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(name, ByteConverter.Substring(destination, 0, destinationStar), 604, 'ɥ');
          string attribute = (string) ((ObjectStack2) attributes).GetAt(index);
          name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(name, ByteConverter.SubstringFrom(attribute, sourceStar), 124, 'E');
          MapDirective.CopyValues(attribute, name, (FeedElement) input, output as FeedElement);
        }
      }
      else
        MapDirective.CopyValues(source, destination, input as FeedElement, (FeedElement) output);
    }
  }

  /// <summary>
  /// Used by generated code; a null argument leaves that part unset, and nothing is validated here.
  /// </summary>
  public MapDirective(string c, string d, string e)
  {
    if (c != null)
      this.scope.InputSet = new FormatParser(c, (PathNode2) null);
    if (d != null)
      this.target = new FormatParser(d, (PathNode2) null);
    if (e == null)
      return;
    this.scope.OutputSet = new FormatParser(e, (PathNode2) null);
  }

  /// <summary>
  /// Only a DefaultCodeBuilder can compile this directive; any other builder gets ThrowUnsupported.
  /// </summary>
  public void WriteTo(CodeBuilder c)
  {
    if (c is DefaultCodeBuilder)
      this.WriteCode((DefaultCodeBuilder) c);
    else
      c.ThrowUnsupported("mirorel:map");
  }

  private void WriteCode(DefaultCodeBuilder c)
  {
    if (this.scope.Tag != null)
      c.WriteCommentFor(this.scope.Tag).NewLine();
    c.Write("MIRORELMapKeyWord.Exec(");
    // Arguments follow the three-string constructor's order: input, target, map.
    c.WriteConstructorCall("MIRORELMapKeyWord", new object[3]
    {
      (object) this.scope.InputSet,
      (object) this.target,
      (object) this.scope.OutputSet
    }).Write(", ");
    c.WriteContextVariable().Write(")").EndStatement();
  }

  internal sealed class MapTarget
  {
    internal EntryList owner = (EntryList) null;
  }

}
