namespace Ciphers
{
	/// <summary>
	/// Holder of a key buffer (the callers name it inside ResolvedMethod).
	/// </summary>
	internal sealed class ResolvedMethod
	{
		internal sealed class HashBuffer
		{
			internal uint[] Words;
		}
	}
}
