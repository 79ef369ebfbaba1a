/*
 * Builds a not-null test from a node's attributes, accepting only attr, item and action and
 * setting the operator name to notnull.
 */
using System;

namespace Ciphers 
{

	internal sealed class NotNullElement : IfKeyword {
		
        public NotNullElement(FeedNode node)
        {
            this.element = node;
            this.elseBranch = null;

            //get attributes off node
            object iter = this.element.entries.CreateEnumerator();
            // attr and item become templates bound to this node, action keeps its raw text, and
            // any other name throws at once.
            while (((ListEnumerator)iter).HasNext()) {
            
                NamedValue entry = (NamedValue)((ListEnumerator)iter).Next();
                string key = entry.GetLocalName();
                string value = entry.GetContent();
            
                if (ByteConverter.EqualsIgnoreCase(key, "attr")) {
                    this.attributeName = new FormatTemplate(value, this.element);
                } else if (ByteConverter.EqualsIgnoreCase(key, "action")) {
                    this.action = value;
                } else if (ByteConverter.EqualsIgnoreCase(key, "item")) {
                    this.itemName = new FormatTemplate(value, this.element);
                } else {
                    throw new LocatedMirorelException("mirorel:notnull", Pbkdf2.JoinStrings<string, string, string>("Unknown attribute ", key, ".", '\u00FA', '\u00F2'), this.element);
                }
            }
            
            this.operatorName = "notnull";
            // Either attr or item satisfies this check; a node carrying only action fails.
            if (!(this.attributeName != null || this.itemName != null)) {
                throw new LocatedMirorelException("mirorel:notnull", "Attribute 'attr' must be specified for mirorel:notnull.", this.element);
            }
        }
	}

}
