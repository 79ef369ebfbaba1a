

namespace Asn1Codec
{
	internal sealed partial class VarPAggregate
	{
        internal static void SetParameterName<T0, T1>(T1 c, T0 d, short e, int f) where T0 : class where T1 : System.Data.Common.DbParameter {
            c.ParameterName = (string)(object)d;
        }
	}
}
