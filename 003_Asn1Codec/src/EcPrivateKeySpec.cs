/*
 * Pairs a private scalar S with EC domain parameters and rejects null for either. GetW returns the
 * scalar and GetParams the parameters; the EC key factory reads both when it builds a private key.
 */
using System;

namespace Asn1Codec
{
	internal sealed class EcPrivateKeySpec : KeySpecBase
	{
		public EcPrivateKeySpec(BigNumber2 S, EcDomainParameters parameters)
		{
			privateValue = null;
			paramsHolder.state = null;
			bool flag = S == null;
			if (flag)
			{
				throw new NullReferenceException("S is null");
			}
			flag = parameters == null;
			if (flag)
			{
				throw new NullReferenceException("Params is null");
			}
			privateValue = S;
			paramsHolder.state = parameters;
		}
		
		public BigNumber2 GetW()
		{
			return privateValue as BigNumber2;
		}
		
		public EcDomainParameters GetParams()
		{
			return paramsHolder.state as EcDomainParameters;
		}
		
		private BigNumber2 privateValue = null;
		
		private CharArrayReader.ReaderState paramsHolder = new CharArrayReader.ReaderState();
	}
}
