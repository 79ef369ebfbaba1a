using System;

namespace Asn1Codec
{
    internal sealed partial class DistinguishedNameWrapper
    {
        /// <summary>Call proxy: the content length of an HTTP request.</summary>
        internal static int F<T0>(T0 request, int key1, int key2) where T0 : class {
            return ((System.Web.HttpRequest)(object)request).ContentLength;
        }

		/// <summary>Call proxy: the local time now.</summary>
		internal static DateTime GetCurrentTime(int key1, int key2)
		{
			return DateTime.Now;
		}
    }
}
