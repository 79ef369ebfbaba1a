namespace Asn1Codec
{
	public abstract partial class ResponseListenerBase
	{
		/// <summary>Call proxy: the major number of a version.</summary>
		internal static int s<T0>(T0 value, int key1, int key2)
		{
			return ((System.Version)(object)value).Major;
		}

		/// <summary>The response is not to be cached anywhere.</summary>
		internal static void SetNoCacheHeaders(System.Web.HttpResponse response)
		{
			response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
		}
	}
}
