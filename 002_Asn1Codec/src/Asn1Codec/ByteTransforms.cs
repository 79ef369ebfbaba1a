using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// Holds one enabled flag, false after construction.
	/// </summary>
	internal sealed partial class ByteTransforms
	{
		public bool IsEnabled;
		
		/// <summary>
		/// The flag starts false.
		/// </summary>
		public ByteTransforms() {
			IsEnabled = false;
		}
		
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct PackedWord
		{
			internal uint Bits;
		}
	}
}
