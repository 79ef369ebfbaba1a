/*
 * Runs a custom keyword element as a named function call. The constructor finds the function name
 * in the shared cache under the element's namespace URI, and compiles each attribute into a
 * FormatTemplate keyed by its local name. Execute evaluates these templates into a fresh item
 * whose parent is the current output, then runs the function with it. Generate emits equivalent
 * code, for DefaultCodeBuilder only.
 */
using System;

namespace SqlFunctions
{
    internal sealed class KeywordStatement : KeywordBase
    {
        private XmlElementNode element;
        protected internal TypedHashtable<string, FormatTemplate> aliases = new TypedHashtable<string, FormatTemplate>();
        protected internal string keywordName = "";

        public KeywordStatement(XmlElementNode node)
        {
            element = node;
            keywordName = (string)EngineHost.GetSharedCache().Get(element.GetNamespaceUri());
            try
            {
                ListEnumerator attributes = node.Attributes.CreateReader();
                while (attributes.HasMore())
                {
                    XmlAttributeNode attribute = (XmlAttributeNode)attributes.NextItem();
                    string name = attribute.GetLocalName();
                    string value = attribute.GetValue();
                    // Replace keeps one template per local name, so if two attributes share a
                    // local name in different namespaces, the later one wins.
                    aliases.Replace(name, new FormatTemplate(value, element));
                }
            }
            catch (NamedException ex)
            {
                // Template parse errors are rethrown with the element's location attached.
                throw new LocatedMirorelException("mirorel:" + keywordName, "Unable to parse keyword: " + ex.GetMessage(), element);
            }
        }

        public void Execute(RequestContext context)
        {
            context.FlushSettings();
            context.SetStatusCode(element.Depth);
            // The status code is set to the element's Depth before the aliases run, the same way
            // as in BreakStatement.
            ExecuteAliases(this, context);
        }

        public static void ExecuteAliases(KeywordStatement keyword, RequestContext context)
        {
            AttributeItem output = context.PeekOutput();
            AttributeItem item = context.NewItem();
            ListEnumerator names = Utilities.GetRecords<string, FormatTemplate>(keyword.aliases);
            while (names.HasMore())
            {
                string name = (string)names.NextItem();
                FormatTemplate template = keyword.aliases.Get(name);
                item.SetAttr(name, template.Evaluate(context));
            }
            item.AddParent(output);
            context.RunNamedFunction(keyword.keywordName, item, null, null, null);
        }

        public void Generate(CodeBuilderBase builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                WriteExecCall((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowNotSupported("mirorel:alias");
            }
        }

        private void WriteExecCall(DefaultCodeBuilder builder)
        {
            // The array has one slot for the keyword name plus a name and template pair per alias.
            // With two aliases it is [keywordName, name1, template1, name2, template2], five
            // entries.
            object[] arguments = new object[aliases.Size() * 2 + 1];
            arguments[0] = keywordName;
            int index = 1;
            ListEnumerator names = Utilities.GetRecords<string, FormatTemplate>(aliases);
            while (names.HasMore())
            {
                string name = (string)names.NextItem();
                // Each template is emitted through its ToString form.
                string template = aliases.Get(name).ToString();
                arguments[index++] = name;
                arguments[index++] = template;
            }
            builder.Write("MIRORELAliasKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELAliasKeyWord", arguments).Write(", ");
            builder.WriteContext().Write(")").EndStatement();
        }
    }
}
