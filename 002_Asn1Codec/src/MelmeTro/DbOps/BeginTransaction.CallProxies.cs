namespace MelmeTro.DbOps {
	public partial class BeginTransaction {
		internal static double ConvertToDouble(long value, int key1, int key2) {
			return System.Convert.ToDouble(value);
		}
	}
}
