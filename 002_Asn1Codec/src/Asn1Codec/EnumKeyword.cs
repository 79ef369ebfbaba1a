/*
 * Repeats its child elements once per item, with items taken from a numeric or single-character
 * range, from a delimited list, or from the attributes of a source item. Each pass writes its
 * current values as _value, _index, _attr, _count and _separator onto a temporary item pushed onto
 * the request context, so child elements read them like any other item. A first block runs at the
 * start of the first pass and a last block after the loop, only when some pass ran; these come
 * from parsed FirstTag/LastKeyword children or from delegates given to the programmatic
 * constructor. Instead of running, the element can emit a call with its options and blocks through
 * a DefaultCodeBuilder. DynamicTempItem presents a SpecialItem's properties as single-valued
 * attributes, and ServerFeatureFlags reports which numeric modes apply on the current server.
 */
using MelmeTro;
using System;

namespace Asn1Codec {
/// <summary>
/// Built either from a parsed node or from explicit options. Enumerate picks one mode per run:
/// range when range is set, else list when list is set, else attribute enumeration on the source
/// item.
/// </summary>
internal sealed class EnumKeyword : ElementBase, IConditional {
     /// <summary>
     /// Called for each child node; only FirstTag and LastKeyword children are captured, through
     /// AttachExecutor.
     /// </summary>
     void IConditional.Apply(PathNode2 child) { this.AttachExecutor(child); }
     /// <summary>
     /// Compilation goes through WriteTo, which accepts only a DefaultCodeBuilder.
     /// </summary>
     void ElementBase.Compile(CodeBuilder builder) { this.WriteTo(builder); }
     private const string SuffixKey = "_suffix";
     private const string AttrKey = "_attr";
     private const string ValueKey = "_value";
     private const string EnumKey = "_enum";
     private const string IndexKey = "_index";
     private const string SuffixName = "_suffix";
     private const string CountKey = "_count";
     private const string SeparatorKey = "_separator";
     /// <summary>
     /// When set, replaces separator as the _separator value handed to children, but it is never
     /// used to split a list or join values.
     /// </summary>
     private FormatParser listSeparator = null;
     private FormatParser prefix = null;
     private FormatParser recurse = null;
     private FormatParser list = null;
     /// <summary>
     /// Has two jobs: it gives the default _separator in RunIteration, and it is also the split
     /// delimiter in list mode and the join text in attribute mode.
     /// </summary>
     private FormatParser separator = null;
     private FormatParser item = null;
     private PathNode2 node = null;
     private FirstTag firstTag = null;
     private LastKeyword lastTag = null;
     /// <summary>
     /// Temporary item that holds the per-pass attributes. Enumerate creates it on first use under
     /// a fresh name derived from _enum and reuses it on later runs.
     /// </summary>
     private FeedElement enumItem = null;
     /// <summary>
     /// Target holds the ns option, Source the range, IsNull the expand flag and IsEmpty the "a
     /// pass has run" flag; Right, Left and Result hold the first, children and last delegates.
     /// </summary>
     private EvdeFen.Functions.HOUR.HourClosure state = new EvdeFen.Functions.HOUR.HourClosure();

