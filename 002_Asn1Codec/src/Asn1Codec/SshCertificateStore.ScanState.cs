using System;
using MelmeTro;

namespace Asn1Codec
{
	internal partial class SshCertificateStore
	{
		internal sealed class ScanState
		{
			internal bool Done;

			internal ObjectStack2 Items;

			internal ScanState()
			{
			}
		}
	}
}
