/*
 * Turns a node's attributes and body text into a list of key/value assignments, which it either
 * applies to a RequestContext or emits through a CodeBuilder. The constructor reads the item and
 * ns attributes and the node's buffered text into the shared state record. ParseSetCodes re-parses
 * that text on every call, each entry becoming a SetElement. Execute applies the elements in
 * order, and Accept generates code for them.
 */
using MelmeTro;

namespace Asn1Codec
{
  /// <summary>
  /// A representation of the MIROREL:SetM operation.
  /// </summary>
  sealed class SetCommandProcessor : ElementBase
  {
      /// <summary>
      /// Compiling goes through the same path as Accept, so compiled output and walked output
      /// match.
      /// </summary>
      void ElementBase.Compile(CodeBuilder d) { this.Accept(d); }
      /// <summary>
      /// Holds the source node, the item attribute (Name), the raw body text (Text) and the ns
      /// attribute (Value); ParseSetCodes and the error messages read all four.
      /// </summary>
      private MelmeTro.BeldeVio.Test.ProbeRecord state;

      /// <summary>
      /// Creates the set.
      /// </summary>
      /// <param name="operation">The set operation.</param>
      public SetCommandProcessor(PathNode2 operation)
      {
          // The node must be stored first, because the buffered text and the attribute cursor
          // below are both read through state.Node.
          this.state.Node = operation;

          string item = null;
          string name = this.state.Node.GetBufferedText();
          string schema = null;

          ArrayListEnumerator attributes = this.state.Node.conditions.CreateCursor();

          // A repeated item or ns attribute overwrites the earlier value, and an absent one stays
          // null.
          while (attributes.HasNext())
          {
              var att = (SettingEntry)attributes.Next();
              var name2 = att.GetKey();
              var val = att.GetValue();

              if (MelmeTro.unauth_rst.StringsEqual<string, string>(name2, "item", 320, 317))
              {
                  item = (string)(object)val;
              }
              else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)(object)name2, "ns", 675, 734))
              {
                  schema = (string)(object)val;
              }
              else
              {
                  // Any attribute other than item or ns is rejected, and the message names the
                  // offending key.
                  throw new SourceSyntaxException("mirorel:setm", StringConcatCalls.y<string, string, string>("Unknown attribute \"", (string)(object)name2, "\".", '˫', 711), this.state.Node);
              }
          }

          // The body text is stored as Text; ParseSetCodes reads it later, not here.
          this.SetValues((string)item, (string)name, (string)schema);
      }

      private void SetValues(string item, string name, string schema)
      {
          this.state.Name = item;
          this.state.Text = name;
          this.state.Value = schema;
      }

      /// <summary>
      /// Executes the constructed set in the given request context.
      /// </summary>
      /// <param name="writer">The request context.</param>
      public void Execute(RequestContext writer)
      {
          writer.NotifyExecutor();
          // The depth comes from the node's flags and is set before any assignment is applied.
          writer.SetDepth(this.state.Node.flags);
          SetCommandProcessor.ApplySetCodes(this, writer);
      }

      /// <summary>
      /// Executes the set, applying it to the given request context.
      /// </summary>
      /// <param name="of">The set.</param>
      /// <param name="channel">The request context.</param>
      public static void ApplySetCodes(SetCommandProcessor of, RequestContext channel)
      {
          // Parsing runs outside the try, so a malformed entry throws its own
          // SourceSyntaxException before any element has been applied.
          ObjectStack2 sets = SetCommandProcessor.ParseSetCodes(of);

          try
          {
              for (int i = 0; i < sets.GetCount(); i++)
              {
                  SetElement.ApplyTo((SetElement)sets.ReadAt(i), channel);
              }
          }
          catch (MIRORELException e)
          {
              // Only MIRORELException is rewrapped, with the element's full text in the message.
              // Assignments applied before the failure stay applied.
              throw new SourceSyntaxException("mirorel:setm", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Failed to execute set code: \"", of.state.Text, "\". Error: ", StringUtil.cP((MIRORELException) e), 'Ȕ', 573), of.state.Node);
          }
      }

      /// <summary>
      /// Constructs each individual set in this set.
      /// </summary>
      /// <returns>A list of every set idividually constructed.</returns>
      private static ObjectStack2 ParseSetCodes(SetCommandProcessor d)
      {
          ObjectStack2 list = new ObjectStack2();
          // A result that is not a string array yields an empty list, so nothing is applied or
          // generated.
          string[] strArray = StringUtil.FA(d.state.Text, "\n") as string[];

          if (strArray == null)
          {
              return list;
          }

          for (int k = 0; k < strArray.Length; k++)
          {
              string str = strArray[k];

              // Entries for which StringUtil.aR returns true are skipped without producing an
              // element.
              if (!StringUtil.aR(str))
              {
                  int index = ResponseState.FindCharIndex<string>(str, '=', 'ǝ', 'ǡ');

                  // An index of zero or less is rejected, so an entry such as "=x" throws, and so
                  // does one with no match; the key before the separator must not be empty.
                  if (index <= 0)
                  {
                      throw new SourceSyntaxException("mirorel:setm", StringConcatCalls.y<string, string, string>("Invalid set code: \"", str, "\".", '¼', 144), d.state.Node);
                  }
                  
                  string op = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(ByteConverter.Substring(str, 0, index), 477, 'ƿ');
                  string val = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(ByteConverter.SubstringFrom(str, index + 1), 131, 'á');

                  // A value opening with ''' may span entries: each pass takes the next entry via
                  // ++k until the value ends with ''' or the last entry is reached. Entries
                  // consumed this way are not parsed again.
                  if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(val, "'''", 70, 110))
                  {
                      val = ByteConverter.SubstringFrom(val, 3);
                      while (!AuthenticatedAesStream.CheckSuffix<string, string>(val, "'''", 862, 865) && k < ((string[])strArray).Length - 1)
                      {
                          val = StringConcatCalls.y<string, string, string>(val, "\n", strArray[++k], 'ˁ', 749);
                      }
                      // When no closing ''' is ever found, the value keeps everything gathered up
                      // to the last entry, with nothing trimmed.
                      if (AuthenticatedAesStream.CheckSuffix<string, string>(val, "'''", 969, 1014))
                      {
                          val = ByteConverter.Substring(val, 0, ValueHelper.MeasureStringLength<string>(val, 218, 207) - 3);
                      }
                  }
                  else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(val, "\"", 814, 774))
                  {
                      // A double-quoted value stays on one entry; the trailing quote is removed
                      // only if present.
                      val = ByteConverter.SubstringFrom(val, 1);
                      if (AuthenticatedAesStream.CheckSuffix<string, string>(val, "\"", 447, 384))
                      {
                          val = ByteConverter.Substring(val, 0, ValueHelper.MeasureStringLength<string>(val, 114, 103) - 1);
                      }
                  }

                  // Every element shares the node's item and ns values and differs only in its key
                  // and value.
                  list.Add(new SetElement(d.state.Name, op, val, d.state.Value, null));
              }
          }
          return list;
      }

      /// <summary>
      /// Walks the set.
      /// </summary>
      /// <param name="d">The code builder to write to.</param>
      public void Accept(CodeBuilder d)
      {
          // The node's comment and a newline are written before any element generates its code.
          d.WriteCommentFor(this.state.Node).NewLine();

          ObjectStack2 sets = SetCommandProcessor.ParseSetCodes(this);
          
          for (int i = 0; i < sets.GetCount(); i++)
          {
              ((SetElement)sets.ReadAt(i)).Generate(d);
          }
      }
  }
}
