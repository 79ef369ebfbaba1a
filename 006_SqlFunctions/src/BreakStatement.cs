/*
 * Implements mirorel:break, which takes no attributes. At run time it records the element's
 * position and throws BreakOutsideLoopException. In generated code it emits a throw of the break
 * exception, which only DefaultCodeBuilder supports.
 */
namespace SqlFunctions
{
    internal sealed class BreakStatement : KeywordBase
    {
        private XmlElementNode element;

        public BreakStatement(XmlElementNode node)
        {
            element = node;
            // Any attribute at all is rejected at construction; a null attribute list counts as
            // none.
            if (node.Attributes != null && node.Attributes.GetCount() != 0)
            {
                throw new LocatedMirorelException("mirorel:break", "mirorel:break should not have any attributes.", element);
            }
        }

        public void Execute(RequestContext context)
        {
            context.FlushSettings();
            // Depth is the same value that LocatedMirorelException turns into a line number.
            context.SetStatusCode(element.Depth);
            // Execute never returns normally; the break leaves through this exception.
            throw new BreakOutsideLoopException(element);
        }

        public void Generate(CodeBuilderBase builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                GenerateThrow((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowNotSupported("mirorel:break");
            }
        }

        private void GenerateThrow(DefaultCodeBuilder builder)
        {
            // The description line is written only when there is an element.
            if (element != null)
            {
                builder.WriteDescription(element).NewLine();
            }
            builder.Write("throw new MIRORELBreakException(null)").EndStatement();
        }
    }
}
