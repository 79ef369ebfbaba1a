using System.Web;
using System.Web.Caching;

namespace Asn1Codec
{
	internal abstract partial class RecordMapper
	{
		/// <summary>Call proxy: the cache of the application a request runs in.</summary>
		internal static Cache y<T0>(T0 context, int key1, int key2) where T0 : class
		{
			return ((HttpContext)(object)context).Cache;
		}
	}
}
