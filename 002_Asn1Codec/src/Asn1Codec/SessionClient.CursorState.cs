namespace Asn1Codec
{
	internal static partial class SessionClient
	{
		/// <summary>
		/// A PushbackBuffer's read position (b) and fill count (s) in its buffer, and the stream it
		/// refills from (Q).
		/// </summary>
		internal struct CursorState
		{
			internal int b;
			internal int s;
			internal StreamAdapter Q;
		}
	}
}
