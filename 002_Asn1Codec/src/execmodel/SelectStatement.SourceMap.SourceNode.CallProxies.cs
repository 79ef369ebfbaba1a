using System;
using System.Runtime.InteropServices;
using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace execmodel
{
	public partial class SelectStatement
	{
		public partial class SourceMap
		{
			public partial class SourceNode
			{
				/// <summary>Checks a chain against a policy (CertVerifyCertificateChainPolicy) for the name.</summary>
				internal static bool VerifyChainPolicy<T0>(T0 name, IntPtr chainContext, uint policy, int flags, ref CERT_CHAIN_POLICY_STATUS status, int key1, int key2) where T0 : class
				{
					return SchannelHelper.VerifyChainPolicy((string)(object)name, chainContext, policy, flags, ref status);
				}
			}
		}
	}
}
