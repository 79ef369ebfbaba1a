/*
 * Builds a null test from a node's attributes. It accepts the same names and has the same
 * attr-or-item requirement as the not-null test, and differs only in the operator name. It also
 * offers a generic lookup of a named property on a ManagementBaseObject.
 */
using System;
using System.Management;

namespace Ciphers 
{

	internal sealed class NullElement : IfKeyword {
		
		public NullElement(FeedNode node) {
            this.element = node;
            this.elseBranch = null;

            //get attributes off node
            object iter = this.element.entries.CreateEnumerator();
            // Attributes are read in node order. A repeated name keeps its last value, and an
            // unknown name throws immediately.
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
                    throw new LocatedMirorelException("mirorel:notexist", Pbkdf2.JoinStrings<string, string, string>("Unknown attribute ", key, ".", '\u0243', '\u024B'), this.element);
                }
            }
            
            this.operatorName = "null";
            
            // This check runs after the loop, so a node with only item or only attr passes, while
            // one carrying only action fails.
            if (!(this.attributeName != null || this.itemName != null)) {
                throw new LocatedMirorelException("mirorel:null", "Attribute 'attr' must be specified for mirorel:null.", this.element);
            }
        }

        /// <summary>
        /// Casts the name to string and reads the property's value through the ManagementBaseObject
        /// indexer, returning it as object.
        /// </summary>
        internal static object GetPropertyValue<T0, T1>(T1 source, T0 name, int dummy1, int dummy2) where T0 : class where T1 : ManagementBaseObject {
            return ((ManagementBaseObject)source)[(string)(object)name];
        }
    }

}
