namespace Asn1Codec
{
	internal sealed partial class ComponentDisposer
	{
		internal static void q<T>(T component, int key1, int key2) where T : System.ComponentModel.Component
		{
			component.Dispose();
		}
	}
}
