/*
 * Holds the relationship-type URIs that OPC packages use to point at their core, extended and
 * custom property parts, along with the XML namespace URIs of those parts. It also nests
 * HashState, a mutable set of fields around a KeyedHashAlgorithm, with no behavior of its own.
 */
using System.Security.Cryptography;
namespace Asn1Codec
{
    internal sealed class PropertyNamespaces
    {
        public const string CorePropertiesRelationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/" +
            "metadata/core-properties";
        public const string ExtendedPropertiesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/" +
            "relationships/extended-properties";
        public const string CustomPropertiesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/" +
            "relationships/custom-properties";
        public const string CorePropertiesNamespace = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
        public const string ExtendedPropertiesNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";
        public const string CustomPropertiesNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";
        public PropertyNamespaces() {}
        /// <summary>
        /// Plain field container: all members are internal fields with no logic, so whatever code
        /// uses it must keep the fields consistent with each other.
        /// </summary>
        internal sealed class HashState
        {
            internal int Version;
            internal KeyedHashAlgorithm Hasher;
            internal ByteBuffer2 Head;
            internal ByteBuffer2 Tail;
            internal long Offset;
            internal long Total;
            internal bool IsFinal;
            internal bool IsClosed;
            internal HashState() {}
        }
    }
}
