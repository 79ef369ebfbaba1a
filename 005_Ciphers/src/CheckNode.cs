/*
 * Parses a mirorel:check element into a conditional node, tests it at run time and emits matching
 * code. The element constructor reads the tag's attributes into templates and requires exactly one
 * of 'attr' and 'value'. Check delegates to IsValueTrue, which renders the value template when one
 * is set and otherwise falls back to the inherited IfKeyword evaluation. EmitTo accepts only a
 * DefaultCodeBuilder, and EmitHeader writes an if statement that calls the runtime check with the
 * same fields.
 */
using System;
namespace Ciphers
{
    internal sealed partial class CheckNode : IfKeyword
    {
        /// <summary>
        /// Template from the 'value' attribute. When set, the check is decided by its rendered text
        /// instead of the attribute test, and the element constructor rejects it together with
        /// attributeName.
        /// </summary>
        private FormatTemplate valueExpression = null;
        public CheckNode(FeedNode tm)
        {
            element = tm;
            elseBranch = null;
            // Attribute names are matched case-insensitively, and any name other than attr, item,
            // action or value stops construction with an error located at the element.
            ListEnumerator attributes = (ListEnumerator)element.entries.CreateEnumerator();
            while (attributes.HasNext())
            {
                NamedValue i = (NamedValue)attributes.Next();
                string name = (string)(object)i.GetLocalName();
                string value = (string)(object)i.GetContent();
                if (ByteConverter.EqualsIgnoreCase(name, "attr"))
                {
                    attributeName = new FormatTemplate(value, element);
                }
                else
                {
                    if (ByteConverter.EqualsIgnoreCase(name, "item"))
                    {
                        itemName = new FormatTemplate(value, element);
                    }
                    else
                    {
                        if (ByteConverter.EqualsIgnoreCase(name, "action"))
                        {
                            base.action = value;
                        }
                        else
                        {
                            if (ByteConverter.EqualsIgnoreCase(name, "value"))
                            {
                                valueExpression = new FormatTemplate(value, element);
                            }
                            else
                            {
                                throw new LocatedMirorelException("mirorel:check", "Unknown attribute " + name + ".", element);
                            }
                        }
                    }
                }
            }

            // No attribute sets the operator, so every check parsed from markup uses hasvalue.
            operatorName = "hasvalue";
            // Exactly one of 'attr' and 'value' must be given: neither fails here, and both fail
            // in the next test.
            if (attributeName == null && valueExpression == null)
            {
                throw new LocatedMirorelException("mirorel:check", "Attribute 'attr' or 'value' must be specified for mirorel:check.", element);
            }

            if (valueExpression != null && attributeName != null)
            {
                throw new LocatedMirorelException("mirorel:check", "If 'value' is specified 'attr' may not be specfied in mirorel:check.", element);
            }
        }

        protected internal override bool Check(FeedContext d)
        {
            bool ir = IsValueTrue(this, d);
            return ir;
        }

        public static bool IsValueTrue(CheckNode s, FeedContext esn)
        {
            bool ir;
            // Without a value template, the result comes from IfKeyword.Evaluate using the
            // inherited item, attribute and operator fields.
            if (s.valueExpression == null)
            {
                ir = IfKeyword.Evaluate(s, esn);
                return ir;
            }

            System.Object r = s.valueExpression.Render(esn);
            System.String text = r as System.String;
            // Rendered output counts as false when it is not a string, is empty, or equals "false"
            // in any letter case. For example, "FALSE" gives false, while "0" or "no" give true.
            if (text == null || text.Length == 0 || ByteConverter.EqualsIgnoreCase(text, "false"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a check from plain strings: the first six go to the base constructor, and a null
        /// vz leaves the value template unset, which selects the attribute test. This constructor
        /// does not apply the attr/value rule, and the template is built without an element.
        /// </summary>
        public CheckNode(System.String pfn, System.String sz, System.String g, System.String rsbi, System.String os, System.String ltg, System.String vz) : base(pfn, sz, g, rsbi, os, ltg)
        {
            if (vz != null)
            {
                valueExpression = new FormatTemplate(vz, (FeedNode)null);
            }
        }

        public void EmitTo(CodeBuilder sa)
        {
            // Any other builder is passed to ThrowUnsupported; the return only runs if that call
            // comes back.
            if (!(sa is DefaultCodeBuilder))
            {
                sa.ThrowUnsupported("mirorel:check");
                return;
            }

            Emit((DefaultCodeBuilder)sa);
        }

        protected internal override void EmitHeader(DefaultCodeBuilder sa)
        {
            sa.Write("if (MIRORELCheckKeyWord.Exec(");
            // Argument order must match the MIRORELCheckKeyWord constructor used by the emitted code.
            sa.WriteConstructorCall("MIRORELCheckKeyWord", new object[] { itemName, attributeName, operatorName, valueName, expression, base.action, valueExpression }).Write(", ");
            sa.WriteContext().Write(")) {").NewLine().Indent();
        }
    }
}
