namespace kwo170n
{
	/// <summary>
	/// Receives content bytes as they are decoded: the streamed octet string of a CMS content
	/// writes each chunk of its content to it instead of keeping it. Written from its callers
	/// (APIServer.Cms); Asn1Codec.IRawSink plays the same part (WriteRawBytes).
	/// </summary>
	internal interface IContentSink
	{
		void Ix(byte[] data, int offset, int count);
	}
}