     public EnumKeyword (PathNode2 source) {
          node = source;
          // Each condition is one option of the element. Exact option names compare ignoring case,
          // and any unrecognized name aborts construction.
          for (object cursor = node.conditions.CreateCursor(); ((ArrayListEnumerator)cursor).HasNext(); ) {
               SettingEntry setting = (SettingEntry)((ArrayListEnumerator)cursor).Next();
               string name = setting.GetKey();
               string value = setting.GetValue();
               if (ByteConverter.EqualsOrdinalIgnoreCase(name, "item")) {
                    item = new FormatParser(value, node);
               } else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "attr") || ByteConverter.EqualsOrdinalIgnoreCase(name, "prefix")) {
                    prefix = new FormatParser(value, node);
               } else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "ns")) {
                    state.Target = new FormatParser(value, node);
               } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "sep", 929, 905)) {
                    separator = new FormatParser(value, node);
               } else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "listseparator", 854, 894)) {
                    listSeparator = new FormatParser(value, node);
               } else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "range")) {
                    state.Source = new FormatParser(value, node);
               } else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "list")) {
                    list = new FormatParser(value, node);
               } else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "recurse")) {
                    recurse = new FormatParser(value, node);
               } else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "expand")) {
                    // Only the text true, in any case, turns expansion on; any other value leaves
                    // it off.
                    state.IsNull = ByteConverter.EqualsOrdinalIgnoreCase(value, "true");
               } else {
                    throw new SourceSyntaxException("mirorel:enum", MessageFormatter.Concat<string, string, string>("Unknown attribute ", name, ".", 'Ș', 564), node);
               }
          }
          // Combinations are checked only after every option has been read, so the order of
          // options in the source does not matter. Namespace and prefix both choose which
          // attributes to enumerate, so they exclude each other.
          if (state.Target != null && prefix != null) {
               throw new SourceSyntaxException("mirorel:enum", "An item can be enumerated based on a prefix OR a namespace, not both.", node);
          }
          // List mode rejects item, prefix, ns and range; separator and listseparator stay
          // allowed.
          if (list != null && (item != null || prefix != null || state.Target != null || state.Source != null)) {
               throw new SourceSyntaxException("mirorel:enum", "Only list and separator may be specified when enumerating through a list.", node);
          }
          // Range mode rejects item, prefix and ns; separator still supplies _separator for its
          // passes.
          if (state.Source != null && (item != null || prefix != null || state.Target != null)) {
               throw new SourceSyntaxException("mirorel:enum", "Item, prefix or separator should not be specified while enumerating through a range", node);
          }
     }

     /// <summary>
     /// Runs one pass. state.IsEmpty is false only before the first pass of a run, so that pass
     /// runs the first block and gets an empty _separator, and later passes get the separator text,
     /// which defaults to a comma. Example: three items with no separator options give _separator
     /// values "", ",", ",". A BreakException from the children ends only the current pass, and the
     /// caller's loop moves on to the next item.
     /// </summary>
     private static void RunIteration (EnumKeyword keyword, RequestContext context) {
          try {
               string sep = ",";
               if (keyword.separator != null) {
                    sep = keyword.separator.Render(context);
               }
               // Checked after separator, so listseparator wins when both are given.
               if (keyword.listSeparator != null) {
                    sep = keyword.listSeparator.Render(context);
               }
               if (!keyword.state.IsEmpty) {
                    keyword.RunBeforeItem(context);
                    sep = "";
               }
               // Enumerate reads this after the loop to decide whether the last block runs.
               keyword.state.IsEmpty = true;
               keyword.enumItem.AssignAttribute(SeparatorKey, sep);
               keyword.RunChildren(context);
          } catch (BreakException) {
          }
     }

     /// <summary>
     /// Splits the rendered list on the characters of the separator, which defaults to a newline.
     /// _count is the number of pieces the split returns, and _index is a piece's position in the
     /// split plus one. Example: "a,b" with separator "," gives _count 2 and the passes (_index 1,
     /// a) and (_index 2, b).
     /// </summary>
     private static void EnumerateList (EnumKeyword keyword, RequestContext context) {
          string text = keyword.list.Render(context);
          string sep = "\n";
          if (keyword.separator != null) {
               sep = keyword.separator.Render(context);
          }
          string[] values = (string[])SqliteAdoDialect.SplitByChars<string>(text, CharArrays.ToCharArray<string>(sep, 'Α', 'ϼ'), 'ô', 135);
          keyword.enumItem.AssignAttribute(CountKey, ColumnVisitor.ConcatToString<object, object>("", values.Length, 332, 256));
          for (int index = 0; index < values.Length; index++) {
               string value = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(values[index], 487, 'ƅ');
               // A piece that comes back empty after normalizing is skipped, but it still counts
               // in _count and still takes up an _index position.
               if (MelmeTro.unauth_rst.StringsEqual<string, string>(value, "", 572, 577)) {
                    continue;
               }
               keyword.enumItem.AssignAttribute(IndexKey, ColumnVisitor.ConcatToString<object, object>("", index + 1, 148, 216));
               keyword.enumItem.AssignAttribute(ValueKey, value);
               RunIteration(keyword, context);
          }
     }

     /// <summary>
     /// Accepts from..to, or a bare end value. A bare integer counts from 1 and any other bare
     /// value from a, so "5" means 1..5 and "z" means a..z. The range is numeric when the end
     /// parses as an integer; otherwise both ends must be single characters and are walked by
     /// character code. Both ends are inclusive, and the direction follows their order.
     /// </summary>
     private static void EnumerateRange (EnumKeyword keyword, RequestContext context) {
          string range = keyword.state.Source.Render(context);
          int dots = -1;
          string from = null;
          string to = null;
          // Text before the first .. is the start and text after it the end; "10..7" gives from 10
          // and to 7.
          if ((dots = StringIndexer.IndexOf<string, string>(range, "..", 604, 556)) != -1) {
               from = ByteConverter.Substring(range, 0, dots);
               to = ByteConverter.SubstringFrom(range, dots + 2);
          } else {
               to = range;
               if (Utilities2.TryParseInt(to)) {
                    from = "1";
               } else {
                    from = "a";
               }
          }
          if (Utilities2.TryParseInt(to)) {
               int step = 1;
               int start = 0;
               int end = Utilities2.ParseIntOrZero(to);
               // An integer end with a start that is not an integer, such as a..5, is rejected.
               if (Utilities2.TryParseInt(from)) {
                    start = Utilities2.ParseIntOrZero(from);
               } else {
                    throw new SourceSyntaxException("mirorel:enum", "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", keyword.node);
               }
               // The loop counts down when the end is lower: 3..1 gives step -1.
               if (end < start) {
                    step = -1;
               }
               // Stopping at end + step keeps the end inclusive in both directions: 3..1 visits 3,
               // 2 and 1, then stops when value reaches 0.
               for (int value = start; value != end + step; value += step) {
                    keyword.enumItem.AssignAttribute(ValueKey, ColumnVisitor.ConcatToString<object, object>("", value, 495, 419));
                    RunIteration(keyword, context);
               }
          } else if (ValueHelper.MeasureStringLength<string>(to, 836, 849) == 1 && ValueHelper.MeasureStringLength<string>(from, 210, 199) == 1) {
               char first = ColumnVisitor.ReadCharAt<string>(from, 0, 'Ϗ', 'Π');
               char last = ColumnVisitor.ReadCharAt<string>(to, 0, 'ǁ', 'Ʈ');
               int step = 1;
               if (last < first) {
                    step = -1;
               }
               // The counter is an int, so the character is cast back for each value; z..a visits
               // z down to a.
               for (int value = first; value != last + step; value += step) {
                    keyword.enumItem.AssignAttribute(ValueKey, ColumnVisitor.ConcatToString<object, object>("", (char)value, 72, 4));
                    RunIteration(keyword, context);
               }
          } else {
               throw new SourceSyntaxException("mirorel:enum", "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", keyword.node);
          }
     }

     /// <summary>
     /// Entry point for parsed elements: it notifies the context and sets its depth from the node's
     /// flags before enumerating.
     /// </summary>
     public void Execute (RequestContext context) {
          context.NotifyExecutor();
          context.SetDepth(node.flags);
          Enumerate(this, context);
     }

     /// <summary>
     /// Resolves the source item and the attribute pattern, pushes the temporary item, runs the
     /// selected mode, then pops and clears it. The attr option may carry the item as
     /// item.attribute; that form cannot be combined with the item option.
     /// </summary>
     public static void Enumerate (EnumKeyword keyword, RequestContext context) {
          // Reset on every run so that the first pass of this run triggers the first block, even
          // when the element executes repeatedly.
          keyword.state.IsEmpty = false;
          // The default pattern * enumerates every attribute of the source.
          string attr = "*";
          string ns = null;
          FeedElement source = null;
          if (keyword.enumItem == null) {
               object itemName = context.NextFreeName(EnumKey);
               keyword.enumItem = context.GetOrAddItem((string)itemName);
          }
          if (keyword.prefix != null) {
               attr = keyword.prefix.Render(context);
               int dot = ResponseState.FindCharIndex<string>(attr, '.', 'Ů', 'Œ');
               if (keyword.item != null && dot != -1) {
                    throw new SourceSyntaxException("mirorel:enum", MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { "You can either specify an item name using the item parameter or as part of the attr parameter but not both. Item parameter specified is ", keyword.item.Render(context), " and attr parameter specified is ", attr, "." }, 399, 402), keyword.node);
               }
               // With attr like order.name, the item order is looked up and name becomes the
               // pattern. A missing item leaves source null, and the current result item is then
               // used below.
               if (dot != -1) {
                    if (dot == ValueHelper.MeasureStringLength<string>(attr, 754, 743)) {
                         throw new SourceSyntaxException("mirorel:enum", "The attr parameter should not end in '.'", keyword.node);
                    }
                    source = context.TryFindItem(ByteConverter.Substring(attr, 0, dot));
                    attr = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.SubstringFrom(attr, dot + 1), 340, 355);
               }
          }
          if (keyword.item != null) {
               string itemName = keyword.item.Render(context);
               // The item name _ stands for the current result item instead of a named one.
               if (MelmeTro.unauth_rst.StringsEqual<string, string>(itemName, "_", 638, 515)) {
                    source = context.PeekResultItem();
               } else {
                    source = context.TryFindItem(itemName);
               }
               // A missing item causes an error only when it was named through the item option.
               if (source == null) {
                    throw new SourceSyntaxException("mirorel:enum", MessageFormatter.Concat<string, string, string>("The item ", keyword.item.Render(context), " does not exist.", 'ƞ', 434), keyword.node);
               }
          } else if (source == null) {
               source = context.PeekResultItem();
          }
          if (keyword.state.Target != null) {
               ns = keyword.state.Target.Render(context);
          }
          keyword.enumItem.ValidateChildren();
          keyword.enumItem.RemoveChild(source);
          try {
               ObjectStack2 names = null;
               bool recursive = true;
               context.PushInput(keyword.enumItem);
               context.PushSource(keyword.enumItem);
               // Modes are tried in the order range, list, then attributes; the constructor checks
               // keep range and list from mixing with the attribute options.
               if (keyword.state.Source != null) {
                    EnumerateRange(keyword, context);
               } else if (keyword.list != null) {
                    EnumerateList(keyword, context);
               } else {
                    // Recursion stays on unless recurse, after GetPathPart, renders exactly to
                    // false.
                    if (keyword.recurse != null && MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(keyword.recurse.Render(context), 289, 278), "false", 28, 97)) {
                         recursive = false;
                    }
                    // A pattern ending in #, or one not ending in *, names a single attribute and
                    // makes each of its values a pass; only a pattern ending in * selects several
                    // attribute names.
                    if (AuthenticatedAesStream.CheckSuffix<string, string>(attr, "#", 579, 636) || !AuthenticatedAesStream.CheckSuffix<string, string>(attr, "*", 155, 164)) {
                         if (AuthenticatedAesStream.CheckSuffix<string, string>(attr, "#", 996, 987)) {
                              // Strips one trailing #, so tags# enumerates the values of tags.
                              attr = ByteConverter.Substring(attr, 0, ValueHelper.MeasureStringLength<string>(attr, 957, 936) - 1);
                         }
                         ParseState parsed = Utilities2.ParseEndpointWith(attr, source.HasFlag());
                         if (parsed != null) {
                              ObjectStack2 values = source.FindValues(parsed.Label, true);
                              if (values != null) {
                                   for (int index = 0; index < values.GetCount(); index++) {
                                        // For an attribute tags with values x and y, the passes
                                        // get _attr tags#1, _value x, _index 1, then tags#2, y, 2.
                                        keyword.enumItem.AssignAttribute(AttrKey, MessageFormatter2.Concat<object, object, object>(attr, "#", index + 1, 'Ͼ', 'Ϸ'));
                                        keyword.enumItem.AssignAttribute(ValueKey, (string)values.GetAt(index));
                                        keyword.enumItem.AssignAttribute(IndexKey, ColumnVisitor.ConcatToString<object, object>("", index + 1, 467, 415));
                                        RunIteration(keyword, context);
                                   }
                              }
                         }
                    } else {
                         // A namespace turns the pattern into @ followed by ns, and attr is then
                         // ignored.
                         if (ns != null) {
                              names = source.SelectItems(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("@", ns, 300, 'ĕ'), recursive);
                         } else {
                              names = source.SelectItems(attr, recursive);
                         }
                         MelmeTro.Formatters.sysdatetime.SortList<System.Collections.ArrayList>(names, 'ĉ', 268);
                         string sep = "\n";
                         if (keyword.separator != null) {
                              sep = keyword.separator.Render(context);
                         }
                         int position = 0;
                         for (int n = 0; n < names.GetCount(); n++) {
                              string name = (string)names.GetAt(n);
                              string joined = "";
                              // Names starting with _ are skipped and do not advance position, so
                              // _index counts only the names that are not skipped.
                              if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "_", 256, 296)) {
                                   continue;
                              }
                              position++;
                              ParseState parsed = Utilities2.ParseEndpointWith(name, source.HasFlag());
                              if (parsed != null) {
                                   ObjectStack2 values = source.FindValues(parsed.Label, true);
                                   if (values != null) {
                                        // With expand on and more than one value, each value gets
                                        // its own pass, and all of them share the attribute's
                                        // _index; otherwise all values are joined into one pass.
                                        // Example: values a and b with separator ";" give one pass
                                        // with _value a;b and _count 2, or, with expand, two
                                        // passes with _attr name#1/a and name#2/b.
                                        if (keyword.state.IsNull && values.GetCount() > 1) {
                                             for (int index = 0; index < values.GetCount(); index++) {
                                                  keyword.enumItem.SetAttribute(CountKey, ColumnVisitor.ConcatToString<object, object>("", values.GetCount(), 300, 352));
                                                  keyword.enumItem.AssignAttribute(AttrKey, MessageFormatter2.Concat<object, object, object>(name, "#", index + 1, 'ȅ', 'Ȍ'));
                                                  keyword.enumItem.AssignAttribute(ValueKey, (string)values.GetAt(index));
                                                  keyword.enumItem.AssignAttribute(IndexKey, ColumnVisitor.ConcatToString<object, object>("", position, 772, 840));
                                                  RunIteration(keyword, context);
                                             }
                                        } else {
                                             for (int index = 0; index < values.GetCount(); index++) {
                                                  if (index != 0) {
                                                       joined = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(joined, sep, 1011, 'ϊ');
                                                  }
                                                  joined = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(joined, (string)values.GetAt(index), 800, '̙');
                                             }
                                             keyword.enumItem.SetAttribute(CountKey, ColumnVisitor.ConcatToString<object, object>("", values.GetCount(), 660, 728));
                                             keyword.enumItem.SetAttribute(AttrKey, name);
                                             keyword.enumItem.SetAttribute(ValueKey, joined);
                                             keyword.enumItem.SetAttribute(IndexKey, "" + position);
                                             RunIteration(keyword, context);
                                        }
                                   }
                              }
                         }
                    }
               }
          } catch (BreakOutsideLoopException) {
          } finally {
               // Runs whether the loop finishes, breaks out through BreakOutsideLoopException or
               // throws: it clears the temporary item and pops the context entries pushed before
               // the try.
               keyword.enumItem.RemoveAttribute(null);
               keyword.enumItem.ValidateChildren();
               context.PopSource();
               context.PopResultItem();
          }
          // True only when at least one pass ran, so an empty source never runs the last block.
          if (keyword.state.IsEmpty) {
               keyword.RunAfterItem(context);
          }
     }

     /// <summary>
     /// A children delegate, which only the programmatic constructor sets, takes precedence.
     /// Otherwise each descendant node whose tag is an ElementBase executes in order, and other
     /// nodes are skipped.
     /// </summary>
     protected internal void RunChildren (RequestContext context) {
          if (state.Left != null) {
               state.Left(context);
          } else if (node != null) {
               for (object cursor = node.GetDescendants().CreateCursor(); ((ArrayListEnumerator)cursor).HasNext(); ) {
                    PathNode2 child = (PathNode2)((ArrayListEnumerator)cursor).Next();
                    ElementBase element = child.tag as ElementBase;
                    if (element != null) {
                         element.Execute(context);
                    }
               }
          }
     }

     /// <summary>
     /// Runs the first block: the delegate when one was given, otherwise the captured FirstTag's
     /// children.
     /// </summary>
     protected internal void RunBeforeItem (RequestContext context) {
          if (state.Right != null) {
               state.Right(context);
          } else if (firstTag != null) {
               firstTag.EmitChildren(context);
          }
     }

     /// <summary>
     /// Runs the last block: the delegate when one was given, otherwise the captured LastKeyword.
     /// </summary>
     protected internal void RunAfterItem (RequestContext context) {
          if (state.Result != null) {
               state.Result(context);
          } else if (lastTag != null) {
               lastTag.Execute(context);
          }
     }

     /// <summary>
     /// Detaches FirstTag and LastKeyword child nodes from the node and keeps their tags for the
     /// first and last blocks; any other child is left in place. A later tag of the same kind
     /// replaces the one kept before.
     /// </summary>
     public void AttachExecutor (PathNode2 child) {
          if (child.tag as FirstTag != null) {
               node.RemoveChild(child);
               firstTag = (FirstTag)child.tag;
          } else if (child.tag as LastKeyword != null) {
               node.RemoveChild(child);
               lastTag = (LastKeyword)child.tag;
          }
     }

     /// <summary>
     /// Builds the element from plain option strings, giving each parser a null node; a null string
     /// leaves its option unset. The three delegates replace the first, children and last blocks.
     /// This constructor makes none of the combination checks that the node constructor makes.
     /// </summary>
     public EnumKeyword (string itemName, string attrName, string namespaceName, string separatorText, string listSeparatorText, string rangeText, string listText, string recurseText, bool expand, ContextAction first, ContextAction children, ContextAction last) {
          if (itemName != null) {
               item = new FormatParser(itemName, null);
          }
          if (attrName != null) {
               prefix = new FormatParser(attrName, null);
          }
          if (namespaceName != null) {
               state.Target = new FormatParser(namespaceName, null);
          }
          if (separatorText != null) {
               separator = new FormatParser(separatorText, null);
          }
          if (listSeparatorText != null) {
               listSeparator = new FormatParser(listSeparatorText, null);
          }
          if (rangeText != null) {
               state.Source = new FormatParser(rangeText, null);
          }
          if (listText != null) {
               list = new FormatParser(listText, null);
          }
          if (recurseText != null) {
               recurse = new FormatParser(recurseText, null);
          }
          state.IsNull = expand;
          state.Right = first;
          state.Left = children;
          state.Result = last;
     }

     /// <summary>
     /// Only a DefaultCodeBuilder can emit this element; any other builder is told the element is
     /// unsupported.
     /// </summary>
     public void WriteTo (CodeBuilder builder) {
          if (builder as DefaultCodeBuilder != null) {
               this.WriteCode((DefaultCodeBuilder)builder);
          } else {
               builder.ThrowUnsupported("mirorel:enum");
          }
     }

     /// <summary>
     /// Emits a call to MIRORELEnumKeyWord.Exec with the same options in constructor order. Each of the
     /// three block slots is either a method or an explicit null, so the argument positions always
     /// line up.
     /// </summary>
     private void WriteCode (DefaultCodeBuilder builder) {
          // A source comment is written only when there is a node to refer to.
          if (node != null) {
               builder.WriteCommentFor(node).NewLine();
          }
          builder.Write("MIRORELEnumKeyWord.Exec(");
          // Options are written in the order the programmatic constructor takes them, ending with
          // the expand flag.
          builder.WriteConstructorCall("MIRORELEnumKeyWord", new object[] { item, prefix, state.Target, separator, listSeparator, state.Source, list, recurse, state.IsNull });
          System.Collections.ArrayList children = node.GetDescendants();
          // With no blocks at all, the call gets its three null slots directly in the else branch.
          if (firstTag != null || ((ObjectStack2)children).GetCount() > 0 || lastTag != null) {
               // Backspace(1) drops the last character the constructor call wrote, so the block
               // slots continue the same argument list.
               builder.Backspace(1).Write("/*@*/) {/*@*/").NewLine().Indent();
               if (firstTag != null) {
                    // Each block declares its own context variable in its signature and releases
                    // it after the body.
                    builder.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    firstTag.CompileNode(builder);
                    builder.Outdent().Write("}").NewLine();
                    builder.ReleaseContextVariable();
               } else {
                    builder.Write("/*#, null#*/");
               }
               if (((ObjectStack2)children).GetCount() > 0) {
                    builder.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    for (object cursor = ((ObjectStack2)children).CreateCursor(); ((ArrayListEnumerator)cursor).HasNext(); ) {
                         PathNode2 child = (PathNode2)((ArrayListEnumerator)cursor).Next();
                         ElementBase element = child.tag as ElementBase;
                         if (element != null) {
                              element.Compile(builder);
                         }
                    }
                    builder.Outdent().Write("}").NewLine();
                    builder.ReleaseContextVariable();
               } else {
                    builder.Write("/*#, null#*/");
               }
               if (lastTag != null) {
                    builder.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    lastTag.Compile(builder);
                    builder.Outdent().Write("}").NewLine();
                    builder.ReleaseContextVariable();
               } else {
                    builder.Write("/*#, null#*/");
               }
               builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
          } else {
               builder.Backspace(1).Write("/*#, null, null, null#*/)");
          }
          builder.Write(", ");
          // The caller's context variable is always the final argument.
          builder.WriteContextVariable().Write(")").EndStatement();
     }

}

