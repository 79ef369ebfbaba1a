namespace MelmeTro.Formatters
{
    public partial class nchar
    {
        internal static byte[] TransformFinal(object hash, byte[] buffer, int offset, int count, int key1, int key2) {
            return TransformFinal<object>(hash, buffer, offset, count, key1, key2);
        }

        internal static byte[] TransformFinal<T0>(object hash, byte[] buffer, int offset, int count, int key1, int key2) {
            return ((System.Security.Cryptography.HashAlgorithm)hash).TransformFinalBlock(buffer, offset, count);
        }

        internal static object InvokeMethod<T0, T1>(object method, object target, object[] parameters, int key1, int key2) {
            return ((System.Reflection.MethodBase)method).Invoke(target, parameters);
        }
    }
}
