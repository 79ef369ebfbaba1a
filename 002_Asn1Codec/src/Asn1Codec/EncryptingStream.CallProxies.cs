using System;

namespace Asn1Codec
{
	internal sealed partial class EncryptingStream
	{
		internal static object CloneValue<T0>(T0 input, int k, short l) where T0 : ICloneable
		{
			return input.Clone();
		}
	}
}
