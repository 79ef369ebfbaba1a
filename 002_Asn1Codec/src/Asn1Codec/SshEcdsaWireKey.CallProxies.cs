namespace Asn1Codec
{
    internal partial class SshEcdsaWireKey
    {
        internal static System.Reflection.PropertyInfo M<T0, T1>(T0 type, T1 name, System.Reflection.BindingFlags flags, int key1, int key2) where T0 : System.Type
        {
            return type.GetProperty((string)(object)name, flags);
        }
    }
}
