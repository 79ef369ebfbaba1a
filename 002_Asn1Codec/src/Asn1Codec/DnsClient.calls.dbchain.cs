namespace Asn1Codec {
	internal sealed partial class DnsClient {
		internal static string GetFullTypeName<T>(T type, char key1, char key2) where T : System.Type {
			return type.FullName;
		}
	}
}
