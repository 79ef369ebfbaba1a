namespace Ciphers
{
	/// <summary>
	/// Holder of the zip writer a ZipStreamAdapter writes through.
	/// </summary>
	internal sealed class PathKeys
	{
		internal sealed class PathHolder
		{
			internal ZipWriter Item;
		}
	}
}
