/*
 * Implements a push keyword that sends one item through the context's base handler with a
 * temporarily replaced title and description. PushData picks the item by name or from the top of
 * the meta stack, takes the description from its attribute or from the captured output of its
 * children, swaps the values in, optionally pushes a meta item onto the input stack, processes the
 * item, and in a finally block restores the old values and pops what it pushed. GenerateDefault
 * emits a MIRORELPushKeyWord.Exec call, generating children into an execChildren method when there
 * are any.
 */
namespace SqlFunctions {
    using System;

    internal sealed class PushTag : KeywordBase {
        private FormatTemplate encoding;

        private FormatTemplate description;

        private FormatTemplate item;

        private FormatTemplate meta;

        private FormatTemplate title;

        /// <summary>
        /// Set on every PushData call, so it holds the item of the most recent push.
        /// </summary>
        private AttributeItem currentItem;

        private XmlElementNode element;

        /// <summary>
        /// When set, replaces the element's children as the source of the captured description.
        /// </summary>
        private ChildAction childAction = null;

        public PushTag(XmlElementNode node) {
            element = node;
            ListEnumerator attributes = element.Attributes.CreateReader();
            while (attributes.HasMore()) {
                XmlAttributeNode attribute = (XmlAttributeNode)attributes.NextItem();
                string name = attribute.GetLocalName();
                string value = attribute.GetValue();
                // item and title must match exactly, ignoring case, while the other three accept
                // any name starting with their prefix, so desc, descr and description all set the
                // description; a repeated kind overwrites the earlier one.
                if (StringUtil.EqualsIgnoreCase(name, "item")) {
                    item = new FormatTemplate(value, element);
                } else if (StringUtil.EqualsIgnoreCase(name, "title")) {
                    title = new FormatTemplate(value, element);
                } else if (name.ToLower().StartsWith("desc")) {
                    this.description = new FormatTemplate(value, element);
                } else if (name.ToLower().StartsWith("meta")) {
                    this.meta = new FormatTemplate(value, element);
                } else if (name.ToLower().StartsWith("encod")) {
                    encoding = new FormatTemplate(value, element);
                } else {
                    throw new LocatedMirorelException(
                          "mirorel:push",
                          "Unknown attribute " + name + ".",
                          element);
                }
            }
        }

        public void Execute(RequestContext context) {
            context.FlushSettings();
            context.SetStatusCode(element.Depth);
            PushData(this, context);
        }

        public static void PushData(PushTag tag, RequestContext context) {
            bool useEvdeFen = false;
            string descriptionText = null;
            string titleText = null;
            ObjectList previousDescription = null;
            ObjectList previousTitle = null;
            // Only an encoding that evaluates to evdefen, in any case, sets the flag; any other
            // value is ignored.
            if (tag.encoding != null &&
                tag.encoding.Evaluate(context).ToLower().Equals("evdefen")) {
                useEvdeFen = true;
            }
            if (tag.item != null) {
                tag.currentItem = context.ResolveItem(tag.item.Evaluate(context));
                if (tag.currentItem == null) {
                    // An item name that resolves to nothing is an error; the name is evaluated
                    // again for the message.
                    throw new LocatedMirorelException(
                          "mirorel:push",
                          "No such item " + tag.item.Evaluate(context),
                          tag.element);
                }
            } else {
                // Without an item attribute the target is the item on top of the meta stack.
                tag.currentItem = context.PeekMeta();
            }
            if (tag.title != null) {
                titleText = tag.title.Evaluate(context);
            }
            // With no description attribute, the children's output becomes the description.
            if (tag.description == null) {
                StreamWrapper previousStream = null;
                try {
                    try {
                        MemoryBuffer capture = new MemoryBuffer();
                        previousStream = context.GetStreamField();
                        // Redirecting the input stream to a memory buffer captures everything the
                        // children print; the bytes are then copied to the previous stream so the
                        // output still appears where it would have gone.
                        context.SetInputStream(capture);
                        tag.ExecuteChildren(context);
                        byte[] bytes = capture.GetBytes();
                        if (bytes.Length > 0) {
                            if (previousStream != null) {
                                previousStream.Write(bytes);
                            }
                            descriptionText = ByteConverter.ToText(bytes);
                        }
                    } catch (System.IO.IOException) {
                        throw new LocatedMirorelException(
                              "mirorel:push",
                              "Unable to write to the template stream.",
                              tag.element);
                    }
                }
                finally {
                    // The original stream is restored even if a child throws, and empty captured
                    // text becomes null so that no description is replaced.
                    context.SetInputStream(previousStream);
                    if (descriptionText != null && descriptionText.Equals("")) {
                        descriptionText = null;
                    }
                }
            } else {
                descriptionText = tag.description.Evaluate(context);
            }
            if (descriptionText != null) {
                // Old values are saved before each replacement so the finally block can put them
                // back.
                previousDescription =
                      tag.currentItem.FindValues(
                          "rss:description",
                          false);
                tag.currentItem.ReplaceAttr("rss:description", descriptionText);
            }
            if (titleText != null) {
                previousTitle = tag.currentItem.FindValues("rss:title", false);
                tag.currentItem.ReplaceAttr("rss:title", titleText);
            }
            if (useEvdeFen) {
                tag.currentItem.ReplaceAttr("_evdefen_description", "true");
            }
            AttributeItem metaItem = null;
            if (tag.meta != null) {
                metaItem = context.ResolveItem(tag.meta.Evaluate(context));
            }
            // A meta item is pushed only if one resolved, which keeps the PopInput below balanced.
            if (metaItem != null) {
                context.PushInput(metaItem);
            }
            try {
                context.ProcessWithBaseHandler(tag.currentItem);
            }
            finally {
                // Restoration runs even when processing throws, and only for the values actually
                // replaced.
                if (descriptionText != null) {
                    tag.currentItem.ReplaceAttrValues(
                          "rss:description",
                          previousDescription);
                }
                if (titleText != null) {
                    tag.currentItem.ReplaceAttrValues(
                          "rss:title",
                          previousTitle);
                }
                if (metaItem != null) {
                    context.PopInput();
                }
            }
        }

