/*
 * Writes a string to a file in the given encoding through the file service. Execute decodes the
 * path and gets the file name from the service so that empty or "." names can be rejected. It
 * builds a mode string from the mode and force inputs, encodes the data with System.Text.Encoding
 * and writes all the bytes through one stream, which a finally block closes. The path and a
 * timestamp are then passed to the request as the file and cdate outputs.
 */
using System;
using System.IO;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// Writes encoded data to a file.
    /// Inputs: file, data, mode (truncate or append), force and encoding.
    /// Outputs: file and cdate.
    /// </summary>
    internal class FileWrite : Definition
    {
        public string GetDescription()
        {
            string description = "<mirorel:info desc='Write encoded data to a file.'>" + "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" + "<input name=force desc='If force is set to true, the operation will create " + "missing directories.' values='true,false' def='true'/>" + "<input name=file desc='" + "The name of the file.' required=true/>" + "<input name=data desc='The data to be written to the file.' required=true/>" + "<input name=mode desc='" + "The mode of writing.' values='truncate,append' default='truncate'/>" + "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>" + "<output name=file desc='The full path of the file written to.'/>" + "<output name=cdate desc='The modified date of the file.'/>" + "</mirorel:info>";
            return description;
        }

        public void Execute(ElementFactory request)
        {
            FileService fileService = (FileServiceRouter)request.pd("file.service");

            string path;
            try
            {
                path = FileHelper.y(request.pT(request.pN("file")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw new NamedException("file:write", FileHelper.u(ex));
            }
            string fileName;
            try
            {
                fileName = fileService.GetFileName(path);
            }
            catch (IOException ex)
            {
                throw new NamedException("file:write", FileHelper.u(ex));
            }
            // A missing mode is treated as the empty string, which sets neither truncate nor
            // append.
            string modeName = request.pN("mode");
            if (modeName == null)
                modeName = "";

            bool truncate = false;
            if (modeName.Equals("truncate"))
                truncate = true;

            bool append = (modeName.Equals("append") ? true : false);
            bool force = ValueParser.B(request.pN("force"));

            string data = request.pN("data");
            string encoding = request.pN("encoding").ToUpper();
            // The mode letters are "w" always, "+" for append and "f" for force. Example:
            // mode=append with force=true gives "w+f". Truncate mode is not a letter; it is passed
            // separately as the last argument to OpenStream.
            string mode = "w";
            if (append) mode += "+";
            if (force) mode += "f";

            // The name check runs before the data is encoded or the stream opened, and its message
            // includes the rejected name.
            if (fileName == null || fileName.Equals("") || fileName.Equals("."))
                FileHelper.J("The file name specified \"" + fileName + "\" is not a valid file name.");

            try
            {
                // The data is encoded before the file is opened, so an encoding name that
                // Encoding.GetEncoding does not accept fails before the file is touched.
                byte[] fileBytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
                StreamWrapper stream = (StreamWrapper)fileService.OpenStream(path, mode, truncate);
                try
                {
                    stream.Write(fileBytes);
                }
                finally
                {
                    stream.Close();
                }
            }
            catch (IOException ex)
            {
                FileHelper.a(ex, "Unable to write data to \"" + path + "\". Error: " + FileHelper.u(ex) + ".");
            }
            request.HH("file", path);
            request.HH("cdate", FileHelper.h());
            request.Hr("File write.", "File \"" + path + "\" was created on " + FileHelper.h() + ".");
        }
    }
}
