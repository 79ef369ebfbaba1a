namespace kwo170n
{
	internal sealed partial class EX
	{
		/// <summary>
		/// Holder of a metadata node's cache state: three load times (B, x, L), the request state
		/// (T: 1 nothing asked, 2 one name, 3 a full listing) and a name map (d).
		/// </summary>
		internal sealed class G
		{
			internal long B;
			internal long x;
			internal long L;
			internal int T;
			internal nn<string, string> d;
		}
	}
}
