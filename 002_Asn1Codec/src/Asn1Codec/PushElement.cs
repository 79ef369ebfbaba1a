/*
 * Runs a template element that temporarily overrides an item's rss:title and rss:description, and
 * can also emit equivalent generated code. The node-based constructor turns attributes into
 * FormatParsers, and the string-based constructor builds the same parsers from plain values plus a
 * ContextAction. At run time, WriteItem resolves the target item and renders the new values,
 * capturing child output when no description is given. It saves the old values, optionally pushes
 * a meta item and calls NotifyTopOperation, then restores what it changed in a finally block.
 * Serialize writes a call with the same five parsers and compiles the children into an inner
 * method.
 */
using System.IO;
using MelmeTro;
using MelmeTro.Formatters;
using MelmeTro.help.odata;
using MelmeTro.includes;

// mirorel:push

namespace Asn1Codec
{
  /// <summary>
  /// Handles mirorel:push. It sets a title and a description on a feed item only while the top
  /// operation runs, then puts the earlier values back.
  /// </summary>
  internal sealed class PushElement : ElementBase
  {
		/// <summary>
		/// Execute runs Emit, and Compile runs Serialize.
		/// </summary>
		void ElementBase.Execute(RequestContext context) { this.Emit(context); }
		void ElementBase.Compile(CodeBuilder builder) { this.Serialize(builder); }

