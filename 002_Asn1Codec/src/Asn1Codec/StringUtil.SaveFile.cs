using System.IO;
using MelmeTro;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>Saves the bytes to a file through the request's file service, making its folder as needed: written
        /// over from the start when truncate is set, added at its end when append is.</summary>
        internal static void t(MIRORELContext context, byte[] data, string path, bool truncate, bool append)
        {
            Stream stream = ((MIRORELFileService)context.GetService("file.service")).OpenWrite(path, append ? "fw+" : "fw", truncate);
            try
            {
                stream.Write(data, 0, data.Length);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>Saves the text (US-ASCII) to a file the same way: written over, or added at its end when
        /// append is set.</summary>
        internal static void t(MIRORELContext context, string text, string path, bool append)
        {
            t(context, System.Text.Encoding.ASCII.GetBytes(text), path, !append, append);
        }
    }
}
