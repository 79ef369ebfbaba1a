namespace kwo170n {
	internal sealed partial class FFZ {
		internal static long t<T0>(T0 text, int key, int check) {
			return long.Parse((string)(object)text);
		}
	}
}
