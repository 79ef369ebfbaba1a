using System.Threading;

namespace Asn1Codec
{
	internal sealed partial class ItemForwarder
	{
		internal static void EnterLock<T0>(T0 lockObject, char key1, int key2) where T0 : class
		{
			Monitor.Enter(lockObject);
		}

		/// <summary>Call proxy: the length of a string builder.</summary>
		internal static int s<T0>(T0 builder, int key1, int key2) where T0 : class
		{
			return ((System.Text.StringBuilder)(object)builder).Length;
		}
	}
}
