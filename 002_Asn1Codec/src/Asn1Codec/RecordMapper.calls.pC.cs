namespace Asn1Codec
{
	internal abstract partial class RecordMapper
	{
		/// <summary>The application's cache of the request.</summary>
		internal static System.Web.Caching.Cache y<T0>(T0 context, int key1, int key2)
		{
			return ((System.Web.HttpContext)(object)context).Cache;
		}
	}
}
