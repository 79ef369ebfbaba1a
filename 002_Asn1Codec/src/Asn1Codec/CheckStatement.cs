#region

using System;
using System.Data;
using MelmeTro;

#endregion

namespace Asn1Codec
{
    /// <summary>
    ///     A simpler if that always performs a null comparison.
    /// </summary>
    internal sealed partial class CheckStatement : IfStatement
    {
        /// <summary>
        ///     Value to compare against null.
        /// </summary>
        private RequestState.TicketHolder checkValue;

        /// <summary>
        ///     Creates a new instance of MIRORELCheckKeyWord
        /// </summary>
        /// <param name="node">MIRORELScriptNode corresponding to the this keyword.</param>
        /// <exception cref="MIRORELException">
        ///     Some of the attributes are invalid or missing, or one or more parent keywords are
        ///     incorrect.
        /// </exception>
        public CheckStatement(PathNode2 node)
        {
            checkValue = new RequestState.TicketHolder();
            checkValue.Payload = null;

            element = node;
            elseBranch = null;

            ArrayListEnumerator attributes = element.conditions.CreateCursor();
            while (attributes.HasNext())
            {
                SettingEntry attribute = (SettingEntry)attributes.Next();
                string name = attribute.GetKey();
                string text = attribute.GetValue();

                if (ByteConverter.EqualsOrdinalIgnoreCase(name, "attr"))
                {
                    attrExpression = new FormatParser(text, element);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "item"))
                {
                    itemExpression = new FormatParser(text, element);
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "action"))
                {
                    actionName = text;
                }
                else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "value"))
                {
                    checkValue.Payload = new FormatParser(text, element);
                }
                else
                {
                    throw new SourceSyntaxException("mirorel:check", MessageFormatter.Concat<string, string, string>("Unknown attribute ", name, ".", 'ĸ', 276), element);
                }
            }

            operatorName = "hasvalue";

            if (attrExpression == null && checkValue.Payload == null)
            {
                throw new SourceSyntaxException("mirorel:check", "Attribute 'attr' or 'value' must be specified for mirorel:check.", element);
            }

            if (checkValue.Payload != null && attrExpression != null)
            {
                throw new SourceSyntaxException("mirorel:check", "If 'value' is specified 'attr' may not be specfied in mirorel:check.", element);
            }
        }

        /// <summary>
        ///     Evaluates the attribute to test against null/empty.
        /// </summary>
        /// <param name="context">page context provided to the script engine.</param>
        protected internal override bool Evaluate(RequestContext context)
        {
            return EvaluateCheck(this, context);
        }

        public static bool EvaluateCheck(CheckStatement statement, RequestContext context)
        {
            if (statement.checkValue.Payload == null)
            {
                return IfStatement.EvaluateCondition(statement, context);
            }

            string value = statement.checkValue.Payload.Render(context);
            return value != null
                && !MelmeTro.unauth_rst.StringsEqual<string, string>(value, "", 785, 876)
                && !ByteConverter.EqualsOrdinalIgnoreCase(value, "false");
        }

        public CheckStatement(string item, string name, string oper, string value, string exp, string act, string check) : base(item, name, oper, value, exp, act)
        {
            checkValue = new RequestState.TicketHolder();
            checkValue.Payload = null;

            if (check != null)
            {
                checkValue.Payload = new FormatParser(check, (PathNode2)null);
            }
        }

        /// <summary>
        ///     Generate the code that needs to be provided outside of the <c>execute()</c> function,
        ///     such as member variable and method definitions.
        /// </summary>
        public void CompileElement(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                Compile((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.ThrowUnsupported("mirorel:check");
            }
        }

        /// <summary>
        ///     Writes the condition that opens the generated block.
        /// </summary>
        /// <param name="builder">code generator to generate code to process this keyword.</param>
        protected internal override void EmitHeader(DefaultCodeBuilder builder)
        {
            builder.Write("if (MIRORELCheckKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELCheckKeyWord", new object[] { itemExpression, attrExpression, operatorName, valueExpression, expressionValue, actionName, checkValue.Payload }).Write(", ");
            builder.WriteContextVariable().Write(")) {").NewLine().Indent();
        }
    }
}
