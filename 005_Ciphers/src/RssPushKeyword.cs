/*
 * Runs a push directive: it picks a target item, temporarily overrides that item's rss:description
 * and rss:title attributes, optionally pushes a meta item, and runs the context's top function on
 * the item before restoring everything. Settings come either from a FeedNode's attributes, where
 * an unknown attribute throws, or from the string constructor, which also accepts an optional
 * handler. When no description template is given, the description is captured by redirecting the
 * context's base stream into a buffer while the handler or child directives run. Emit produces
 * source text that calls MIRORELPushKeyWord.Exec with the same five templates and an execChildren
 * body compiled from the child directives.
 */
using MelmeTro;
using System;

namespace Ciphers
{
    sealed partial class RssPushKeyword : Directive
    {
        /// <summary>
        /// When this renders to a value matching "evdefen" through ObjectStack.AreStringsEqual,
        /// WriteItem flags the item with _evdefen_description.
        /// </summary>
        private FormatTemplate encodingTemplate;
        private FormatTemplate descriptionTemplate;
        private FormatTemplate metaTemplate;
        private FormatTemplate titleTemplate;
        /// <summary>
        /// Overwritten on every WriteItem call with the item the directive acts on.
        /// </summary>
        private AnnotationSource currentItem;
        private FeedNode node;
        /// <summary>
        /// Holds the item template and the optional handler that WriteChildren prefers over the
        /// node's children.
        /// </summary>
        private ListSorter.State state;

