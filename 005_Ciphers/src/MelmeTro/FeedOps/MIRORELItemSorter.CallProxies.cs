using System;

namespace MelmeTro.FeedOps {
    public partial class MIRORELItemSorter {
		internal static string ConvertToString<T0>(T0 value, short key1, int key2) {
			return value.ToString();
		}
    }
}
