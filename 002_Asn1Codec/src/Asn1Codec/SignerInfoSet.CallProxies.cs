namespace Asn1Codec
{
	internal sealed partial class SignerInfoSet
	{
		/// <summary>
		/// The cache schema manager's call: a schema-table cell as a boolean.
		/// </summary>
		internal static bool ConvertToBool<T0>(T0 value, int key1, char key2)
		{
			return System.Convert.ToBoolean(value);
		}
	}
}
