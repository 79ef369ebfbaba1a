namespace Ciphers
{
	/// <summary>
	/// A decompressing stream that counts the bytes it has read from its source.
	/// </summary>
	internal interface IDecoder
	{
		long z();
	}
}
