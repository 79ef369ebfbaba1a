namespace kwo170n {
	internal sealed partial class SystemCertificateStore {
		internal static string B(object[] parts, int key, int check) {
			return string.Concat(parts);
		}
	}
}
