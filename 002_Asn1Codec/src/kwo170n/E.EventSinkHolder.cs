namespace kwo170n
{
	internal static partial class E
	{
		/// <summary>
		/// The event sink and its forwarder, held by EYw.
		/// </summary>
		internal sealed class A
		{
			internal IXmppEvents Q;

			internal Asn1Codec.XmppConnection f;
		}
	}
}
