/*
 * Holds a document's revision number, starting at zero, with a settings list and metadata buffer
 * created per instance, plus a nested page node carrying one header.
 */
namespace Asn1Codec  {

    internal sealed class Document : KeyBase {
        public int Revision;
        public EntryList Settings = new EntryList();
        public ByteBuffer3 Metadata = new ByteBuffer3(); 

        public Document() {
            Revision = 0;
        }

        internal sealed class PageNode {
            internal AssociationEnd Header;

            internal PageNode() {
            }
        }
    }
}
