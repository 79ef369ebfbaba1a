namespace Asn1Codec
{
    internal sealed partial class VarPAggregate
    {
        internal static bool O<T0, T1>(object rsa, object hash, object hashName, object signature, int key1, int key2) {
            return ((System.Security.Cryptography.RSACryptoServiceProvider)rsa).VerifyHash((byte[])hash, (string)hashName, (byte[])signature);
        }

        internal static void SetParameterName<T0, T1>(T1 c, T0 d, short e, int f) where T0 : class where T1 : System.Data.Common.DbParameter {
            c.ParameterName = (string)(object)d;
        }
    }
}
