using System;
using System.Security.Cryptography;
using System.Text;

namespace Asn1Codec
{
	internal sealed partial class DsaParametersKey2
	{
        internal static void ConfigurePadding<T0>(T0 t1, PaddingMode paddingMode, char ch, int num) where T0 : SymmetricAlgorithm
        {
            t1.Padding = paddingMode;
        }
	}
}
