/*
 * Sets up a read-side stream from a file name, passing IOExceptions through unchanged and wrapping
 * any other failure in an IOException.
 */
using System;
using System.IO;

namespace Asn1Codec {
    internal sealed class FileBackedStream : BufferedStreamBase
    {
        /// <summary>
        /// Chains to the file-name constructor with the string that root.xU() returns.
        /// </summary>
        internal FileBackedStream(ByteEncoder root) : this(root.xU()) {
        }
        internal FileBackedStream(string filename) {
            try
            {
                // BaseStream comes from ByteEncoder.N, given the file name with FileMode.Open,
                // FileAccess.Read and FileShare.ReadWrite.
                BaseStream = ByteEncoder.N(filename,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Non-IO failures become an IOException that keeps the original as InnerException,
                // so callers need to catch only IOException.
                throw new IOException(AttributeCodec.ExtractErrorMessage<Exception>(e,683,761),e);
            }
        }
    }
}
