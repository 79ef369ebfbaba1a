/*
 * Operation that creates a text file through the file service and writes the "data" input in the
 * requested encoding. Exec maps the path and checks its name, then builds a mode string for
 * OpenWrite from the "mode" and "force" inputs. It writes, flushes and closes the stream, then
 * sets the file and cdate outputs and pushes a log item.
 */
using System;
using System.IO;
using Asn1Codec;

namespace MelmeTro.FileOps
{
	public class Create : MIRORELOperation
	{
		public String Info()
		{
			String info_xml = "<mirorel:info desc='Creates a text file, and optionally writes to it.'>"
                + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
                + "<input name=file desc='The name of the file to be created.' required=true/>"
                + "<input name=data desc='The data to be written in the file.' default=''/>"
				+ "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>"
                + "<input name=encoding desc='The encoding of the file.' default='UTF-8' />"
				+ "<output name=file desc='The full path of the file created.'/>"
				+ "<output name=cdate desc='The creation date of the file.'/></mirorel:info>";
            
            return info_xml;
		}

        /// <summary>
        /// Read from the "force" input on every Exec. When true it adds "f" to the open mode.
        /// </summary>
        bool force = false;

		public void Exec(MIRORELContext context)
		{
            string fileName;
            try
            {
                // Mapping or round-trip failures become a file:create error that carries the
                // original message.
                fileName = FileHelper.ReadTextFile(context.MapPath(context.GetInput("file")), "utf-8");
            }
            catch (Exception e) { throw new MIRORELException("file:create", FileHelper.GetErrorMessage(e)); }

            object fs = (FileServiceRouter)context.GetService("file.service");

            string actualFile;
            try
            {
                // The name part is only checked here. The full fileName is what gets opened and
                // reported.
                actualFile = ((MIRORELFileService)fs).GetFileName(fileName);
            }
            catch (IOException e) { throw new MIRORELException("file:create", FileHelper.GetErrorMessage(e)); }

            force = execmodel.SelectStatement.ParseBoolFlag(context.GetInput("force"));

            // Null, empty or "." names are rejected before anything is opened.
            if (actualFile == null || unauth_rst.StringsEqual(actualFile, "") || unauth_rst.StringsEqual(actualFile, ".")) 
            {
                FileHelper.ThrowError("The file name specified \"" + actualFile + "\" is not a valid file name.");
            }

            string data = context.GetInput("data");
            string mode = context.GetInput("mode");
            string enc = unauth_rst.NormalizeName(context.GetInput("encoding"));

            // A missing mode becomes "", which matches neither value, so truncate stays false and
            // the mode string stays "w".
            if (mode == null) mode = "";

            bool truncate = false;
            if(unauth_rst.StringsEqual(mode, "truncate"))
            {
                truncate = true;
            }

            bool append = unauth_rst.StringsEqual(mode, "append");

            // append with force gives "w+f", and truncate without force gives "w". Truncation
            // travels as the separate truncate argument, not inside the string.
            string fopenMode = "w";

            if (append) { fopenMode = fopenMode + "+"; }

            if (force) { fopenMode = fopenMode + "f"; }

            try
            {
                // The data is encoded before the stream is opened, so a failed encoding lookup
                // happens before the file is touched. Only IOException is turned into the write
                // error message below.
                byte[] dataEnc = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes(KeyStoreWrapper.GetEncoding(enc), data);
                OutputStream cc = (OutputStream)((MIRORELFileService)fs).OpenWrite(fileName, fopenMode, truncate);
                cc.Write(dataEnc);
                cc.Flush();
                cc.Close();
            }
            catch (IOException e)
            {
				string detail = FileHelper.GetErrorMessage(e);
                String text2 = "Unable to write data to \"" + fileName + "\". Error: " + detail + ".";
				FileHelper.ThrowError(text2);
            }

            context.SetOutput("file", fileName);
            // cdate and the log text each call CurrentTimestamp on their own, so the two values
            // can differ by a second.
            context.SetOutput("cdate", FileHelper.CurrentTimestamp());
            context.PushItem("File creation.", "File \"" + fileName + "\" was created on " + FileHelper.CurrentTimestamp() + ".");
		}

        internal static DateTime AddMonthsTo(ref DateTime date, int months)
        {
            return date.AddMonths(months);
        }

        internal static DateTime AddMonthsTo(ref DateTime date, int months, int key1, int key2)
        {
            return date.AddMonths(months);
        }
	}
}
