namespace Asn1Codec
{
	internal sealed partial class SignerInfoEntry
	{
		internal static System.Reflection.MethodInfo[] ReflectMethods<T0>(T0 type, int key1, int key2) where T0 : System.Type
		{
			return type.GetMethods();
		}
	}
}
