using System;
using System.Runtime.InteropServices;
using MelmeTro;

namespace Ciphers
{
    /// <summary>
    /// Handles mirorel:unset: removes an attribute from an item, or removes a whole named item.
    /// </summary>
    internal sealed partial class UnsetElement : Directive
    {
        private FormatTemplate namespaceTemplate;

        private FeedNode node;

        private ProxyConfig.ProxyPair target = new ProxyConfig.ProxyPair();

        public UnsetElement(FeedNode node)
        {
            this.node = node;
            for (ListEnumerator enumerator = (ListEnumerator)this.node.entries.CreateEnumerator(); enumerator.HasNext(); )
            {
                NamedValue entry = (NamedValue)enumerator.Next();
                string name = entry.GetLocalName();
                string value = entry.GetContent();
                if (ByteConverter.EqualsIgnoreCase(name, "item"))
                {
                    this.target.First = new FormatTemplate(value, this.node);
                }
                else if (ByteConverter.EqualsIgnoreCase(name, "attr"))
                {
                    this.target.Second = new FormatTemplate(value, this.node);
                }
                else if (ByteConverter.EqualsIgnoreCase(name, "ns"))
                {
                    this.namespaceTemplate = new FormatTemplate(value, this.node);
                }
                else
                {
                    throw new LocatedMirorelException("mirorel:unset", "Unknown attribute \"" + name + "\".", this.node);
                }
            }
        }

        public void Execute(FeedContext context)
        {
            context.NotifyListener();
            context.SetDepth(this.node.kind);
            UnsetElement.Unset(this, context);
        }

        public static void Unset(UnsetElement element, FeedContext context)
        {
            // Without an item attribute the pending row is the target.
            AnnotationSource item = null;
            string attribute = null;
            bool hasItem = element.target.First != null;
            if (hasItem)
            {
                item = context.TryGetItem(element.target.First.Render(context));
            }
            else
            {
                item = context.GetPendingRow();
            }
            bool hasAttribute = element.target.Second != null;
            if (hasAttribute)
            {
                attribute = element.target.Second.Render(context);
                // A dotted attr such as "a.b" overrides the item: item a is looked up and
                // attribute b is removed.
                int dotIndex = DotIndexFinder.f<string>(attribute, '.', 208, 182);
                bool hasDot = dotIndex != -1;
                if (hasDot)
                {
                    item = context.TryGetItem(attribute.Substring(0, dotIndex));
                    attribute = attribute.Substring(dotIndex + 1);
                }
            }
            bool hasNamespace = element.namespaceTemplate != null;
            if (hasNamespace)
            {
                XmlNamespaceDeclaration declaration = new XmlNamespaceDeclaration(element.namespaceTemplate.Render(context));
                // The namespace is declared on the item, when there is one, before the removal.
                if (item != null)
                {
                    item.ko(declaration.Prefix, declaration.Uri);
                }
            }
            bool hasTarget = item != null;
            if (hasTarget)
            {
                bool removeAttribute = attribute != null;
                if (removeAttribute)
                {
                    item.vm(attribute);
                }
                else
                {
                    // Without attr, only an explicitly named item is removed; the pending row is
                    // never removed as a whole.
                    bool removeItem = element.target.First != null;
                    if (removeItem)
                    {
                        // Items whose names start with an underscore cannot be deleted.
                        bool reserved = ZipEntryMetadata.EvaluateStringCondition<string, string>(element.target.First.Render(context), "_", 111, 30);
                        if (reserved)
                        {
                            // The item template is rendered again for the message and for the
                            // removal, so it is evaluated up to three times.
                            throw new LocatedMirorelException("mirorel:unset", "You cannot delete an item whose name start with _ :" + element.target.First.Render(context), element.node);
                        }
                        context.RemoveItem(element.target.First.Render(context));
                    }
                }
            }
        }

        public UnsetElement(string item, string attribute, string namespaceDeclaration)
        {
            if (item != null)
            {
                this.target.First = new FormatTemplate(item, null);
            }
            if (attribute != null)
            {
                this.target.Second = new FormatTemplate(attribute, null);
            }
            if (namespaceDeclaration != null)
            {
                this.namespaceTemplate = new FormatTemplate(namespaceDeclaration, null);
            }
        }

        public void Emit(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                this.EmitDefault((DefaultCodeBuilder)builder);
                return;
            }
            builder.ThrowUnsupported("mirorel:unset");
        }

        private void EmitDefault(DefaultCodeBuilder builder)
        {
            bool hasNode = this.node != null;
            if (hasNode)
            {
                builder.WriteExpression(this.node).NewLine();
            }
            builder.Write("MIRORELUnsetKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELUnsetKeyWord", new object[]
            {
                this.target.First,
                this.target.Second,
                this.namespaceTemplate
            }).Write(", ");
            builder.WriteContext().Write(")").EndStatement();
        }
        void Directive.Compile(CodeBuilder builder)
        {
            Emit(builder);
        }
    }
}
