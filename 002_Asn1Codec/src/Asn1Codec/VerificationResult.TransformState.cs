namespace Asn1Codec
{
	internal static partial class VerificationResult
	{
		/// <summary>What an encrypting stream holds: its transform, and a count and a flag its constructor sets to 0 and false.</summary>
		internal sealed class TransformState
		{
			internal System.Security.Cryptography.ICryptoTransform q;
			internal int A;
			internal bool g;
		}
	}
}
