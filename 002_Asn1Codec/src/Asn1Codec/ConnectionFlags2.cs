namespace Asn1Codec
{
	internal sealed class ConnectionFlags2
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct Slot
		{
			internal ApiServerConnectionBase State;
		}

		public bool IsClosed = false;
	}
}