internal sealed partial class DynamicTempItem : FeedElement {
     /// <summary>
     /// Wrapped item whose properties serve as this item's attributes.
     /// </summary>
     internal SpecialItem Source = null;
     /// <summary>
     /// Used only in error messages; the constructor replaces the default with the wrapped item's
     /// connection key.
     /// </summary>
     public string TempName = "_dyntemp";

     public DynamicTempItem (SpecialItem item) {
          this.Source = item;
          TempName = item.GetConnectionKey();
     }

     public override void CopyFrom (FeedElement other, bool recursive) {
          throw new MelmeTro.MIRORELException("mirorel:item", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("CopyFrom operation is not supported by ", TempName, 389, 'Ƽ'));
     }

     /// <summary>
     /// Indexes are 1-based and only index 1 exists; any other index throws.
     /// </summary>
     public override string ResolveValueAt (string name, bool recursive, int index) {
          if (index == 1) {
               return this.Source.GetProperty(name);
          } else {
               throw new MelmeTro.MIRORELException("mirorel:item", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Invalid index, there is only a single value for the attribute ", name, " in item ", TempName, 'Ø', 241));
          }
     }

     /// <summary>
     /// Gives 1 when the property reads as non-null and 0 otherwise, matching the single-value
     /// model.
     /// </summary>
     public override int CountAttributeValues (string name, bool recursive) {
          int count = 0;
          if (this.Source.GetProperty(name) != null) {
               count = 1;
          }
          return count;
     }

     public override string ResolveValue (string name, bool recursive) {
          return this.Source.GetProperty(name);
     }

     /// <summary>
     /// A failed read and a property value that is not a string both give an empty list instead of
     /// an error.
     /// </summary>
     public override ObjectStack2 FindValues (string name, bool recursive) {
          ObjectStack2 nodes = new ObjectStack2();
          string value = null;
          try {
               value = this.Source.GetProperty(name) as string;
          } catch (MelmeTro.MIRORELException) {
          }
          if (value != null) {
               EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(nodes, value, 386, 'Ɣ');
          }
          return nodes;
     }

     /// <summary>
     /// Only the first value is written; extra values are dropped, and a failed write is ignored.
     /// </summary>
     public override void AssignAttributeValues (string name, ObjectStack2 values) {
          if (values != null && values.GetCount() > 0) {
               try {
                    this.Source.SetProperty(name, (string)values.GetAt(0));
               } catch (MelmeTro.MIRORELException) {
               }
          }
     }

     /// <summary>
     /// Write failures are ignored here; TrySetAttribute reports them and SetAttribute lets them
     /// through.
     /// </summary>
     public override void AssignAttribute (string name, string value) {
          try {
               this.Source.SetProperty(name, value);
          } catch (MelmeTro.MIRORELException) {
          }
     }

     /// <summary>
     /// A null pattern matches every property name. Names that pass PathsMatchInfo are returned in
     /// the order GetPropertyNames gives them.
     /// </summary>
     public override ObjectStack2 SelectItems (string pattern, bool recursive) {
          if (pattern == null) {
               pattern = "*";
          }
          string[] names = (string[])this.Source.GetPropertyNames();
          ObjectStack2 result = new ObjectStack2();
          for (int n = 0; n < names.Length; n++) {
               string name = names[n];
               if (Utilities2.PathsMatchInfo(name, pattern)) {
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(result, name, 733, 'ˋ');
               }
          }
          return result;
     }

     /// <summary>
     /// Multi-value entries are not kept, so adding and removing entries do nothing.
     /// </summary>
     public override void AddAttributeEntry (string name, string value) {}

     public override void RemoveAttributeEntry (string name, string value) {}

     /// <summary>
     /// Returns false instead of throwing when the property write fails.
     /// </summary>
     public override bool TrySetAttribute (string name, string value) {
          try {
               this.Source.SetProperty(name, value);
               return true;
          } catch (MelmeTro.MIRORELException) {
               return false;
          }
     }

     public override void SetAttribute (string name, string value) {
          this.Source.SetProperty(name, value);
     }

     public override void SetAttributeValue (string name, string value) {
          throw new MelmeTro.MIRORELException("mirorel:item", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("appendAttr operation is not supported by ", TempName, 180, '\u008D'));
     }

     /// <summary>
     /// Always null, unlike ResolveValue, which reads the property.
     /// </summary>
     public override string LookupAttribute (string name) {
          return null;
     }

     /// <summary>
     /// Clearing writes null to the property, and a failure propagates.
     /// </summary>
     public override void RemoveAttribute (string name) {
          this.Source.SetProperty(name, null);
     }

     /// <summary>
     /// Returns a new empty table on each call; the wrapped properties are not listed in it.
     /// </summary>
     public override ObjectHashtable GetAttributeTable () {
          return new ObjectHashtable();
     }

}

/// <summary>
/// Fixed table of which numeric modes are enabled; two of them depend on IsDesktopServer.
/// </summary>
internal sealed class ServerFeatureFlags {
     internal const int NonDesktopModeNine = 9;
     internal const int ModeTen = 10;
     internal const int ModeFour = 4;
     public const int ModeTwelve = 12;
     internal const int ModeTwo = 2;
     internal const int ModeThree = 3;
     internal const int ModeEight = 8;
     internal const int NonDesktopModeOne = 1;
     internal const int ModeFive = 5;
     internal const int ModeSeven = 7;
     internal const int ModeEleven = 11;

