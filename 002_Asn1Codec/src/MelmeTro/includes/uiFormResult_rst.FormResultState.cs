namespace MelmeTro.includes {
internal sealed partial class uiFormResult_rst   {
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct FormResultState   {
		internal Asn1Codec.StringInternPool.Entry[] Buffers;
		internal int Position;
		internal int Count;
		internal int Offset;
	}
}
}
