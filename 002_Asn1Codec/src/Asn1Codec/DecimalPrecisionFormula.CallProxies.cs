namespace Asn1Codec
{
    internal partial class DecimalPrecisionFormula
    {
        /// <summary>Call proxy: the response of an HTTP context.</summary>
        internal static System.Web.HttpResponse M<T0>(T0 context, int key1, int key2) where T0 : class {
            return ((System.Web.HttpContext)(object)context).Response;
        }
    }
}
