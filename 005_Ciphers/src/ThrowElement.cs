using System;
using MelmeTro;

namespace Ciphers
{

    /// <summary>
    /// Handles mirorel:throw, raising a located error from a code, a description and details, each
    /// rendered as a template at run time.
    /// </summary>
    internal sealed class ThrowElement : Directive
    {
        private FormatTemplate code;

        private FormatTemplate description;

        private FeedNode node;

        private MirorelSelectWriter.SelectorHolder details = new MirorelSelectWriter.SelectorHolder();

        public ThrowElement(FeedNode node)
        {
            this.node = node;
            for (ListEnumerator enumerator = (ListEnumerator)this.node.entries.CreateEnumerator(); enumerator.HasNext(); )
            {
                NamedValue entry = (NamedValue)enumerator.Next();
                string name = entry.GetLocalName();
                string value = entry.GetContent();
                // Attribute names other than code, desc, mes and details are rejected, so a
                // misspelt attribute fails when the script is loaded rather than being ignored.
                if (ObjectStack.AreStringsEqual<string, string>(name, "code", 417, 479))
                {
                    this.code = new FormatTemplate(value, this.node);
                }
                else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "desc", 302, 351) || ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "mes", 741, 660))
                {
                    this.description = new FormatTemplate(value, this.node);
                }
                else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, "details", 696, 713))
                {
                    this.details.Selector = new FormatTemplate(value, this.node);
                }
                else
                {
                    throw new LocatedMirorelException("mirorel:throw", "Unknown attribute " + name + ".", this.node);
                }
            }
            // code is the only required attribute; the description and details fall back to empty
            // templates.
            if (this.code == null)
            {
                throw new LocatedMirorelException("mirorel:throw", "Attribute code must be specified.", this.node);
            }
            bool missing = this.description == null;
            if (missing)
            {
                this.description = new FormatTemplate("", this.node);
            }
            missing = this.details.Selector == null;
            if (missing)
            {
                this.details.Selector = new FormatTemplate("", this.node);
            }
        }

        public void Execute(FeedContext context)
        {
            context.NotifyListener();
            context.SetDepth(this.node.kind);
            ThrowElement.ThrowException(this, context);
        }

        public static void ThrowException(ThrowElement element, FeedContext context)
        {
            // The templates are rendered only now, so the error text reflects values in the
            // context at the moment of the throw.
            LocatedMirorelException exception = new LocatedMirorelException(element.code.Render(context), element.description.Render(context), element.node);
            NumericTextNode.ApplyDetails<MelmeTro.MIRORELException, string>(exception, element.details.Selector.Render(context), 284, 'ű');
            throw exception;
        }

        /// <summary>
        /// This constructor leaves node null and also leaves any null argument's template unset.
        /// </summary>
        public ThrowElement(string code, string description, string details)
        {
            bool present = code != null;
            if (present)
            {
                this.code = new FormatTemplate(code, null);
            }
            present = description != null;
            if (present)
            {
                this.description = new FormatTemplate(description, null);
            }
            present = details != null;
            if (present)
            {
                this.details.Selector = new FormatTemplate(details, null);
            }
        }

        public void Emit(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                this.EmitDefault((DefaultCodeBuilder)builder);
                return;
            }
            builder.ThrowUnsupported("mirorel:throw");
        }

        private void EmitDefault(DefaultCodeBuilder builder)
        {
            // node is null for an element built from strings, so no source expression is written
            // for it.
            bool hasNode = this.node != null;
            if (hasNode)
            {
                builder.WriteExpression(this.node).NewLine();
            }
            builder.Write("MIRORELThrowKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELThrowKeyWord", new object[]
            {
                this.code,
                this.description,
                this.details.Selector
            }).Write(", ");
            builder.WriteContext().Write(")").EndStatement();
        }
        void Directive.Compile(CodeBuilder builder)
        {
            Emit(builder);
        }
    }
}
