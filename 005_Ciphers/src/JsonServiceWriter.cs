/*
 * Renders the service document as JSON by overriding the header, entry, footer and content-type
 * steps of the XML writer, while keeping its flow. The first entry resolves the base URI and
 * writes the header, and EndResponse writes the footer. The output shape depends on
 * ServiceVersion. Above VersionThree each entry is an object with name, kind and url; above
 * VersionTwo it has name and url; otherwise it is a bare quoted name inside an "EntitySets" array.
 * entryCount decides where commas go.
 */
using System.Web;
using MelmeTro;

namespace Ciphers
{
    internal sealed partial class JsonServiceWriter : ServiceDocumentWriter
    {
        public override void WriteEntry(FeedContext context, AnnotationSource entry)
        {
            // The first call sets IsCommitted and writes the header, so it always comes before any
            // entry.
            if (!IsCommitted)
            {
                ResolveBaseUri(context);
            }
            // Entries that are null, fail the name check, or have a kind starting with
            // "FunctionImport" are skipped. They still reach FlushResponse below.
            bool skip = entry == null || ExpressionEvaluator.ld(entry.H("odata:name")) || StringUtil.HasPrefix(entry.H("odata:kind"), "FunctionImport");
            if (!skip)
            {
                // The comma depends on entries actually written, not entries seen. For example, A,
                // a skipped entry, then B gives A,B with no stray comma.
                if (entryCount > 0)
                {
                    OutputWriter.AppendString(",");
                }
                // The url field repeats the escaped name, so it is relative to the metadata
                // context written in the header.
                if (ServiceVersion > ResponseWriterBase.VersionThree)
                {
                    string[] parts = new string[7];
                    parts[0] = "{\"name\":\"";
                    parts[1] = StringEscaper.Escape(entry.H("odata:name"));
                    parts[2] = "\",\"kind\":\"";
                    parts[3] = StringEscaper.Escape(entry.H("odata:kind"));
                    parts[4] = "\",\"url\":\"";
                    parts[5] = StringEscaper.Escape(entry.H("odata:name"));
                    parts[6] = "\"}";
                    OutputWriter.AppendString(CommandBase.JoinParts(parts, 674, 'ʓ'));
                }
                else if (ServiceVersion > ResponseWriterBase.VersionTwo)
                {
                    string[] parts = new string[5];
                    parts[0] = "{\"name\":\"";
                    parts[1] = StringEscaper.Escape(entry.H("odata:name"));
                    parts[2] = "\",\"url\":\"";
                    parts[3] = StringEscaper.Escape(entry.H("odata:name"));
                    parts[4] = "\"}";
                    OutputWriter.AppendString(CommandBase.JoinParts(parts, 677, 'ʔ'));
                }
                else
                {
                    OutputWriter.AppendString("\"").AppendString(StringEscaper.Escape(entry.H("odata:name"))).AppendString("\"");
                }
                // Only written entries are counted.
                entryCount++;
            }
            FlushResponse(context);
        }

        protected internal override bool IsJsonFormat()
        {
            return true;
        }

        protected internal override string GetContentType(FeedContext context)
        {
            return "application/json;charset=utf-8";
        }

        protected internal override void WriteServiceHeader(string title)
        {
            if (ServiceVersion >= ResponseWriterBase.VersionFour)
            {
                // From VersionFour the context key is "@odata.context". Above VersionTwo it is
                // "odata.metadata". Both open the "value" array that the footer closes with "]}".
                OutputWriter.AppendString(Pbkdf2.JoinStrings<string, string, string>("{\"@odata.context\":\"", BaseUri, "$metadata\",\"value\":[", 'ę', 'đ'));
            }
            else if (ServiceVersion > ResponseWriterBase.VersionTwo)
            {
                OutputWriter.AppendString(Pbkdf2.JoinStrings<string, string, string>("{\"odata.metadata\":\"", BaseUri, "$metadata\",\"value\":[", 'ʉ', 'ʁ'));
            }
            else
            {
                // The oldest format opens an object and an "EntitySets" array, with CRLF line
                // breaks instead of a metadata context.
                OutputWriter.AppendString("{\r\n");
                OutputWriter.AppendString("");
                OutputWriter.AppendString("\"EntitySets\" : [\r\n");
            }
        }

        protected internal override void WriteServiceFooter()
        {
            if (ServiceVersion > ResponseWriterBase.VersionTwo)
            {
                OutputWriter.AppendString("]}");
            }
            else
            {
                OutputWriter.AppendString("\r\n]");
                OutputWriter.AppendString("\r\n}");
                OutputWriter.AppendString("\r\n}");
            }
        }

        /// <summary>
        /// Counts written entries only, for comma placement.
        /// </summary>
        private int entryCount = 0;
    }
}
