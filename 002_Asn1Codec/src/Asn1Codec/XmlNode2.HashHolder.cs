namespace Asn1Codec {
internal sealed partial class XmlNode2 {
/// <summary>
/// The first of CombinedHashAlgorithm's two hashes. A struct, so the field is usable without
/// being allocated first.
/// </summary>
internal struct HashHolder {
internal System.Security.Cryptography.HashAlgorithm Algorithm;
}
}
}
