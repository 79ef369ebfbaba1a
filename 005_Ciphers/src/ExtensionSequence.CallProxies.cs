namespace Ciphers
{
	internal sealed partial class ExtensionSequence
	{
		internal static object CreateFromType<T0>(T0 type, int key1, int key2) where T0 : System.Type
		{
			return System.Activator.CreateInstance(type);
		}
	}
}
