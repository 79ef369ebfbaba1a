/*
 * Creates a directory through the file service and reports its path and a creation timestamp. The
 * path is resolved the same way as in the other file operations. The force input becomes the "f"
 * flag that ReplaceFile receives; without force the flag is empty.
 */
using Asn1Codec;
using MelmeTro;
using System;
using System.CodeDom;
using System.IO;
using System.Security.Cryptography;

namespace MelmeTro.FileOps
{
    public partial class MakeDir : MIRORELOperation
    {
        #region MIRORELOperation Members

        public string Info()
        {
            return "<mirorel:info desc='Creates the directory specified by the path.'>" +
            "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
            "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
            "<input name=path desc='The path of the directory to be created.' required=true/>" +
            "<output name=path desc='The directory created.'/>" +
            "<output name=cdate desc='The create date of the directory.'/>" +
            "</mirorel:info>";
        }

        public void Exec(MIRORELContext context)
        {
            FileService fileService = (FileServiceRouter)context.GetService("file.service");

            String path = null;
            try
            {
                // The mapped input names a UTF-8 text file, and the content of that file is the
                // directory path.
                path = FileHelper.ReadTextFile(context.MapPath(context.GetInput("path")), "utf-8");
            }
            catch(Exception e) 
            {
                throw new MIRORELException("file:MakeDir", FileHelper.GetErrorMessage(e));
            }

            String force = "";
            // Force on yields the flag "f", the same flag Move passes when it creates missing
            // directories; force off leaves the flag empty.
            if (context.GetInput("force").ToBool())
            {
                force = "f";
            }

            // A null or empty path is refused before the service is called.
            if ( ! (path is string) || path == "" )
            {
                FileHelper.ThrowError("Directory could not be created because invalid path was specified.");
            }
            
            try
            {
                // An IO failure is turned into an error that names the path and carries the
                // underlying message.
                fileService.ReplaceFile(path, force);
            }
            catch (IOException e)
            {
                FileHelper.ThrowError("Unable to create directory to \"" + path + "\". Error: " + FileHelper.GetErrorMessage(e) + ".");
            }

            context.SetOutput("path", path);
            // cdate is the time of this call, not a value read back from the directory that was
            // created.
            context.SetOutput("cdate", FileHelper.CurrentTimestamp());

            context.PushItem("Directory creation.", "Directory \"" + path + "\" was created on " + FileHelper.CurrentTimestamp() + ".");
        }

        #endregion
    }
}
