/*
 * Opens a file as a write-only base stream; every constructor chains down to the path, append and
 * share form.
 */
using System;
using System.IO;

namespace Asn1Codec {
    internal sealed class FileDataSink : BufferedStreamBase {
        internal FileDataSink(ByteEncoder source) : this(source.GetPath(), false) { 
        }

        internal FileDataSink(ByteEncoder source, bool append) : this(source.GetFilePath(), append) { 
        }

        internal FileDataSink(string path) : this(path, false) { 
        }

        /// <summary>
        /// The default FileShare.None keeps other openers out while this sink holds the file.
        /// </summary>
        internal FileDataSink(string path, bool append) : this(path, append, FileShare.None) {
        }

        internal FileDataSink(string path, bool append, FileShare share) {
            try {
                // Without append, FileMode.Create truncates any existing file.
                BaseStream = ByteEncoder.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            } catch (Exception ex) {
                // Any failure while opening is rethrown as IOException, with the original kept as
                // the inner exception.
                throw new IOException(AttributeCodec.ExtractErrorMessage(ex, 250, 168), ex);
            }
        }
    }
}
