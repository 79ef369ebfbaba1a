namespace MelmeTro.help.odata {
internal sealed partial class pg_datevalueformatters_rst {
	internal static string ConcatStrings(string[] parts, int key1, int key2) {
		return string.Concat(parts);
	}
}
}
