namespace Ciphers
{
	/// <summary>
	/// A type a library found by name (TargetType); also the holder of a key buffer the callers
	/// name inside it.
	/// </summary>
	internal sealed class ResolvedMethod
	{
		internal System.Type TargetType;

		internal sealed class HashBuffer
		{
			internal uint[] Words;
		}
	}
}