     /// <summary>
     /// True only when a current web context exists and its SERVER_SOFTWARE starts with "MelmeTro
     /// Desktop Server".
     /// </summary>
     internal static bool IsDesktopServer () {
          WebContext context = ContextHolder.GetCurrent();
          if (context != null && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(context.GetRequest().GetServerVariable("SERVER_SOFTWARE"), "MelmeTro Desktop Server", 592, 632)) {
               return true;
          } else {
               return false;
          }
     }

     /// <summary>
     /// Modes 2, 3, 4, 5, 7, 8, 10 and 12 are always supported. Mode 1 is supported only when
     /// IsDesktopServer is false and mode 9 only when it is true. Any other value, 11 included, is
     /// not supported. Each check of mode 1 or 9 reads the current request's server variable again.
     /// </summary>
     internal static bool IsSupportedMode (int mode) {
          switch (mode) {
          case 1:
               if (IsDesktopServer()) {
                    return false;
               } else {
                    return true;
               }
          case 2:
               return true;
          case 8:
               return true;
          case 3:
               return true;
          case 4:
               return true;
          case 5:
               return true;
          case 7:
               return true;
          case 10:
               return true;
          case 12:
               return true;
          case 9:
               if (IsDesktopServer()) {
                    return true;
               } else {
                    return false;
               }
          default:
               return false;
          }
     }

}
}
