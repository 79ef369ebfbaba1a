/*
 * Represents an entity set element from schema XML, keeping the base element data plus the
 * EntityType attribute. The parameterless constructor leaves entityType empty, and Clone is
 * shallow.
 */
namespace Asn1Codec
{
    internal sealed partial class EntitySetInfo : SchemaElement
    {
        private string entityType = "";

        public EntitySetInfo()
        {
        }

        public EntitySetInfo(string name, XmlParser reader, int version) : base(name, reader, version)
        {
            this.entityType = reader.FindAttribute("EntityType");
        }

        public string GetEntityType()
        {
            return this.entityType;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
