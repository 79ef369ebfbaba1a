/*
 * Operation that serializes the current item through ItemFormatter into the file named by the
 * "file" input. It refuses to replace an accessible file unless "overwrite" is true. Info returns
 * the operation's inputs and outputs as an XML description. The writer is flushed and closed
 * inside the try and again in finally, where errors are swallowed, so cleanup cannot replace the
 * exception already being thrown.
 */
using System;
using System.IO;
using System.Globalization;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.BeldeVio
{
	public class WriteItem : MIRORELOperation
	{
		public String Info()
		{
            string info_xml = "<mirorel:info desc='Reads an mirorel item from a file.'>" +

                MirorelSupport.MirorelNamespaceDecl +

                "<input name=file desc='The path of the file to write the item to.' required='true'/>" +

                "<input name=overwrite desc='Determines whether to overwrite the file if exists.' def='true' />" +

                "<input name=format desc='The format of the file to output.' values='XML,JSON,RSS,ATOM,VCARD' def='XML'/>" +
                "<input name=prefix desc='The prefix used to filter the attributes.' def='*'/>" +
                "<input name=cardpropertyonly desc='Indicates whether to output vCard pre-defined properties only.' def='false'/>" +
               
                "<output name=file desc='The path of the file.'/>" +
                "</mirorel:info>";
            
            return info_xml;
		}

		public void Exec(MIRORELContext context)
		{
            String fileName = context.GetInput("file");
            // An empty file name stops the operation before any file is touched.
            if (Utilities2.IsEmpty(fileName)) throw new MIRORELException("mirorel:read", "The file name cannot be null.");

            bool overwrite = execmodel.SelectStatement.ParseBoolFlag(context.GetInput("overwrite"));

            object fileobj = new FileItem(fileName);
            // This check runs before the serializer is created and before anything is opened, so a
            // refused write leaves the existing file untouched.
            if (((FileItem)fileobj).IsAccessible() && !overwrite)
            {
                throw new MIRORELException("mirorel:write", "File exists and overwrite is set to false.");
            }

            ItemFormatter serializer = ItemFormatter.Create(context);

            OutputStream fs = null;
            StreamWriter sr = null;
            try
            {
                fs = new FileAccessor(fileName, false);
                // The writer wraps the FileAccessor stream, and its encoding comes from
                // SelectEncoding rather than from any input.
                sr = new StreamWriter((Stream)fs, CryptoHelper2.SelectEncoding());
                serializer.WriteTo(sr);
                ConsoleOutput.FlushAndClose(sr);
            }
            catch (Exception e)
            {
                // Any failure while opening or writing is reported with one fixed message, and the
                // original exception is not passed on.
                throw new MIRORELException("mirorel:read", "Unable to open the file.");
            }
            finally
            {
                try
                {
                    if (sr != null) ConsoleOutput.FlushAndClose(sr);
                    if (fs != null) ((FileAccessor)fs).y();
                }
                catch (Exception e2)
                {
                }
            }
		}

        internal static bool TryParseExactDate(string value, string[] formats, IFormatProvider provider, DateTimeStyles styles, ref DateTime result)
        {
            return DateTime.TryParseExact(value, formats, provider, styles, out result);
        }
	}
}
