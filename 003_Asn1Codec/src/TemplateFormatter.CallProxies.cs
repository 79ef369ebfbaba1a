namespace Asn1Codec
{
	internal partial class TemplateFormatter
	{
		/// <summary>Call proxy: join three values.</summary>
		internal static string Concat<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
		{
			return string.Concat(first, second, third);
		}

		/// <summary>Call proxy: join three values.</summary>
		internal static string X<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
		{
			return string.Concat(first, second, third);
		}
	}
}
