namespace kwo170n
{
	/// <summary>
	/// Mask generation algorithm identifier: MGF1 (1.2.840.113549.1.1.8) whose parameters are the
	/// hash algorithm identifier i, SHA-1 by default. Written from its callers (the OAEP
	/// parameters OaepParametersElement), as the twin 005 Ciphers.MaskGenerationAlgorithm.
	/// </summary>
	internal sealed class MaskGenerationAlgorithmIdentifier : AlgorithmIdentifierElement
	{
		internal AlgorithmIdentifierElement i = new AlgorithmIdentifierElement();

		public MaskGenerationAlgorithmIdentifier()
		{
			x.R = "1.2.840.113549.1.1.8";
			iha = i;
			i.iha.L(false);
			i.x.R = "1.3.14.3.2.26";
		}
	}
}
