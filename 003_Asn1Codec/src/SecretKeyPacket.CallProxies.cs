using System.Diagnostics;

namespace Asn1Codec
{
	internal partial class SecretKeyPacket
	{
		/// <summary>Call proxy: set a trace switch's level.</summary>
		internal static void SetTraceLevel<T0>(T0 traceSwitch, TraceLevel level, int key1, int key2) where T0 : TraceSwitch
		{
			traceSwitch.Level = level;
		}
	}
}
