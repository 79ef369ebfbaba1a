namespace kwo170n
{
	internal sealed partial class OctetStringValue
	{
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct StateRecord {
            internal bool Flag;
            internal string Name;
            internal Asn1Codec.ConnectionSettings7 Info;
            internal Asn1Codec.FormatParser First;
            internal string Key;
            internal string Label;
            internal Asn1Codec.FormatParser Second;
            internal Asn1Codec.FormatParser Third;
            internal Asn1Codec.FormatParser Fourth;
            internal Asn1Codec.FormatParser Fifth;
            internal Asn1Codec.ContextAction Begin;
            internal Asn1Codec.ContextAction Finish;
            internal Asn1Codec.ErrorHandler Options;
        }
	}
}
