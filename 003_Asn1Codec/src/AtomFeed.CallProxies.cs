namespace Asn1Codec
{
	internal sealed partial class AtomFeed
	{
		/// <summary>Call proxy: join two texts.</summary>
		internal static string ConcatValues<T0, T1>(T0 first, T1 second, int key1, int key2) where T0 : class where T1 : class
		{
			return string.Concat((string)(object)first, (string)(object)second);
		}
	}
}
