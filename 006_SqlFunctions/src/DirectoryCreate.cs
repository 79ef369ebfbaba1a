/*
 * Implements a named file operation that creates one directory. GetDescription returns the XML
 * metadata declaring the force and path inputs and the path and cdate outputs. Execute reads those
 * inputs from the request, calls CreateDirectoryChecked on the service stored under
 * "file.service", and passes the results back to the request.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Creates the specified directory.
    /// </summary>
    internal class DirectoryCreate : Definition
    {
        public string GetDescription()
        {
            string description = "<mirorel:info desc='Creates the directory specified by the path.'>" + "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" + "<input name=force desc='If force is set to true, the operation will create " + "missing directories.' values='true,false' def='true'/>" + "<input name=path desc='" + "The path of the directory to be created.' required=true/>" + "<output name=path desc='The directory created.'/>" + "<output name=cdate desc='The create date of the directory.'/>" + "</mirorel:info>";
            return description;
        }

        public void Execute(ElementFactory request)
        {
            // The service is looked up by key on every call and cast through FileServiceRouter
            // before it is used as FileService2.
            FileService2 fileService = (FileServiceRouter)request.pd("file.service");
            string path;
            try
            {
                // Any failure while reading or converting the path input is rethrown as a
                // NamedException tagged file:MakeDir, so the option handling below never runs with
                // an unset path.
                path = FileHelper.y(request.pT(request.pN("path")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw new NamedException("file:MakeDir", FileHelper.u(ex));
            }
            string options = "";
            bool force = ValueParser.B(request.pN("force"));
            // Options are passed as a string of letters: force=true gives "f", and otherwise the
            // empty string is passed.
            if (force) options += "f";
            if (path == null || path.Equals(""))
                FileHelper.J("Directory could not be created because invalid path was specified.");
            try
            {
                // An IOException from the service is passed to FileHelper.J together with the path
                // and the text returned by FileHelper.u.
                fileService.CreateDirectoryChecked(path, options);
            }
            catch (IOException ex)
            {
                string error = FileHelper.u(ex);
                FileHelper.J("Unable to create directory to \"" + path + "\". Error: " + error + ".");
            }
            // Both outputs are set only after the create call returns. FileHelper.h is called
            // separately for cdate and for the message text.
            request.HH("path", path);
            request.HH("cdate", FileHelper.h());
            request.Hr("Directory creation.", "Directory \"" + path + "\" was created on " + FileHelper.h() + ".");
        }
    }
}
