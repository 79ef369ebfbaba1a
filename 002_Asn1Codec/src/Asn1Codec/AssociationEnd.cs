/*
 * Reads one association end from the parser's current node: the Role and Type attributes, a
 * Multiplicity text mapped to a numeric code, and an optional OnDelete child whose Action sets the
 * delete action. The constructor saves the current path before probing the OnDelete child and
 * hands it back to parser.CheckXPath at the end. The getters expose these values, and the type
 * name comes back relative to this element's full name.
 */
using System;
using System.Collections.Generic;

namespace Asn1Codec
{
    internal sealed class AssociationEnd : SchemaElement 
    {
        private string role;

        private string typeName;

        private int multiplicity;

        private ProviderLimits.ValueHolder deleteAction;

        // Get Role
        public string GetRole() 
        {
            return role;
        }

        // Get Type
        public string GetTypeName() 
        {
            // Strips this element's full name and one separator character when typeName starts
            // with it, so a full name "NS.A" and a type "NS.A.Customer" give "Customer".
            return ResolveRelativeName(typeName);
        }

        // Get Numeric Multiplicity
        public new int GetAnnotation() 
        {
            return multiplicity;
        }

        // Get Action on Delete of the end
        public int GetDeleteAction() 
        {
            // Returns 1 when OnDelete Action is "Cascade", and 0 for any other action or when
            // there is no OnDelete child.
            return deleteAction.Value;
        }

        // Constructor
        public AssociationEnd(string qualifiedName, XmlParser parser) : base(qualifiedName, parser, 1) 
        {
            deleteAction = new ProviderLimits.ValueHolder();

            role = "";
            typeName = "";
            multiplicity = 0;
            {
                this.deleteAction.Value = (0);
            }

            // Saved before the OnDelete child is selected, so the end's own path can be handed
            // back afterwards.
            System.Collections.IEnumerable current = parser.GetCurrentName();
            role = parser.FindAttribute("Role");
            typeName = parser.FindAttribute("Type");

            System.ICloneable multiplicityText = parser.FindAttribute("Multiplicity");
            // 1, 0..1, *, 0..*
            if (ODataRequestClient.EqualsIgnoreCase(multiplicityText as string, "1")) 
            {
                multiplicity = 1;
            }
            else if (ODataRequestClient.EqualsIgnoreCase(multiplicityText as string, "*")) 
            {
                multiplicity = 2;
            }
            else 
            {
                multiplicity = 0;
            }

            // OnDelete
            if (parser.SelectAndSetNode(parser.GetCurrentName() + "/OnDelete"))
            {
                System.IComparable action = parser.FindAttribute("Action");
                if (ODataRequestClient.EqualsIgnoreCase(action as string, "Cascade")) 
                {
                    this.deleteAction.Value = (1);
                }
                else 
                {
                    this.deleteAction.Value = (0);
                }
            }

            parser.CheckXPath((object)current as string);
        }
    }
}
