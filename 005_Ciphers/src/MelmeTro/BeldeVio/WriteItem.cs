using System;
using System.IO;
using System.Text;
using Ciphers;

namespace MelmeTro.BeldeVio
{
    public class WriteItem : MIRORELOperation
    {
        public string Info()
        {
            string info = Pbkdf2.JoinStrings<string, string, string>("<mirorel:info desc='Reads an mirorel item from a file.'>", Asn1Codec.MirorelSupport.MirorelNamespaceDecl, "<input name=file desc='The path of the file to write the item to.' required='true'/><input name=overwrite desc='Determines whether to overwrite the file if exists.' def='true' /><input name=format desc='The format of the file to output.' values='XML,JSON,RSS,ATOM,VCARD' def='XML'/><input name=prefix desc='The prefix used to filter the attributes.' def='*'/><input name=cardpropertyonly desc='Indicates whether to output vCard pre-defined properties only.' def='false'/><output name=file desc='The path of the file.'/></mirorel:info>", 'ǟ', 'Ǘ');
            return info;
        }
        /// <summary>
        /// Serializes the current item to the file in the format chosen by the format input.
        /// </summary>
        public void Exec(MIRORELContext ctx)
        {
            string path = ctx.GetInput("file");
            bool overwrite; Asn1Codec.FileItem file; FeedFormatHandler handler; Asn1Codec.FileAccessor stream; StreamWriter writer;
            if (StringUtil.IsNullOrEmpty(path))
            {
                throw new MIRORELException("mirorel:read", "The file name cannot be null.");
            }
            // Overwrite is checked before anything is opened, so a refused write leaves an
            // existing file untouched.
            overwrite = LegacyBlockCipher.ParseBooleanArg<string>(ctx.GetInput("overwrite"), 337, 'Ŧ');
            file = new Asn1Codec.FileItem(path);
            if (!(!file.IsAccessible() || overwrite))
            {
                throw new MIRORELException("mirorel:write", "File exists and overwrite is set to false.");
            }
            // Writer and stream start null so the finally block can tell which of them were
            // actually created.
            handler = FeedFormatHandler.CreateHandler(ctx); stream = null; writer = null; try
            {
                try
                {
                    stream = new Asn1Codec.FileAccessor(path, false);
                    // The writer wraps the stream, so closing the writer first flushes buffered
                    // text into the stream.
                    writer = new StreamWriter((Stream)stream, BlockSizeReader.GetEncoding('ʯ', 763));
                    // On success the writer is closed here and again in the finally block, so the
                    // close helper must tolerate a second call.
                    handler.WriteTo(writer); MIRORELLinkButton.FlushAndClose<TextWriter>(writer, 1010, 1023);
                } catch (Exception)
                {
                    throw new MIRORELException("mirorel:read", "Unable to open the file.");
                }
            } finally
            {
                // Cleanup errors are swallowed so they cannot replace the exception thrown from
                // the try block.
                try
                {
                    if (writer != null)
                    {
                        MIRORELLinkButton.FlushAndClose<TextWriter>(writer, 138, 132);
                    }
                    if (stream != null)
                    {
                        stream.Flush();
                    }
                } catch (Exception)
                {
                }
            }
        }
        public WriteItem()
        {
        }
        internal static string[] ListEntries<T0>(T0 path, int b, char c) where T0 : class
        {
            return Directory.GetFileSystemEntries((string)(object)path);
        }
        internal static bool ConvertSystemTime(ref nsoftware.Sys.Internal.Public.SYSTEMTIME systemTime, ref nsoftware.Sys.Internal.Public.MYFILETIME fileTime, int c, int d)
        {
            return nsoftware.Sys.Internal.Public.RtlLib.SystemTimeToFileTime(ref systemTime, ref fileTime);
        }
    }
}
