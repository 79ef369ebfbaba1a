namespace Asn1Codec
{
	internal sealed partial class AsnNull
	{
		/// <summary>Call proxy: a string read as a double.</summary>
		internal static double ParseDouble<T0>(T0 str, int j9a0sO, 
			short tuwXlK) where T0 : class
		{
			return double.Parse((string)(object)str);
		}
	}
}
