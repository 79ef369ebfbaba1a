using System.Data.Common;

namespace Asn1Codec
{
	public abstract partial class ParameterHandlerBase
	{
		/// <summary>
		/// Note the argument order: first is typed T1 and second T0, so type arguments inferred from the
		/// call are not in the same order as the values.
		/// </summary>
		internal static string ConcatStrings<T0, T1, T2, T3>(T1 first, T0 second, T2 third, T3 fourth, char marker, int seed)
		where T0 : class where T1 : class where T2 : class where T3 : class
		{
		// Each argument is cast to string through object, so passing any non-string reference type throws
		// InvalidCastException; the marker and seed parameters are ignored. A null argument is joined as
		// an empty string, e.g. ("a", null, "b", "c") gives "abc".
		return string.Concat((string)(object)first, (string)(object)second, (string)(object)third, (string)(object)fourth);
		}
	}
}
