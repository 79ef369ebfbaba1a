namespace Asn1Codec
{
	internal sealed partial class PgpOptionsHost
	{
		internal struct PgpOptions
		{
			internal IFrameWriter x;
			internal bool M;
		}
	}
}
