namespace Asn1Codec {
	internal sealed partial class DnsClient {
		/// <summary>Call proxy: signals the handle.</summary>
		internal static bool WaitSignal<T0>(T0 handle, char key1, int key2) where T0 : System.Threading.EventWaitHandle {
			return handle.Set();
		}

		internal static string GetFullTypeName<T>(T type, char key1, char key2) where T : System.Type {
			return type.FullName;
		}
	}
}
