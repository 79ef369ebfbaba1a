using Asn1Codec;

namespace MelmeTro.help.odata
{
	internal sealed partial class pg_RSBfirst_rst
	{
		/// <summary>
		/// Auto layout lets the runtime order the fields, so this struct's memory layout must not be relied
		/// on.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct RenderState
		{
		/// <summary>
		/// The three FormatParser fields come first, then the Status field of type ContextAction.
		/// </summary>
		internal FormatParser Primary;
		internal FormatParser Secondary;
		internal FormatParser Tertiary;
		internal ContextAction Status;
		}
	}
}
