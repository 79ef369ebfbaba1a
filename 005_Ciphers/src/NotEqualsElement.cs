/*
 * Builds a not-equals test from a node's attributes, accepting attr, value, item and action and
 * requiring attr and value. The nested WorkState type holds two uint arrays, an int offset and a
 * uint total, with no behaviour of its own.
 */
using System;

namespace Ciphers 
{

	internal sealed class NotEqualsElement : IfKeyword 
    {
		
        public NotEqualsElement(FeedNode node)
        {
            this.element = node;
            this.elseBranch = null;
 
            //get attributes off node
            object iter = this.element.entries.CreateEnumerator();
            // A later duplicate attribute replaces the earlier one. The first unrecognised name
            // stops construction with an exception, so a case attribute is rejected here.
            while (((ListEnumerator)iter).HasNext()) {
            
                NamedValue entry = (NamedValue)((ListEnumerator)iter).Next();
                string key = entry.GetLocalName();
                string value = entry.GetContent();
            
                if (ByteConverter.EqualsIgnoreCase(key, "attr")) {
                    this.attributeName = new FormatTemplate(value, this.element);
                } else if (ByteConverter.EqualsIgnoreCase(key, "value")) {
                    this.valueName = new FormatTemplate(value, this.element);
                } else if (ByteConverter.EqualsIgnoreCase(key, "item")) {
                    this.itemName = new FormatTemplate(value, this.element);
                } else if (ByteConverter.EqualsIgnoreCase(key, "action")) {
                    this.action = value;
                } else {
                    throw new LocatedMirorelException("mirorel:notequals", Pbkdf2.JoinStrings<string, string, string>("Unknown attribute ", key, ".", '\u03BD', '\u03B5'), this.element);
                }
            }
            
            this.operatorName = "notequals";
            // This check runs after every attribute is read, so attr and value may appear in any
            // order.
            if (!(this.attributeName != null && this.valueName != null)) {
                throw new LocatedMirorelException("mirorel:notequals", "Attribute 'attr' and 'value' must be specified for mirorel:notequal.", this.element);
            }
        }

        internal sealed class WorkState
        {
            internal uint[] Buffer;
            internal int Offset;
            internal uint Total;
            internal uint[] Block;

            internal WorkState()
            {
            }
        }
	}

}
