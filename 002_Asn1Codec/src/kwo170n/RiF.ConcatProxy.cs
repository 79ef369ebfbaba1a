namespace kwo170n {
	internal sealed partial class RiF {
		internal static string B(object[] parts, int key, int check) {
			return string.Concat(parts);
		}
	}
}
