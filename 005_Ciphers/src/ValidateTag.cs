using System;
using System.Collections;
using System.Security.Cryptography;

namespace Ciphers
{
    internal sealed partial class ValidateTag : Directive
    {
        protected internal FeedNode host;
        protected internal FormatTemplate itemValue = null;
        protected internal FormatTemplate attrValue = null;
        protected internal FormatTemplate codeValue = null;
        protected internal FormatTemplate messageValue = null;
        // constructor
        public ValidateTag(FeedNode context)
        {
            this.host = context;

            object entries = this.host.entries.CreateEnumerator();
            while ((entries as ListEnumerator).HasNext())
            {
                object entry = (entries as ListEnumerator).Next() as NamedValue;
                string name = (string)((NamedValue)entry).GetLocalName();
                IEnumerable content = ((NamedValue)entry).GetContent();
                name = CsvWriter.TransformValue<string>(name as string, 773, 799);
                if (ObjectStack.AreStringsEqual<string, string>(name as string, "item", 539, 613))
                {
                    this.itemValue = new FormatTemplate((string)content, this.host);
                }
                else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name as string, "attr", 931, 978))
                {
                    this.attrValue = new FormatTemplate((string)content, this.host);
                }
                else if (ObjectStack.AreStringsEqual<string, string>(name as string, "code", 497, 399))
                {
                    this.codeValue = new FormatTemplate((string)content, this.host);
                }
                else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name as string, "desc", 277, 356) || ZipEntryMetadata.EvaluateStringCondition<string, string>(name as string, "mes", 992, 913))
                {
                    // Both 'desc' and 'mes' set the same message template, so if both are given,
                    // the later one wins.
                    this.messageValue = new FormatTemplate((object)content as string, this.host);
                }
                else
                {
                    // Only item, attr, code, desc and mes are accepted. Any other attribute name
                    // stops parsing with an error that names the attribute.
                    throw new LocatedMirorelException("mirorel:validate", Pbkdf2.JoinStrings<string, string, string>("Unknown attribute ", name as string, ".", 'ȱ', 'ȹ'), this.host);
                }
            }

            // A tag must name 'item' or 'attr', so a tag with neither fails when it is parsed
            // rather than when it is rendered.
            if (this.attrValue == null && this.itemValue == null)
            {
                throw new LocatedMirorelException("mirorel:validate", "Attribute 'item' or 'attr' must be specified for mirorel:validate.", this.host);
            }
        }

        public void Render(FeedContext context)
        {
            context.NotifyListener();
            context.SetDepth(this.host.kind);
            ValidateValue(this, context);
        }

        public static void ValidateValue(ValidateTag tag, FeedContext context)
        {
            bool valid = true;

            // Both names start empty so that the default message can be built even when one of
            // them was never rendered.
            object attrName = "";
            IEnumerable itemName = "";

            // parse itemData, could be null
            Object itemObj = null;
            if (null != tag.itemValue)
            {
                itemName = tag.itemValue.Render(context);
                itemObj = context.TryGetItem((string)(object)itemName as string);
            }
            // parse attrData, could be null
            if (null != tag.attrValue)
            {
                attrName = tag.attrValue.Render(context);
                int dotIndex = 0;
                // A dot in the rendered attr splits it into an item and an attribute. For example,
                // "order.id" checks attribute "id" of item "order", and this item replaces any
                // item found through 'item'.
                dotIndex = DotIndexFinder.f<string>(attrName as string, '.', 77, 43);
                if (dotIndex >= 0)
                {
                    itemName = ByteConverter.Substring((string)attrName, 0, dotIndex);
                    itemObj = context.TryGetItem((string)itemName);
                    attrName = ByteConverter.SubstringFromIndex((string)attrName, dotIndex + 1);
                }
                else
                {
                    // With no dot and no 'item', the attribute is looked up on the current row.
                    if (null == tag.itemValue)
                    {
                        itemObj = context.GetCurrentRow();
                    }
                }
            }

            // check if elements exist
            if (valid && !(itemObj is AnnotationSource))
            {
                valid = false;
            }
            // With no attribute name, only the item's existence is checked.
            if (valid && !StringUtil.IsNullOrEmpty(attrName as string))
            {
                // The attribute must be present on the item and its value must not be empty.
                if (((AnnotationSource)itemObj).w(attrName as string) <= 0)
                {
                    valid = false;
                }

                if (valid)
                {
                    valid = !StringUtil.IsNullOrEmpty(((AnnotationSource)itemObj).H((string)attrName));
                }
            }


            if (!valid)
            {
                // Element not found, raise error
                object code = "mirorel:validate";
                if (null != tag.codeValue)
                    code = tag.codeValue.Render(context);
                object desc = "The ";
                // The default text names the attribute if one is given, otherwise the item. For
                // example, it reads "The id setting is required."
                if (StringUtil.IsNullOrEmpty((string)attrName))
                    desc = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)desc, (object)itemName as string, 289, 346);
                else
                    desc = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)desc, (object)attrName as string, 752, 651);
                desc = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(desc as string, " setting is required.", 920, 995);
                // A message template replaces the default text entirely. The code falls back to
                // "mirorel:validate".
                if (null != tag.messageValue)
                    desc = tag.messageValue.Render(context);

                throw new LocatedMirorelException((string)code, desc as string, tag.host);
            }
        }

        /// <summary>
        /// Templates built here have no host and skip the item/attr check, so validity rests on the
        /// caller.
        /// </summary>
        public ValidateTag(string item, string attr, string code, string message)
        {
            if (null != item)
                this.itemValue = new FormatTemplate(item, null);
            if (null != attr)
                this.attrValue = new FormatTemplate(attr, null);
            if (null != code)
                this.codeValue = new FormatTemplate(code, null);
            if (null != message)
                this.messageValue = new FormatTemplate(message, null);
        }

        public void ExecuteOn(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                this.EmitCall((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowUnsupported("mirorel:validate");
            }
        }

        /// <summary>
        /// The host expression is written before the call, and then the call receives a new
        /// MIRORELValidateKeyWord built from the four templates together with the context.
        /// </summary>
        private void EmitCall(DefaultCodeBuilder builder)
        {
            if (null != this.host)
            {
                builder.WriteExpression(this.host).NewLine();
            }

            builder.Write("MIRORELValidateKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELValidateKeyWord", new object[] { this.itemValue, this.attrValue, this.codeValue, this.messageValue }).Write(", ");
            builder.WriteContext().Write(")")
                .EndStatement();
        }
        void Directive.Execute(FeedContext context)
        {
            Render(context);
        }

        void Directive.Compile(CodeBuilder builder)
        {
            ExecuteOn(builder);
        }
    }
}
