namespace Asn1Codec
{
	internal sealed partial class ByteStream2
	{
		/// <summary>Call proxy: the value of an ADO.NET parameter.</summary>
		internal static object GetParameterValue<T0>(T0 parameter, int key1, int key2) where T0 : System.Data.Common.DbParameter {
			return parameter.Value;
		}
	}
}