        protected internal void ExecuteChildren(RequestContext context) {
            // Children whose UserData holds no keyword are skipped.
            if (childAction != null) {
                childAction.Invoke(context);
            } else if (element != null) {
                ListEnumerator children = element.GetChildren().CreateReader();
                while (children.HasMore()) {
                    XmlElementNode child = (XmlElementNode)children.NextItem();
                    KeywordBase keyword = (KeywordBase)child.UserData;
                    if (keyword != null) {
                        keyword.Execute(context);
                    }
                }
            }
        }

        public void GenerateCode(CodeBuilderBase builder) {
            if (builder is DefaultCodeBuilder) {
                GenerateDefault((DefaultCodeBuilder)builder);
            } else {
                builder.ThrowNotSupported("mirorel:push");
            }
        }

        private void GenerateDefault(DefaultCodeBuilder builder) {
            if (element != null) {
                builder.WriteDescription(element).NewLine();
            }
            builder.Write("MIRORELPushKeyWord.Exec(");
            object[] arguments = new object[5];
            arguments[0] = item;
            arguments[1] = title;
            arguments[2] = this.description;
            arguments[3] = this.meta;
            arguments[4] = encoding;
            builder.WriteConstructorCall("MIRORELPushKeyWord", arguments);
            ObjectList children = element.GetChildren();
            // With no children the call ends without a body; otherwise the generated text defines
            // execChildren, taking a new context variable, and generates each child's code inside
            // it.
            if (children.GetCount() <= 0) {
                builder.RemoveChars(1).Write("/*#, null#*/)");
            } else {
                builder.RemoveChars(1).Write("/*@*/) {/*@*/").NewLine().Indent();
                builder.Write(
                        "/*@*/protected void execChildre" +
                        "n/*@*//*#, delegate#*/(MIRORELIntC" +
                        "ontext ").Write(builder.NewContextVariable()).Write(
                                               ") throws" +
                                               " MIRORELExcep" +
                                               "tion {").NewLine()
                    .Indent();
                ListEnumerator reader = children.CreateReader();
                while (reader.HasMore()) {
                    XmlElementNode child = (XmlElementNode)reader.NextItem();
                    KeywordBase keyword = (KeywordBase)child.UserData;
                    if (keyword != null) {
                        keyword.GenerateCode(builder);
                    }
                }
                builder.Outdent().Write("}").NewLine();
                // PopContext comes after the method body so the closing WriteContext below uses
                // the outer context rather than the one from NewContextVariable.
                builder.PopContext();
                builder.Outdent().Write(
                        "/*@*/}/*@*//*#)#*/");
            }
            builder.Write(", ");
            builder.WriteContext().Write(")").EndStatement();
        }
    }
}
