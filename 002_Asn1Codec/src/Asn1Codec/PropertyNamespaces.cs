/*
 * Holds string constants for the relationship types and XML namespaces of the core, extended and
 * custom document-property parts.
 */
namespace Asn1Codec {
	internal sealed partial class PropertyNamespaces {
		/// <summary>
		/// These relationship types match the ones IsPropertiesRelationship in OpcPackage accepts.
		/// CustomPropertiesNamespace matches the namespace DocumentProperty tests for.
		/// </summary>
		public const string CoreRelationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
		public const string ExtendedRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties";
		public const string CustomRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";
		public const string CorePropertiesNamespace = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
		public const string ExtendedPropertiesNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";
		public const string CustomPropertiesNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";
		public PropertyNamespaces() { }
	}
}
