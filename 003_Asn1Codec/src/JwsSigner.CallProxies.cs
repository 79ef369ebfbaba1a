using System.Diagnostics;

namespace Asn1Codec
{
	internal sealed partial class JwsSigner
	{
		/// <summary>Call proxy: whether a switch traces errors.</summary>
		internal static bool IsTraceErrorEnabled<T0>(T0 traceSwitch, int key1, int key2) where T0 : TraceSwitch
		{
			return traceSwitch.TraceError;
		}
	}
}