        public RssPushKeyword(FeedNode node)
        {
            this.state = new ListSorter.State();
            // With no handler, WriteChildren walks the node's child directives instead.
            this.state.Handler = null;
            this.node = node;
            // The branches are tested in order and the first match wins. "item" and "title" are
            // compared case-insensitively; the other names are compared through helper calls.
            ListEnumerator enumerator = (ListEnumerator)this.node.entries.CreateEnumerator();
            while (enumerator.HasNext())
            {
                NamedValue entry = (NamedValue)enumerator.Next();
                string name = entry.GetLocalName();
                string value = entry.GetContent();
                if (ByteConverter.EqualsIgnoreCase(name, "item"))
                {
                    this.state.ItemTemplate = new FormatTemplate(value, this.node);
                }
                else if (ByteConverter.EqualsIgnoreCase(name, "title"))
                {
                    this.titleTemplate = new FormatTemplate(value, this.node);
                }
                else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(CsvWriter.TransformValue<string>(name, 597, 591), "desc", 865, 784))
                {
                    this.descriptionTemplate = new FormatTemplate(value, this.node);
                }
                else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(CsvWriter.TransformValue<string>(name, 107, 113), "meta", 879, 798))
                {
                    this.metaTemplate = new FormatTemplate(value, this.node);
                }
                else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(CsvWriter.TransformValue<string>(name, 349, 327), "encod", 784, 865))
                {
                    this.encodingTemplate = new FormatTemplate(value, this.node);
                }
                else
                {
                    // Any attribute that matches no branch aborts construction, and the exception
                    // carries the node so the error can be located.
                    throw new LocatedMirorelException("mirorel:push", string.Concat("Unknown attribute ", name, "."), this.node);
                }
            }
        }

        public void WriteTo(FeedContext context)
        {
            // The listener is notified and the depth is set from the node kind before any item
            // work starts.
            context.NotifyListener();
            context.SetDepth(this.node.kind);
            RssPushKeyword.WriteItem(this, context);
        }

        public static void WriteItem(RssPushKeyword keyword, FeedContext context)
        {
            bool useEvdeFen = false;
            string description = null;
            string title = null;
            object previousDescription = null;
            object previousTitle = null;

            // The encoding template is rendered again on each call, so its result can differ from
            // one run to the next.
            if (keyword.encodingTemplate != null && ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(keyword.encodingTemplate.Render(context), 815, 821), "evdefen", 560, 590))
            {
                useEvdeFen = true;
            }
            if (keyword.state.ItemTemplate != null)
            {
                // The item template renders to a name that is looked up in the context. A missing
                // item is an error here, unlike a missing meta item.
                keyword.currentItem = context.TryGetItem(keyword.state.ItemTemplate.Render(context));
                if (keyword.currentItem == null)
                {
                    throw new LocatedMirorelException("mirorel:push", MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("No such item ", keyword.state.ItemTemplate.Render(context), 478, 421), keyword.node);
                }
            }
            else
            {
                // Without an item template, the pending row is the target.
                keyword.currentItem = context.GetPendingRow();
            }
            if (keyword.titleTemplate != null)
            {
                title = keyword.titleTemplate.Render(context);
            }
            if (keyword.descriptionTemplate == null)
            {
                StreamWrapper previousStream = null;
                try
                {
                    ExecBuffer buffer = new ExecBuffer();
                    previousStream = context.GetBaseStream();
                    // The buffer stays installed while the handler or children run, so everything
                    // they write is captured.
                    context.SetBaseStream(buffer);
                    keyword.WriteChildren(context);
                    byte[] bytes = buffer.ToBytes();
                    // Empty output leaves description null, so the rss:description attribute is
                    // left untouched.
                    if (bytes.Length > 0)
                    {
                        if (previousStream != null)
                        {
                            // The captured bytes are also passed on to the stream that was active
                            // before, so the children's output still reaches it.
                            previousStream.Write(bytes);
                        }
                        description = Asn1Codec.PemEncodingHelper.DecodeDefault(bytes);
                    }
                }
                catch (System.IO.IOException)
                {
                    // An IOException during capture is rethrown as a located directive error.
                    throw new LocatedMirorelException("mirorel:push", "Unable to write to the template stream.", keyword.node);
                }
                finally
                {
                    // The base stream is restored even on failure. A decoded empty string is then
                    // treated as no description.
                    context.SetBaseStream(previousStream);
                    if (description != null && ObjectStack.AreStringsEqual<string, string>(description, "", 421, 475))
                    {
                        description = null;
                    }
                }
            }
            else
            {
                description = keyword.descriptionTemplate.Render(context);
            }
            if (description != null)
            {
                // The old value is saved before it is overwritten so the finally block can put it
                // back.
                previousDescription = keyword.currentItem.GetAttributeValues("rss:description", false);
                keyword.currentItem.SetAttribute("rss:description", description);
            }
            if (title != null)
            {
                previousTitle = keyword.currentItem.GetAttributeValues("rss:title", false);
                keyword.currentItem.SetAttribute("rss:title", title);
            }
            if (useEvdeFen)
            {
                // This flag is set on the item and is not reverted in the finally block.
                keyword.currentItem.SetAttribute("_evdefen_description", "true");
            }
            AnnotationSource meta = null;
            if (keyword.metaTemplate != null)
            {
                // A meta name that resolves to no item is silently ignored.
                meta = context.TryGetItem(keyword.metaTemplate.Render(context));
            }
            if (meta != null)
            {
                // The meta item is pushed only when it was found, and is matched by PopItem in the
                // finally block.
                context.PushItem(meta);
            }
            try
            {
                // The top function sees the item with the overridden title and description in
                // place.
                context.RunTopFunction(keyword.currentItem);
            }
            finally
            {
                if (description != null)
                {
                    // Restores the saved values. Example: with both templates set, the item's
                    // earlier rss:title and rss:description are written back after the run.
                    keyword.currentItem.SetAttribute("rss:description", previousDescription as ObjectList);
                }
                if (title != null)
                {
                    keyword.currentItem.SetAttribute("rss:title", previousTitle as ObjectList);
                }
                if (meta != null)
                {
                    context.PopItem();
                }
            }
        }

        /// <summary>
        /// Prefers the handler. Otherwise it executes each child's Directive tag in order, skips
        /// children without a tag, and does nothing when there is no node.
        /// </summary>
        protected internal void WriteChildren(FeedContext context)
        {
            if (this.state.Handler != null)
            {
                this.state.Handler.Invoke(context);
            }
            else
            {
                if (this.node == null)
                {
                    return;
                }
                ObjectList children = (object)this.node.GetChildren() as ObjectList;
                ListEnumerator enumerator = (ListEnumerator)children.CreateEnumerator();
                while (enumerator.HasNext())
                {
                    FeedNode child = (FeedNode)enumerator.Next();
                    Directive directive = (Directive)child.tag;
                    if (directive != null)
                    {
                        directive.Execute(context);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the directive in code. A null argument leaves its template unset, which WriteItem
        /// treats as absent, and the templates are created without a node.
        /// </summary>
        public RssPushKeyword(string item, string title, string description, string meta, string encoding, EnumCallback handler)
        {
            this.state = new ListSorter.State();
            this.state.Handler = handler;
            if (item != null)
            {
                this.state.ItemTemplate = new FormatTemplate(item, (FeedNode)null);
            }
            if (title != null)
            {
                this.titleTemplate = new FormatTemplate(title, (FeedNode)null);
            }
            if (description != null)
            {
                this.descriptionTemplate = new FormatTemplate(description, (FeedNode)null);
            }
            if (meta != null)
            {
                this.metaTemplate = new FormatTemplate(meta, (FeedNode)null);
            }
            if (encoding != null)
            {
                this.encodingTemplate = new FormatTemplate(encoding, (FeedNode)null);
            }
        }

        /// <summary>
        /// Code generation is supported only for DefaultCodeBuilder. Any other builder reports
        /// mirorel:push as unsupported.
        /// </summary>
        public void Emit(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                this.EmitCode((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowUnsupported("mirorel:push");
            }
        }

        private void EmitCode(DefaultCodeBuilder builder)
        {
            if (this.node != null)
            {
                // The node expression is written before the call.
                builder.WriteExpression(this.node).NewLine();
            }
            builder.Write("MIRORELPushKeyWord.Exec(");
            // The argument order (item, title, description, meta, encoding) matches the string
            // constructor.
            builder.WriteConstructorCall("MIRORELPushKeyWord", new object[]
            {
                this.state.ItemTemplate,
                this.titleTemplate,
                this.descriptionTemplate,
                this.metaTemplate,
                this.encodingTemplate
            });
            ObjectList children = (object)this.node.GetChildren() as ObjectList;
            if (children.GetCount() > 0)
            {
                // When there are children, Backtrack(1) is called and the constructor call then
                // gets a body that overrides execChildren, with each child's directive compiled
                // into it.
                builder.Backtrack(1).Write("/*@*/) {/*@*/").NewLine().Indent();
                builder.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.NextContextName()).Write(") throws MIRORELException {").NewLine().Indent();
                ListEnumerator enumerator = (ListEnumerator)children.CreateEnumerator();
                while (enumerator.HasNext())
                {
                    FeedNode child = (FeedNode)enumerator.Next();
                    Directive directive = (Directive)child.tag;
                    if (directive != null)
                    {
                        directive.Compile(builder);
                    }
                }
                builder.Outdent().Write("}").NewLine();
                builder.GetContextVariable();
                builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
            }
            else
            {
                // Without children, a null marker stands in place of the children body.
                builder.Backtrack(1).Write("/*#, null#*/)");
            }
            builder.Write(", ");
            // The context is the final argument to Exec.
            builder.WriteContext().Write(")").EndStatement();
        }

        /// <summary>
        /// Runs this directive by forwarding to WriteTo.
        /// </summary>
        void Directive.Execute(FeedContext context)
        {
            WriteTo(context);
        }

        /// <summary>
        /// Compiles this directive by forwarding to Emit.
        /// </summary>
        void Directive.Compile(CodeBuilder builder)
        {
            Emit(builder);
        }
    }
}
