/*
 * Publishes the request parameters into the context's "_input" item. BindInputs fetches or creates
 * that item, calls vm("*") on it, and then passes every key and value to fz. A key with several
 * values keeps its first value under the plain key and puts each later value under the key with
 * "#" appended. The explicit ParseRequest implementation forwards to BindInputs.
 */
using System.IO;
using XmlParserBase = Asn1Codec.ResponseWriter3;
using AnnotationSource = Asn1Codec.FeedElement;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
    /// <summary>
    /// Copies the request parameters into the input item.
    /// </summary>
    internal sealed class InputBinder : XmlParserBase
    {
        public AnnotationSource BindInputs(FeedContext context, RequestReader request)
        {
            AnnotationSource item = context.GetOrCreateItem("_input");
            item.vm("*");

            string[] keys = request.GetAllKeys();
            for (int p = 0; p < keys.Length; p++)
            {
                string key = keys[p];
                // Null keys are skipped. A key with no values is still recorded, with an empty
                // string.
                if (key == null) continue;
                string[] values = request.GetValues(key);

                if (values.Length == 0)
                {
                    item.fz(key, "");
                }
                else
                {
                    // For example, a=1&a=2&a=3 gives fz("a","1"), then fz("a#","2") and
                    // fz("a#","3").
                    for (int v = 0; v < values.Length; v++)
                    {
                        if (v == 0)
                        {
                            item.fz(key, values[v]);
                        }
                        else
                        {
                            item.fz(key + "#", values[v]);
                        }
                    }
                }
            }
            return item;
        }
        public InputBinder()
        { }
        internal static Stream OpenStandardOutput(char c, short s)
        {
            return System.Console.OpenStandardOutput();
        }
        /// <summary>
        /// Entry point through the base type; it delegates unchanged.
        /// </summary>
        AnnotationSource XmlParserBase.ParseRequest(FeedContext context, RequestReader request)
        {
            return BindInputs(context, request);
        }
    }
}
