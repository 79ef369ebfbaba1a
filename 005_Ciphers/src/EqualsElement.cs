/*
 * Builds an equality test from a node's attributes. attr, value and the optional item become
 * FormatTemplate objects bound to the node, and action is kept as raw text. The case attribute
 * chooses between the equals and equalsignorecase operator names. Construction fails on any
 * unknown attribute, or when attr or value is missing.
 */
using System;
using System.Data.Common;

namespace Ciphers 
{
	internal sealed class EqualsElement : IfKeyword 
	{
        public EqualsElement(FeedNode node) 
        {
            this.element = node;
            this.elseBranch = null;

            string flags = null;

            //get attributes off node
            object iter = this.element.entries.CreateEnumerator();
            // Attributes are read in node order. A repeated name overwrites the earlier value, and
            // the first unknown name throws before any later attribute is looked at.
            while (((ListEnumerator)iter).HasNext())
            {
                NamedValue attr = (NamedValue)((ListEnumerator)iter).Next();
                string key = attr.GetLocalName();
                string value = attr.GetContent();

                if (ByteConverter.EqualsIgnoreCase(key, "attr"))
                {
                    this.attributeName = new FormatTemplate(value, this.element);
                }
                else if (ByteConverter.EqualsIgnoreCase(key, "action"))
                {
                    this.action = value;
                }
                else if (ByteConverter.EqualsIgnoreCase(key, "item"))
                {
                    this.itemName = new FormatTemplate(value, this.element);
                }
                else if (ByteConverter.EqualsIgnoreCase(key, "value"))
                {
                    this.valueName = new FormatTemplate(value, this.element);
                }
                else if (ByteConverter.EqualsIgnoreCase(key, "case"))
                {
                    flags = value;
                }
                else
                {
                    throw new LocatedMirorelException("mirorel:equals", Pbkdf2.JoinStrings<string, string, string>("Unknown attribute ", key, ".", '\u0306', '\u030E'), this.element);
                }
            }

            this.operatorName = "equals";
            // case switches the operator only when its value, after CsvWriter.TransformValue,
            // matches ignore or insensitive. Any other value, or no case attribute at all, leaves
            // the operator as equals.
            if (flags != null && (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(flags, 420, 446), "ignore", 595, 557) || ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(flags, 690, 680), "insensitive", 617, 535))) 
            {
                this.operatorName = "equalsignorecase";
            }

            // This check runs after the loop, so attr and value may appear in any order; item and
            // action stay optional.
            if (!(this.attributeName != null && this.valueName != null))
            {
                throw new LocatedMirorelException("mirorel:equals", "Attribute 'attr' and 'value' must be specified for mirorel:equals.", this.element);
            }
        }

        /// <summary>
        /// Resolves a column name to its zero-based ordinal through DbDataReader.GetOrdinal,
        /// casting the generic name to string first.
        /// </summary>
        internal static int LookupOrdinal<T0, T1>(T1 reader, T0 name, short dummy1, char dummy2) where T0 : class where T1 : DbDataReader
        {
            return reader.GetOrdinal((string)(object)name);
        }
	}
}
