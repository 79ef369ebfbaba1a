namespace Asn1Codec
{
	internal partial class XCh
	{
		/// <summary>
		/// The state of OAuthSession: its signature method (P), OAuth version (C), JWT flags (S, J),
		/// token placement (V), token (y), token secret (u), assertion (i), verifier (G) and body (h).
		/// </summary>
		internal sealed class SessionState2
		{
			internal int P, C, V;
			internal bool S, J;
			internal string u, y, i, G, h;
		}
	}
}