    /// <summary>
    /// Item and title match case-insensitively. The remaining names are tested against the stems
    /// "desc", "meta" and "encod", landing in Secondary, Tertiary and Primary respectively. The
    /// first matching test wins, and any other name throws SourceSyntaxException at parse time
    /// rather than being ignored.
    /// </summary>
    public PushElement(PathNode2 node)
    {
      this.node = node;
      ArrayListEnumerator cursor = this.node.conditions.CreateCursor();
      while (cursor.HasNext())
      {
        SettingEntry attribute = (SettingEntry)cursor.Next();
        string text = attribute.GetKey();
        string value = attribute.GetValue();
        if (ByteConverter.EqualsOrdinalIgnoreCase(text, "item"))
        {
          this.itemName = new FormatParser(value, this.node);
          continue;
        }
        if (ByteConverter.EqualsOrdinalIgnoreCase(text, "title"))
        {
          this.title = new FormatParser(value, this.node);
          continue;
        }
        if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(text, 732, 747), "desc", 879, 839))
        {
          this.state.Secondary = new FormatParser(value, this.node);
          continue;
        }
        if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(text, 104, 95), "meta", 551, 527))
        {
          this.state.Tertiary = new FormatParser(value, this.node);
          continue;
        }
        if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(text, 353, 342), "encod", 512, 552))
        {
          this.state.Primary = new FormatParser(value, this.node);
          continue;
        }
        throw new SourceSyntaxException("mirorel:push", "Unknown attribute " + text + ".", this.node);
      }
    }
    /// <summary>
    /// Notifies the executor and sets the depth from the node's flags before the item work starts.
    /// </summary>
    public void Emit(RequestContext context)
    {
      context.NotifyExecutor();
      
      context.SetDepth(this.node.flags);
      
      PushElement.WriteItem(this, context);
    }

    public static void WriteItem(PushElement element, RequestContext context)
    {
      bool evdefen = false;
      string description = null;
      string title = null;
      object descBackup = null;
      object titleBackup = null;
      // The _evdefen_description marker is set later only when the encoding attribute renders to
      // "evdefen".
      if ((element.state.Primary != null && MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(element.state.Primary.Render(context), 865, 854), "evdefen", 465, 428)))
      {
        evdefen = true;
      }
      // A named item must exist in the context or a SourceSyntaxException naming it is thrown.
      // Without an item attribute, PeekSource supplies the item.
      if ((element.itemName != null))
      {
        element.item = (context.FindItem(element.itemName.Render(context)));
        if ((element.item == null))
        {
          throw new SourceSyntaxException("mirorel:push", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("No such item ", element.itemName.Render(context), 784, '\u0329'), element.node);
        }
      }
      else
      {
        element.item = context.PeekSource();
      }
      if ((element.title != null))
      {
        title = element.title.Render(context);
      }
      // The description attribute wins. Without it, the children are run into a temporary
      // OutputStream and the captured bytes are decoded as the description.
      if ((element.state.Secondary != null))
      {
        description = element.state.Secondary.Render(context);
      }
      else
      {
        object previous = null;
        try
        {
          OutputStream capture = new OutputStream();
          previous = context.GetBuffer();
          context.SetBuffer(capture);
          element.WriteChildren(context);
          byte[] bytes = capture.ToArray();
          // Nothing is captured when the children write no bytes, so the description stays null
          // and is not overridden.
          if (bytes.Length > 0)
          {
            // When the enclosing buffer is an OutputStream, the captured bytes are passed to its u
            // before being decoded.
            if ((previous as OutputStream != null))
            {
              ((OutputStream)previous).u(bytes);
            }
            description = PemEncodingHelper.DecodeDefault(bytes);
          }
        }
        catch (System.IO.IOException)
        {
          throw new SourceSyntaxException("mirorel:push", "Unable to write to the template stream.", element.node);
        }
        finally
        {
          // The earlier buffer is restored even when the children fail. A captured description
          // equal to the empty string is turned into null so no attribute is overridden.
          context.SetBuffer((OutputStream)previous);

          if (description != null && MelmeTro.unauth_rst.StringsEqual<string, string>(description, "", 534, 619))
          {
            description = null;
          }
        }
      }
      // Each current value is saved before its override so the finally block can put it back. A
      // null title or description leaves that attribute alone on both sides.
      if ((description != null))
      {
        descBackup = element.item.FindValues("rss:description", false);
        element.item.AssignAttribute("rss:description", description);
      }
      if ((title != null))
      {
        titleBackup = element.item.FindValues("rss:title", false);
        element.item.AssignAttribute("rss:title", title);
      }
      // This marker is not removed in the finally block, unlike the title and description.
      if ((evdefen))
      {
        element.item.AssignAttribute("_evdefen_description", "true");
      }
      object reset = null;
      // The meta attribute names a second item. When it resolves to a FeedElement, that item is
      // pushed for the top operation and popped afterwards.
      if ((element.state.Tertiary != null))
      {
        reset = context.FindItem(element.state.Tertiary.Render(context));
      }
      if ((reset as FeedElement != null))
      {
        context.PushItem((FeedElement)reset);
      }
      try
      {
        context.NotifyTopOperation((element.item));
      }
      finally
      {
        // Restoring runs even when the top operation throws, and pairs with the saves and the push
        // above.
        if ((description != null))
        {
          element.item.AssignAttributeValues("rss:description", descBackup as ObjectStack2);
        }
        if ((title != null))
        {
          element.item.AssignAttributeValues("rss:title", titleBackup as ObjectStack2);
        }
        if ((reset as FeedElement != null))
        {
          context.PopItem();
        }
      }
    }

    /// <summary>
    /// A ContextAction from the string-based constructor takes precedence. Otherwise each child
    /// node's tag runs as an ElementBase in order, and children with a null tag are skipped.
    /// </summary>
    protected internal void WriteChildren(RequestContext context)
    {
      if ((this.state.Status != null))
      {
        this.state.Status.Invoke(context);
      }
      else if ((this.node != null))
      {
        object children = this.node.GetDescendants();
        ArrayListEnumerator cursor = ((ObjectStack2)children).CreateCursor();
        while (cursor.HasNext())
        {
          PathNode2 child = (PathNode2)cursor.Next();
          ElementBase childElement = (ElementBase)child.tag;
          if ((childElement != null))
          {
            childElement.Execute(context);
          }
        }
      }
    }

    /// <summary>
    /// Each non-null argument becomes a parser with no source node, and a null argument leaves that
    /// parser unset, the same as a missing attribute.
    /// </summary>
    public PushElement(string itemName, string title, string description, string meta, string encoding, ContextAction action)
    {
      this.state.Status = action;

      if ((itemName != null))
      {
        this.itemName = (new FormatParser(itemName, null));
      }
      if ((title != null))
      {
        this.title = (new FormatParser(title, null));
      }
      if ((description != null))
      {
        this.state.Secondary = (new FormatParser(description, null));
      }
      if ((meta != null))
      {
        this.state.Tertiary = new FormatParser(meta, null);
      }
      if ((encoding != null))
      {
        this.state.Primary = (new FormatParser(encoding, null));
      }
    }

    /// <summary>
    /// Only DefaultCodeBuilder can emit mirorel:push. Any other builder reports the element as
    /// unsupported.
    /// </summary>
    public void Serialize(CodeBuilder builder)
    {
      if ((builder as DefaultCodeBuilder != null))
      {
        this.WriteCode((builder as DefaultCodeBuilder));
      }
      else
      {
        builder.ThrowUnsupported("mirorel:push");
      }
    }
    /// <summary>
    /// Writes the Exec call opening with a constructor call carrying the five parsers. With
    /// children, Backspace(1) is applied and an execChildren body is written with a freshly
    /// declared context variable, each child's compiled code and closing braces. The variable is
    /// released before the outer block closes. Without children, Backspace(1) is followed by the
    /// null-argument form, and either way the context variable ends the statement.
    /// </summary>
    private void WriteCode(DefaultCodeBuilder builder)
    {
      if (this.node != null)
      {
        builder.WriteCommentFor(this.node).NewLine();
      }
      builder.Write("MIRORELPushKeyWord.Exec(");
      builder.WriteConstructorCall("MIRORELPushKeyWord", new object[] { itemName, title, this.state.Secondary, this.state.Tertiary, this.state.Primary });
      object children = (this.node != null) ? this.node.GetDescendants() : null;
      if ((children != null && ((ObjectStack2)(children)).GetCount() > 0))
      {
        builder.Backspace(1).Write("/*@*/) {/*@*/").NewLine().Indent();
        builder.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.DeclareContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
        ArrayListEnumerator cursor = ((ObjectStack2)children).CreateCursor();
        while (cursor.HasNext())
        {
          PathNode2 child = (PathNode2)cursor.Next();
          ElementBase childElement = (ElementBase)child.tag;
          if ((childElement != null))
          {
            childElement.Compile(builder);
          }
        }
        builder.Outdent().Write("}").NewLine();
        builder.ReleaseContextVariable();
        builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
      }
      else
      {
        builder.Backspace(1).Write("/*#, null#*/)");
      }
      builder.Write(", ");
      builder.WriteContextVariable().Write(")").EndStatement();
    }

    private FormatParser itemName;

    private FormatParser title;

    /// <summary>
    /// Reassigned by every WriteItem run and read again in its finally block to restore the saved
    /// values.
    /// </summary>
    private FeedElement item;

    private PathNode2 node;

    /// <summary>
    /// Holds the encoding, description and meta parsers in Primary, Secondary and Tertiary, and the
    /// ContextAction in Status.
    /// </summary>
    private MelmeTro.help.odata.pg_RSBfirst_rst.RenderState state;

    internal sealed class SourceHolder
    {
      internal DiagnosticLogger source;

      internal SourceHolder()
      {
      }
    }
  }
}
