using System.Diagnostics;

namespace Asn1Codec
{
	internal sealed partial class SignatureNormalizer
	{
		/// <summary>Call proxy: whether a switch traces warnings.</summary>
		internal static bool IsTraceWarningEnabled<T0>(T0 traceSwitch, int key1, int key2) where T0 : TraceSwitch
		{
			return traceSwitch.TraceWarning;
		}
	}
}
