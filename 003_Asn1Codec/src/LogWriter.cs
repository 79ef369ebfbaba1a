#pragma warning disable 1591
namespace Asn1Codec {
    using System.IO;

    internal sealed class LogWriter {
        public RecordSet First = new RecordSet();

        public RecordSet Second = new RecordSet();

        public RecordSet Third = new RecordSet();

        public RecordSet Fourth = new RecordSet();

        public RecordSet Fifth = new RecordSet();

        public LogWriter() {
        }

        /// <summary>
        /// text is cast to string, so only string arguments succeed; any other reference type
        /// throws InvalidCastException.
        /// </summary>
        internal static void WriteLineTo<TWriter, TText>(TWriter writer, TText text, char seed1, int seed2) where TWriter : TextWriter where TText : class {
            writer.WriteLine((string)(object)text);
        }
    }
}

#pragma warning restore 1591
