namespace Ciphers
{
	/// <summary>
	/// The byte array and position a ByteBuffer2 keeps its data in.
	/// </summary>
	internal sealed class ByteStorage
	{
		internal byte[] w;
		internal int u;
	}
}
