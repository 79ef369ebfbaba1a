namespace Asn1Codec
{
	internal partial class TypedValuePacket
	{
		internal static System.Reflection.ParameterInfo[] GetMethodParameters<T0>(T0 method, char key1, char key2) where T0 : System.Reflection.MethodBase
		{
			return method.GetParameters();
		}
	}
}
