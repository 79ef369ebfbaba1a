namespace Asn1Codec
{
	public partial class BridgeException
	{
		internal static void CopyBytes(byte[] source, int startIndex, System.IntPtr destination, int length, int key1, int key2) {
			System.Runtime.InteropServices.Marshal.Copy(source, startIndex, destination, length);
		}
	}
}
