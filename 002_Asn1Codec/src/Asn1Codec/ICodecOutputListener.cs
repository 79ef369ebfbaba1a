namespace Asn1Codec
{
	/// <summary>
	/// The listener a CodecStream passes its output to: M takes a whole result, U one copied
	/// range of a streamed result.
	/// </summary>
	internal interface ICodecOutputListener
	{
		void M(byte[] data);
		void U(byte[] data);
	}
}
