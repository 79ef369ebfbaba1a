/*
 * Wraps either an open Stream or a file path in a StreamBase: a SeekableStream when the sink flag
 * is false, and a StreamSink when it is true.
 */
using System.IO;

namespace Asn1Codec
{
    public partial class DataSourceFactory
    {
        public static StreamBase CreateSource(object b, bool c)
        {
            object o = CreateSourceFromStream(b, c, -1);
            return (StreamBase)o;
        }

        /// <summary>
        /// Returns null instead of throwing when source is null or is not a Stream; CreateSource
        /// passes that null straight through its cast.
        /// </summary>
        public static StreamBase CreateSourceFromStream(object source, bool sink, int bufferSize)
        {
            if (source == null)
            {
                return null;
            }
            if (!(source is Stream))
            {
                return null;
            }
            if (!sink)
            {
                return new SeekableStream((Stream)source);
            }
            return new StreamSink((Stream)source);
        }

        public static StreamBase CreateSourceFromPath(string path, bool sink)
        {
            if (!sink)
            {
                return new SeekableStream(path);
            }
            return new StreamSink(path);
        }

        /// <summary>
        /// Only the SeekableStream branch receives bufferSize.
        /// </summary>
        public static StreamBase CreateSourceFromPathWithSize(string path, bool sink, int bufferSize)
        {
            if (!sink)
            {
                return new SeekableStream(path, bufferSize);
            }
            return new StreamSink(path);
        }
    }
}
