/*
 * Stores one referential constraint read by AssociationProperty: a property name and the name of
 * the property it refers to. Neither value changes after construction, GetPassword returns the
 * property name, and Clone copies both references.
 */
namespace Asn1Codec
{
    internal sealed class ConstraintPropertyPair : KeyBase
    {
        private string propertyName = "";
        private string referencedName = "";

        public ConstraintPropertyPair(string propertyName, string referencedName)
        {
            this.propertyName = propertyName;
            this.referencedName = referencedName;
        }

        public string GetPassword()
        {
            return this.propertyName;
        }

        public string GetReferencedName()
        {
            return this.referencedName;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
