using System.Diagnostics;

namespace Asn1Codec
{
	internal partial class AttributeSetWriter
	{
		/// <summary>Call proxy: whether a switch traces information.</summary>
		internal static bool IsTraceEnabled<T0>(T0 traceSwitch, int key1, int key2) where T0 : TraceSwitch
		{
			return traceSwitch.TraceInfo;
		}
	}
}
