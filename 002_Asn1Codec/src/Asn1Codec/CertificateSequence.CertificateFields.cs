namespace Asn1Codec
{
	internal sealed partial class CertificateSequence
	{
		/// <summary>The options and the parse state of Asn1Codec.XmlItemBuilder, by the names it reads them under.</summary>
		internal sealed class CertificateFields
		{
			internal string Issuer;
			internal string SubjectName;
			internal string PublicKeyText;
			internal string KeyUsage;
			internal SortableList Validity;
			internal ObjectHashtable AlgorithmPrefix;
			internal ObjectHashtable NotBefore;
			internal ObjectHashtable NotAfter;
			internal bool HasIssuerUniqueId;
			internal bool HasSubjectUniqueId;
			internal bool HasExtensions;
			internal bool IsCritical;
			internal bool HasValidity;
			internal bool HasSerial;
			internal bool HasVersion;
		}
	}
}
