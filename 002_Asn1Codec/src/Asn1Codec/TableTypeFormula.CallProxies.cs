namespace Asn1Codec
{
	internal sealed partial class TableTypeFormula
	{
		/// <summary>Call proxy: parses the text as an unsigned number; false (and value 0) when it is none.</summary>
		internal static bool ApplyCipherName<T>(T source, ref uint value, char key1, char key2) where T : class
		{
			return uint.TryParse(source as string, out value);
		}
	}
}
