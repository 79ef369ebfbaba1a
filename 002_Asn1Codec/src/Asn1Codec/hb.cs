namespace Asn1Codec
{
	/// <summary>
	/// Told by a transcoding session how far it has got, in percent.
	/// </summary>
	internal interface hb
	{
		void M(int percent);
	}
}
