namespace Asn1Codec
{
	/// <summary>
	/// The state of HttpRequest2, a nested type of HttpRequestHolders (whose other members are defined nowhere):
	/// the last response, the request headers and boundary, the log and test-file settings and the
	/// error-path rules.
	/// </summary>
	internal partial class HttpRequestHolders
	{
		internal sealed class RequestState
		{
			internal string l, i, B, r, V, ipl, U, w;
			internal byte[] h, d, s;
			internal ObjectHashtable g, T;
			internal TypedList<string> A;
			internal bool k, m, E;
			internal TypedStack<string> x;
			internal TypedStack<FilterCondition3> F;
			internal string[] Y;
			internal long P;
		}
	}
}
