namespace Ciphers
{
	internal sealed partial class CounterCipher
	{
		/// <summary>The key as four words, the cycle count and the variant TeaCipher.EncryptBlock takes.</summary>
		private uint[] keyWords;
		private int roundCount;
		private Asn1Codec.ProviderLimits.ValueHolder variant = new Asn1Codec.ProviderLimits.ValueHolder();
	}

	internal sealed partial class CounterCipherWithTime
	{
		/// <summary>The key as four words, the cycle count and the variant TeaCipher's block routines take.</summary>
		private uint[] keyWords;
		private Asn1Codec.ProviderLimits.ValueHolder roundCount = new Asn1Codec.ProviderLimits.ValueHolder();
		private int variant;
	}
}
