/*
 * Extends entity type reading with keys and navigation. After the base constructor has read the
 * properties, it gathers the Name attribute of each Key/PropertyRef into keyNames and builds an
 * AssociationProperty from each NavigationProperty child. Each loop stops at the first missing
 * 1-based index, and the saved path is handed back last.
 */
using Asn1Codec;

namespace Asn1Codec
{
    // Metadata Schema for an EntityType with navigation properties
    internal sealed class EntityTypeWithNavigation : EntityType
    {
        /// <summary>
        /// Returns null when the entity declared no PropertyRef.
        /// </summary>
        public string[] GetKeys() 
        {
            return keyNames;
        }

        private EntryList navigationProperties;

        // Get Navigation Properties
        public EntryList ContributorUri() 
        {
            return navigationProperties;
        }

        // Constructor
        public EntityTypeWithNavigation(string qualifiedName, XmlParser parser, int kind) : base(qualifiedName, parser, kind) 
        {
            // Reset here so that keyNames stays null unless at least one PropertyRef is found
            // below.
            keyNames = null;
            this.navigationProperties = new EntryList();
            System.Collections.Generic.IEnumerable<char> current = parser.GetCurrentName();

            // PropertyRefs that make up the key
            int index;
            EntryList keys;
            for (index = 1, keys = new EntryList(); parser.SelectAndSetNode(current + "/Key/PropertyRef[" + index + "]"); index++) 
            {

                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(keys, parser.FindAttribute("Name"), 472, 'ǎ');
            }

            // Two PropertyRefs named "Id" and "Region" give a two-element array in document order;
            // with none, no array is made.
            if (keys.GetCount() > 0) 
            {
                keyNames = new string[keys.GetCount()];
                int keyIndex;
                for (keyIndex = 0; keyIndex < keys.GetCount(); keyIndex++) 
                {
                    keyNames[keyIndex] = (string)keys.PeekItem(keyIndex);
                }
            }

            // index is reused from the key loop and reset to 1 for the NavigationProperty
            // children.
            for (index = 1; parser.SelectAndSetNode(current + "/NavigationProperty[" + index + "]"); index++) 
            {
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(navigationProperties, new AssociationProperty(GetAnnotation(), parser, kind), 177, '§');
            }

            parser.CheckXPath(current as string);
        }
    }
}
