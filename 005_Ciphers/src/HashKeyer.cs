namespace Ciphers
{
	/// <summary>
	/// Holder of a zip archive's settings.
	/// </summary>
	internal sealed class HashKeyer
	{
		internal sealed class ArchiveSettings
		{
			internal bool A;
			internal long C;
			internal int I;
			internal bool P;
			internal bool e;
		}
	}
}
