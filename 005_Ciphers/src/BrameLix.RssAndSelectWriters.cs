/*
 * RssResponseWriter builds an RSS 2.0 document in pieces. The first item, error or channel end
 * writes a one-time header with namespace declarations and channel content. Each call appends text
 * to a buffer, and flush encodes the buffer, writes it to OutputStream or the context's Content
 * stream, and starts a new buffer. nsco records the prefixes already declared so each one is
 * written once on the rss tag. MirorelSelectWriter resolves one string from either a value
 * template or an attr template, runs every child case whose test passes, and runs the default
 * handler only when none did; EmitCode generates code with the same structure.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;

using MelmeTro;
using MelmeTro.FeedOps;
using MelmeTro.BeldeVio;

namespace Ciphers
{
/// <summary>
/// SetOperationName must run before the header is written for err.Service to appear in it, because
/// addHeader reads err.Service only once; the interface methods at the end forward to WriteItem,
/// SetOperationName and EndChannel.
/// </summary>
internal sealed class RssResponseWriter : IFeedHandler, IMetadataHandler
    {
        public const int ResponseCode = 501;
        public const string GeneratorName = "MelmeTro - http://feeds.example";
        public const string XmlContentType = "application/xml";

        /// <summary>
        /// Checked by WriteItem, EndChannel and WriteError so that the XML prolog and the rss and
        /// channel start tags are written once per writer.
        /// </summary>
        bool header_written = false;
        /// <summary>
        /// Item whose metadata becomes the channel element; when unset, it is taken from
        /// result.PeekItem() the first time the header or the operation name needs it.
        /// </summary>
        public AnnotationSource Channel;

        /// <summary>
        /// When null, flush falls back to the Content stream of the FeedContext it is given; if
        /// that is also null, the buffered text is dropped when the buffer is reset.
        /// </summary>
        public StreamWrapper OutputStream;

        /// <summary>
        /// Holds text not yet flushed; flush replaces it with a new empty TextBuilder only after a
        /// successful write.
        /// </summary>
        TextBuilder writer;

        MoveState err;

        /// <summary>
        /// Reused for every prefix: BuildDeclaration fills Declaration for one prefix and URI pair
        /// at a time.
        /// </summary>
        XmlNamespaceDeclaration ns;
        /// <summary>
        /// Maps each prefix to its declaration text; the loop in addHeader skips prefixes already
        /// in it, and the same table is passed to AddNamespaceDeclarations and AtomFeedWriter2.
        /// </summary>
        ArgumentTable nsco;

        /// <summary>
        /// Writes a treatAs marker and a listinfo block holding one sort element for each
        /// qualifying name from l; when l is null, nothing at all is written.
        /// </summary>
        void WriteListInfo(AnnotationSource l)
        {
            if ( l == null )
            {
                return;
            }

            writer.AppendString("<ls:treatAs>list</ls:treatAs>\n");

            writer.AppendString("<ls:listinfo>\n");

            Object names = l.U("*");

            for ( int i = 0; i < ((ObjectList)names).GetCount(); i++ )
            {
                Object name = (string)((ObjectList)names).ItemAt(i);

                // When the returned position is -1, the name is skipped; otherwise the text before
                // that position is looked up as a prefix.
                int colon = DotIndexFinder.f<string>((string)name, ':', 432, 470);

                if ( colon != -1 )
                {
                    string pr = (string)l.vX(ByteConverter.Substring((string)name, 0, colon));
                    // Names whose prefix lookup gives null are skipped as well. Example: for
                    // "dc:title" with position 2, the prefix text is "dc" and name becomes
                    // "title", which fills both the label and the element attributes.
                    if ( pr != null )
                    {
                        name = ByteConverter.SubstringFromIndex((string)name, (colon + 1));

                        writer.AppendString(CommandBase.JoinParts(new string[]{ "<ls:sort ns=\"", pr, "\" label=\"", (string)name, "\" CXMLElement=\"", (string)name, "\"/>\n" }, 424, 'ƙ'));
                    }
                }
            }

            writer.AppendString("</ls:listinfo>\n");
        }

        /// <summary>
        /// Writes the prolog, the rss start tag with its declarations, the channel start tag and
        /// the channel-level content, in that order.
        /// </summary>
        void addHeader(FeedContext result, AnnotationSource l)
        {
            // Header is only added once
            header_written = true;

            writer.AppendString("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            writer.AppendString("<rss version=\"2.0\" ");
            writer.AppendString("");
            writer.AppendString("xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\" ");
            writer.AppendString("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");

            // mirorel is only recorded in nsco here, not written; recording x, ls and dc stops the
            // channel loop below from declaring them a second time.
            nsco.K("mirorel", "xmlns:mirorel=\"http://feeds.example/ns?BeldeVio/v2/\"");

            writer.AppendString("xmlns:x=\"http://feeds.example/ns?BeldeVio/v2/anonymous/\" ");
            nsco.K("x", "xmlns:x=\"http://feeds.example/ns?BeldeVio/v2/anonymous/\"");

            nsco.K("ls", "xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005");
            nsco.K("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");

            // Falls back to the context's next item only if no channel was set earlier, for
            // example by SetOperationName.
            if ( result != null && Channel == null )
                Channel = result.PeekItem();

            if ( Channel != null )
            {
                // The generator is added to the channel before the channel metadata is rendered
                // near the end of this method.
                Channel.fz("rss:generator", StringUtil.EscapeXml("MelmeTro - http://feeds.example"));

                ArgumentTable namespaces = (ArgumentTable)Channel.vy();

                ListEnumerator prefixes = (ListEnumerator)StringUtil.GetContextItem(namespaces);
                Object prefix;
                Object uri;
                // Writes each prefix from the channel's namespace table that nsco does not yet
                // hold, and adds it to nsco, so a prefix such as x that was already written is not
                // repeated.
                while ( true )
                {
                    if ( prefixes.HasNext() == false )
                        break;

                    prefix = (string)prefixes.Next();
                    uri = (string)namespaces.x((string)prefix);

                    ns.BuildDeclaration((string)prefix, (string)uri);

                    if ( nsco.x((string)prefix) == null )
                    {
                        nsco.K((string)prefix, ns.Declaration);
                        // The leading space separates each declaration from the previous attribute
                        // on the rss tag.
                        writer.AppendString(ListFeeds.ConcatStrings<string, string>(" ", ns.Declaration, 844, 823));

                    }
                }

                writer.AppendString(StringUtil.AddNamespaceDeclarations(Channel, nsco, false));
            }

            if ( l != null )
            {
                writer.AppendString(StringUtil.AddNamespaceDeclarations(l, nsco, false));
            }

            // Closes the rss start tag, so every namespace declaration must be written before this
            // line.
            writer.AppendString(">");
            writer.AppendString("<channel>\n");

            // When Channel gives a non-null result for rss:treatas, list info is written only if
            // the value equals "list", and kf is then called with null for that key; when there is
            // no such value, WriteListInfo always runs.
            if ( Channel != null && Channel.fW("rss:treatas", false) != null )
            {
                if ( ObjectStack.AreStringsEqual<string, string>((string)Channel.fd("rss:treatas", false), "list", 421, 475) )
                {
                    WriteListInfo(l);
                }

                Channel.kf("rss:treatas", null);
            }

            else
                WriteListInfo(l);

            // Present only when SetOperationName found an operation before the header was written.
            if ( err.Service != null )
                writer.AppendString(err.Service.BuildInfoXml());

            if ( Channel != null )
            {
                // Channel metadata is rendered with id generation off; with no channel, only a
                // plain generator element is written.
                AtomFeedWriter2 meta = new AtomFeedWriter2(nsco, true, Channel);
                meta.idGenerationEnabled = false;

                writer.AppendString(meta.BuildEntry());
            }
            else
            {
                writer.AppendString("<generator>" + StringUtil.EscapeXml("MelmeTro - http://feeds.example") + "</generator>");
            }
        }

        /// <summary>
        /// Writes one entry and flushes at once, so each item reaches the stream as soon as it is
        /// written; the first call also writes the header from this context and item.
        /// </summary>
        public void WriteItem(FeedContext result, AnnotationSource l)
        {
            if ( header_written == false )
            {
                addHeader(result, l);
                header_written = true;
            }

            // A new AtomFeedWriter2 for each item, built with false where the channel one uses
            // true; ids are turned off only when the context's GenerateItemIds option is false.
            Object meta = new AtomFeedWriter2(nsco, false, l);

            if ( result != null )
            {
                if ( result.OutputOptions.GenerateItemIds == false )
                {
                    (meta as AtomFeedWriter2).idGenerationEnabled = false;
                }
            }

            writer.AppendString(((AtomFeedWriter2)meta).BuildEntry());

            flush(result);
        }

        /// <summary>
        /// Closes channel and rss and flushes; if no item or error came first, a header without
        /// list info is written so the output is still a whole document.
        /// </summary>
        public void EndChannel(FeedContext result)
        {
            if ( header_written == false )
            {
                addHeader(result, null);
                header_written = true;
            }

            writer.AppendString("</channel>\n");
            writer.AppendString("</rss>");
            flush(result);
        }

        /// <summary>
        /// Encodes the whole buffer, writes it, calls Finish on the target and resets the buffer.
        /// Any exception, including one raised while encoding, is rethrown as MIRORELException with
        /// the original message appended, and the buffer is then left unreset.
        /// </summary>
        void flush(FeedContext l)
        {
            Array bytes = null;

            Object output = OutputStream;

            try
            {
                bytes = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(MIRORELItemSorter.ConvertToString<Object>(writer, 458, 469));

                // OutputStream takes precedence; the context's Content is used only when
                // OutputStream is null.
                if ( output == null && l != null && l.Content != null )
                {
                    output = l.Content;
                }

                if ( output != null )
                {
                    ((StreamWrapper)output).Write((byte[])bytes);
                    ((StreamWrapper)output).Finish();
                }

                // Finish runs after every flush, not only at the end of the document, since
                // WriteItem flushes once per item.
                writer = new TextBuilder();
            }
            catch ( Exception e )
            {
                throw new MIRORELException("mirorel:rss_repsonse", ListFeeds.ConcatStrings<string, string>("Unable to write RSS to the response." +
                    "The write failed because of the following error.", CodecException.GetMessage(e), 372, 271));
            }
        }

        /// <summary>
        /// Appends error code and message elements at the current position. If nothing has been
        /// written yet, the error text is first passed to the channel under rss:title and
        /// rss:description, and then the header is built.
        /// </summary>
        public void WriteError(FeedContext result, MIRORELException l)
        {
            Object m = "";
            m = ListFeeds.ConcatStrings<string, string>((string)m, l.Message, 636, 519);

            if ( header_written == false )
            {
                if ( result != null && Channel == null )
                {
                    Channel = result.PeekItem();
                }

                Channel.kT("rss:title", "Error: " + (string)m);
                Channel.kT("rss:description", "Error Code: " + l.ECode + " -- Error Description: " + (string)m);

                addHeader(result, null);
                header_written = true;
            }

            // Both the code and the message are XML-escaped before being placed in mirorel
            // elements.
            writer.AppendString("<mirorel:ecode>" + StringUtil.EscapeXml(l.ECode) + "</mirorel:ecode>");
            writer.AppendString("<mirorel:emessage>" + StringUtil.EscapeXml((string)m) + "</mirorel:emessage>");

            flush(result);
        }

        /// <summary>
        /// result must not be null, because it is dereferenced directly. The operation comes from
        /// the top of the context's node stack when the stack is non-empty, otherwise from the
        /// output parameters keyed by the channel's _opname value.
        /// </summary>
        public void SetOperationName(FeedContext result)
        {
            if ( Channel == null )
                Channel = result.PeekItem();

            if ( result.OutputOptions.NodeStack.Size() > 0 )
            {
                ODataSessionInfo tt = (ODataSessionInfo)result.OutputOptions.NodeStack.Peek();

                if ( tt != null )
                {
                    // The as cast leaves Service null when the value from tt.Y() is not an
                    // OperationInfo.
                    err.Service = tt.Y() as OperationInfo;
                }
            }
            else
            {
                Object o2 = Channel.fd("_opname", false);
                // Only a string value is used as a key; any other value leaves Service unchanged.
                if ( o2 as string != null )
                {
                    err.Service = (OperationInfo)result.OutputOptions.Parameters.x((string)o2);
                }
            }
        }

        /// <summary>
        /// Starts with no channel, output stream or operation, an empty buffer and an empty prefix
        /// table.
        /// </summary>
        public RssResponseWriter(){
            err = new MoveState();
            header_written = false;
            Channel = (AnnotationSource)null;
            OutputStream = null;

            writer = new TextBuilder();

            Object noService = null;

            err.Service = (OperationInfo)noService;

            ns = new XmlNamespaceDeclaration();
            nsco = new ArgumentTable();
        }
        void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
        {
            WriteItem(context, item);
        }

        void IFeedHandler.SetResponseHeaders(FeedContext context)
        {
            SetOperationName(context);
        }

        void IFeedHandler.CompleteWriting(FeedContext context)
        {
            EndChannel(context);
        }

    /// <summary>The operation whose info the response writes.</summary>
    private struct MoveState
    {
        internal OperationInfo Service;
    }
    }
/// <summary>
/// Exactly one of value or attr must be given when the directive is built from a node; cases are
/// tested in child order, and every case that passes runs, not only the first.
/// </summary>
internal sealed class MirorelSelectWriter : Directive, ICallNode
    {
        /// <summary>
        /// When set, the resolved match string is this template's rendered text.
        /// </summary>
        private FormatTemplate valueTemplate;
        /// <summary>
        /// Default child taken out of the node by SetChild; it runs only when no case matched.
        /// </summary>
        private DefaultHandler defaultHandler;

        private FeedNode node;

        internal sealed class SelectorHolder
        {
            internal FormatTemplate Selector;
        }

        SelectorHolder attrHolder = new MirorelSelectWriter.SelectorHolder();

        /// <summary>
        /// Attribute names are compared case-insensitively; any name other than value or attr is
        /// rejected, and so is giving neither or both.
        /// </summary>
        public MirorelSelectWriter(FeedNode feedNode)
        {
            node = feedNode;

            var ib = node.entries.CreateEnumerator();
            while (ib.HasNext() == true)
            {
                var attr = (NamedValue)ib.Next();
                var v = attr.GetLocalName();
                var vval = attr.GetContent();

                if (ByteConverter.EqualsIgnoreCase(v, "value"))
                    valueTemplate = new FormatTemplate(vval, node);
                else if (ByteConverter.EqualsIgnoreCase(v, "attr"))
                    attrHolder.Selector = new FormatTemplate(vval, node);
                else
                    throw new LocatedMirorelException("mirorel:select", "Unknown attribute " + v + ".", node);
            }

            if ( this.valueTemplate == null && attrHolder.Selector == null )
                throw new LocatedMirorelException("mirorel:select", "The parameter value OR attr must be specified for mirorel:select.", node);

            if ( this.valueTemplate != null && attrHolder.Selector != null )
                throw new LocatedMirorelException("mirorel:select", "Both value OR attr cannot be specified for mirorel:select.", node);
        }

        /// <summary>
        /// A BreakException ends only the case that raised it, and the remaining cases are still
        /// tested; a BreakException2 from any case or from the default ends the whole select.
        /// </summary>
        public void Execute(FeedContext result)
        {
            Object matchValue = null;

            bool iter_triggered = false;

            result.NotifyListener();
            result.SetDepth(node.kind);

            // First extract the value whether it's value or attr

            matchValue = ResolveValue(this, result);

            try
            {
                // Trigger matching cases first
                if ( (string)matchValue != null )
                {
                    Object children = node.GetChildren();

                    for ( var ie = ((ObjectList)children).CreateEnumerator(); ie.HasNext() == true; )
                    {
                        Object child = (FeedNode)ie.Next();

                        if ( ((FeedNode)child).tag is CaseKeyword )
                        {
                            var so = (CaseKeyword)((FeedNode)child).tag;

                            if ( so.Test(((string)matchValue), result) == true )
                            {
                                try
                                {
                                    so.Emit(result);
                                }
                                catch ( BreakException )
                                {
                                }
                                finally
                                {
                                    // Set in finally so a case counts as matched even when it
                                    // exits through a break.
                                    iter_triggered = true;
                                }

                            }
                        }
                    }
                }

                // Finally execute the default branch
                if ( iter_triggered == false )
                {
                    if ( defaultHandler != null )
                    {
                        defaultHandler.Process(result);
                    }
                }
            }
            catch ( BreakException2 )
            {
            }
        }

        /// <summary>
        /// Renders the value template when present. Otherwise it renders the attr template and
        /// splits the text at the returned position. Example: "feed.title" with position 4 reads
        /// "title" from the item created for "feed"; a position of -1 reads from the current row.
        /// </summary>
        public static string ResolveValue(MirorelSelectWriter current, FeedContext result)
        {
            object value = null;

            if ( current.valueTemplate != null )
            {
                value = current.valueTemplate.Render(result);
            }

            else
            {
                Object attrName = current.attrHolder.Selector.Render(result);
                int dot = DotIndexFinder.f<string>((string)attrName, '.', 499, 405);
                if ( dot != -1 )
                {
                    Object item = result.CreateNamedItem(ByteConverter.Substring((string)attrName, 0, dot));

                    value = ((AnnotationSource)item).H(ByteConverter.SubstringFromIndex((string)attrName, (dot + 1)));
                }
                else
                {
                    Object row = result.GetCurrentRow();
                    // dot is -1 here, so dot + 1 is 0 and the whole rendered name is used.
                    value = ((AnnotationSource)row).H(ByteConverter.SubstringFromIndex((string)attrName, (dot + 1)));
                }
            }

            // A non-null value must be a string, or the cast throws.
            Object ver_val = (string)value;

            return ver_val as string;
        }

        /// <summary>
        /// Only default-handler children are removed from the node's children and kept; all others
        /// stay for Execute and EmitCode to scan.
        /// </summary>
        public void SetChild(FeedNode child)
        {
            if ( child.tag is DefaultHandler )
            {
                node.RemoveNode(child);
                defaultHandler = (DefaultHandler)child.tag;
            }
        }

        /// <summary>
        /// Builds the directive without a node and without the exactly-one check; both templates
        /// get a null node.
        /// </summary>
        public MirorelSelectWriter(string value, string attr)
        {
            if ( value != null )
                valueTemplate = new FormatTemplate(value, null);

            if ( attr != null )
                attrHolder.Selector = new FormatTemplate(attr, null);
        }

        /// <summary>
        /// Only a DefaultCodeBuilder can generate code for this directive; any other builder is
        /// asked to report it as unsupported.
        /// </summary>
        public void Emit(CodeBuilder builder)
        {
            if ( builder is DefaultCodeBuilder )
                EmitCode(((DefaultCodeBuilder)builder));
            else
                builder.ThrowUnsupported("mirorel:select");
        }

        /// <summary>
        /// Generates an optional foundMatch flag, a string from MIRORELSelectKeyWord.Exec, an if
        /// block holding each case's match code, and then a default block guarded by the flag. The
        /// flag exists only when there is a default handler, so otherwise foundMatchVar stays null
        /// and is passed to each case as null.
        /// </summary>
        void EmitCode(DefaultCodeBuilder l)
        {
            if ( this.node != null )
            {
                l.WriteExpression(this.node).NewLine();
            }

            String foundMatchVar = null;
            if ( defaultHandler != null )
            {
                foundMatchVar = l.NextVariableIndex("foundMatch");

                l.WriteFormat("boolean {0} = false", new string[] { foundMatchVar }).EndStatement();
            }

            var matchVar = l.NextVariableIndex("matchStr");

            l.Write("String ").Write(matchVar).Write(" = MIRORELSelectKeyWord.Exec(");
            l.WriteConstructorCall("MIRORELSelectKeyWord", new object[] { valueTemplate, attrHolder.Selector }).Write(", ");
            l.WriteContext().Write(")").EndStatement();

            // The cases run in the generated code only when the resolved string is non-null, as in
            // Execute.
            l.WriteFormat("if ({0} != null) ", new string[] { matchVar }).Write("{").NewLine().Indent();

            {
                var children = node.GetChildren();

                for ( var z = ((ObjectList)(object)children).CreateEnumerator(); z.HasNext() == true; )
                {
                    Object child = (FeedNode)z.Next();

                    if ( ((FeedNode)child).tag is CaseKeyword )
                    {
                        var caseKeyword = (CaseKeyword)(child as FeedNode).tag;
                        ((CaseKeyword)caseKeyword).EmitMatch(l, matchVar as string, foundMatchVar);
                    }
                }
            }

            l.Outdent().Write("}").NewLine();

            // Run the default branch when no case matched
            if ( defaultHandler != null )
            {
                l.WriteFormat("if (!{0}) ", new string[] { foundMatchVar }).Write("{").NewLine().Indent();
                defaultHandler.Emit(l);
                l.Outdent().Write("}").NewLine();
            }
        }
        void Directive.Compile(CodeBuilder builder)
        {
            Emit(builder);
        }
        void ICallNode.AddChild(FeedNode child)
        {
            SetChild(child);
        }
    }
}
