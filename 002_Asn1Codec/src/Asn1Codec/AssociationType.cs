/*
 * Builds an association from its two End children. It selects End[1] and then End[2] under the
 * saved path, builds an AssociationEnd from each with this element's full name as the parent name,
 * and then hands the saved path back. SetName finds an end by its role.
 */
using System.IO;
using System.Collections.Generic;

namespace Asn1Codec
{
    internal sealed class AssociationType : SchemaElement  
    {
        private AssociationEnd secondEnd;

        private Document.PageNode firstEnd = new Document.PageNode();

        // Constructor
        public AssociationType(string qualifiedName, XmlParser parser) : base(qualifiedName, parser, 1) 
        {
            System.Collections.Generic.IEnumerable<char> current = parser.GetCurrentName();
            // The End[1] path must be selected before the AssociationEnd is built, because that
            // constructor reads its attributes from the current node.
            parser.CheckXPath(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(current as string, "/End[1]", 605, 'ɤ'));
            this.firstEnd.Header = new AssociationEnd(GetAnnotation(), parser);
            parser.CheckXPath(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(current as string, "/End[2]", 580, 'ɽ'));
            secondEnd = new AssociationEnd(GetAnnotation(), parser);
            parser.CheckXPath((string)current);
        }

        public new AssociationEnd SetName(string role) 
        {
            // Matching ignores case and checks the first end first, so the first end wins when
            // both ends share a role; null comes back when neither role matches.
            return (object)(ODataRequestClient.EqualsIgnoreCase(role, this.firstEnd.Header.GetRole()) ? this.firstEnd.Header : (ODataRequestClient.EqualsIgnoreCase(role, secondEnd.GetRole()) ? secondEnd : null)) as AssociationEnd;
        }

        internal static void ApplyFileAttributes<T0>(T0 target, System.IO.FileAttributes attributes, int seed, int check) where T0 : System.IO.FileSystemInfo 
        {
            target.Attributes = attributes;
        }

        internal static bool TryParseFlag<T0>(T0 value, ref bool result, short seed, char check) where T0 : class 
        {
            // A value that is not a string becomes null, and bool.TryParse then returns false and
            // sets result to false.
            return bool.TryParse(value as string, out result);
        }

        internal sealed class EndHolder 
        {
            internal MelmeTro.MIRORELItem item;

            // Empty constructor
            internal EndHolder() 
            {
            }
        }
    }
}
