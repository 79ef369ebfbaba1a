using System.Diagnostics;

namespace Asn1Codec
{
	internal partial class AesCipher
	{
		/// <summary>Call proxy: whether a switch traces details.</summary>
		internal static bool IsTraceVerboseEnabled<T0>(T0 traceSwitch, int key1, int key2) where T0 : TraceSwitch
		{
			return traceSwitch.TraceVerbose;
		}
	}
}
