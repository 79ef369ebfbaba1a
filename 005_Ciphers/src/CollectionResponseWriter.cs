/*
 * Writes the JSON response for a collection result. WriteHeaders runs the base header step, turns
 * off entry format, sets the feed title from ContainerName and ElementName, and rebuilds
 * PropertyMap with one mapping per projection option. EndResponse calls the base end step only
 * when output was written or may follow; otherwise it just sets a status code on the "_response"
 * item. SetResponseStatus sets "400" or "200" on that item, depending on hasError.
 */
using System.Text;

using System.Collections;

using System.Web;
using MelmeTro;

namespace Ciphers
{
    internal sealed class CollectionResponseWriter : JsonFeedWriter
    {
        public override void WriteHeaders(FeedContext context)
        {
            // The base step runs first, so the IsEntryFormat and FeedTitle values set below
            // replace whatever it leaves.
            base.WriteHeaders(context);
            IsEntryFormat = false;
            FeedTitle = CommandBase.JoinParts(new string[] { "Collection(", ContainerName, ".", ElementName, "Output)" }, 486, 'Ǘ');
            if (Projection != null)
            {
                // The map is cleared before it is refilled, so mappings from an earlier call do
                // not carry over.
                FeedFetchState.ClearTable<Hashtable>(PropertyMap, 817, 791);
                for (int index = 0; index < Projection.s.Y(); index++)
                {
                    BuildOptions option = (BuildOptions)Projection.s.x(index);
                    string name = option.Separator;
                    string alias = option.Encoding;
                    if (ExpressionEvaluator.ld(alias))
                    {
                        // When the check on the alias passes, the separator doubles as the alias.
                        alias = option.Separator;
                    }
                    string filter = option.Filter;
                    PropertyMap.K(CsvWriter.TransformValue<string>(name, 808, 818), new FeedWriter.PropertyMapping(alias, filter));
                }
            }
        }

        public override void EndResponse(FeedContext context)
        {
            // This is false only when no prologue was written, Projection is set with an s member
            // that is non-null and whose Y() returns zero, and no entry was written.
            bool hasOutput = PrologueWritten || Projection == null || Projection.s != null && Projection.s.Y() != 0 || EntryIndex > 0;
            if (!hasOutput)
            {
                AnnotationSource response = context.GetItemByName("_response") as AnnotationSource;
                if (response != null)
                {
                    response.kT("statuscode", Sha256Hash.ConcatPair<object, object>("", 204, '\u0306', '\u0371'));
                }
            }
            else
            {
                base.EndResponse(context);
            }
        }

        protected internal override void SetResponseStatus(FeedContext context, bool hasError)
        {
            // This is a direct cast, unlike the `as` test in EndResponse, so a
            // non-AnnotationSource "_response" item throws here.
            AnnotationSource response = (AnnotationSource)context.GetItemByName("_response");
            if (response != null)
            {
                if (hasError)
                {
                    response.kT("statuscode", "400");
                }
                else
                {
                    response.kT("statuscode", "200");
                }
            }
        }
    }
}
