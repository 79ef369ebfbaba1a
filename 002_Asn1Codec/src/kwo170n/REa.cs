/*
 * Configures the REY sponge for 224-bit output with a 144-byte block, and clones itself through H.
 */
namespace kwo170n;

internal sealed class REa : REY
	{
public REa()
		{
			HashSizeValue = 224;
			gct = 144;
			try {RSn.x<System.Security.Cryptography.HashAlgorithm>(this, 224, 148);} catch (System.Exception) {}		}

		public override object jl()
		{
			object clone = new REa();
			H((REa)clone);
			object result = clone as REa;
			return result;
		}
	}
