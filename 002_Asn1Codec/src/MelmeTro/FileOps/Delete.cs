/*
 * Deletes a file or a whole directory through the file service. Exec resolves the input to a path,
 * stops with an error if that path does not exist, and asks the service whether the path is a
 * "file" or a "dir". Every removal, of the top entry and of any nested entry, goes through
 * Rename(path, ""). A directory is emptied depth-first before it is removed itself. Each removal
 * sets the "file" output and pushes one item.
 */
using Asn1Codec;
using MelmeTro;
using System;
using System.IO;
using System.Security.Cryptography;

namespace MelmeTro.FileOps
{
    public class Delete : MIRORELOperation
    {
        #region MIRORELOperation Members

        public string Info()
        {
            return "<mirorel:info desc='Deletes a file or directory.'>" +
            "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
            "<input name=file desc='The name of the file or directory to be deleted.' required=true/>" +
            "<output name=file desc='The name of the file or directory that got deleted.'/>" +
            "</mirorel:info>";
        }

        /// <summary>
        /// Exec sets this first, so RecursiveDelete and Write, which take no context parameter, can
        /// fetch the service and push results; they must only run after Exec.
        /// </summary>
        internal MIRORELContext context;

        public void Exec(MIRORELContext context)
        {
            this.context = context;

            FileService fileService = (FileServiceRouter)context.GetService("file.service");
            String file;
            try
            {
                // The mapped input is not the path itself: it is read as a UTF-8 text file, and
                // its text becomes the path to delete. Any failure here, including a missing
                // input, becomes a MIRORELException.
                file = FileHelper.ReadTextFile(context.MapPath(context.GetInput("file")), "utf-8");
            }
            catch (Exception e)
            {
                throw new MIRORELException("file:delete", FileHelper.GetErrorMessage(e));
            }

            String fod = "";

            try
            {
                // A missing path stops here with a message naming it, before its kind is asked
                // for.
                if (!fileService.FileExists(file, ""))
                {
                    FileHelper.ThrowError("The specified file or directory \"" + file + "\" could not be found.");
                }

                // With an empty second argument, ReadText yields the entry's kind, which is
                // compared below with "file" and "dir". Any other value matches neither branch, so
                // nothing is deleted and no output is set.
                fod = fileService.ReadText(file, "");
            }
            catch (IOException e)
            {
                throw new MIRORELException("file:delte", FileHelper.GetErrorMessage(e));
            }

            if (fod == "file")
            {
                try
                {
                    // Rename with an empty target is the call this class uses for every removal.
                    fileService.Rename(file, "");
                    context.SetOutput("file", file);
                    context.PushItem("File delete.", "Deleted file \"" + file + "\".");
                }
                catch (IOException e)
                {
                    FileHelper.ThrowError("The specified file \"" + file + "\" could not be deleted.");
                }
            }
            else if (fod == "dir")
            {
                // The contents are removed first, so the directory is already empty when it is
                // removed just below.
                RecursiveDelete(file);
                try
                {
                    fileService.Rename(file, "");
                    context.SetOutput("file", file);
                    context.PushItem("Directory delete", "Deleted directory \"" + file + "\".");
                }
                catch (IOException e)
                {
                    FileHelper.ThrowError("The specified directory \"" + file + "\" could not be deleted.");
                }
            }
        }

        /// <summary>
        /// Works depth-first. Files at this level are removed, each subdirectory is emptied by a
        /// recursive call, and then the subdirectories themselves are removed. For a/x.txt and
        /// a/b/y.txt, the call on a removes x.txt, recurses into b to remove y.txt, then removes b;
        /// Exec then removes a.
        /// </summary>
        private void RecursiveDelete(String path)
        {
            FileService fileService = (FileServiceRouter)context.GetService("file.service");
            try
            {
                Write(fileService.ListFiles(path, "*", "file"));
                object[] dirs;
                dirs = fileService.ListFiles(path, "*", "dir");

                for (int i = 0; i < dirs.Length; i++)
                {
                    // The listing is cast to ServerInfo[] to read each entry; UserName holds the
                    // path that is passed on to the recursive call.
                    ServerInfo dir = ((ServerInfo[])dirs)[i];

                    RecursiveDelete(dir.UserName);
                }
                // The subdirectories are listed again here, after each one has been emptied, and
                // are removed only now.
                Write(fileService.ListFiles(path, "*", "dir"));
            }
            catch (IOException e)
            {
                throw new MIRORELException("file:delete", FileHelper.GetErrorMessage(e));
            }
        }

        /// <summary>
        /// Removes the entries in order and records each one. The "file" output is overwritten per
        /// entry, so after the loop it holds the last entry removed, and one item is pushed per
        /// entry. The first failure stops the loop with an error.
        /// </summary>
        private void Write(ServerInfo[] entries)
        {
            FileService fileService = (FileServiceRouter)context.GetService("file.service");
            for (int i = 0; i < entries.Length; i++)
            {
                ServerInfo entry = entries[i];
                // Only the "dir" token is reported as a directory in the message; any other token
                // is reported as a file.
                String fod = entry.Token == "dir" ? "directory \"" : "file \"";

                try
                {
                    fileService.Rename(entry.UserName, "");

                    context.SetOutput("file", entry.UserName);
                    context.PushItem(entry.UserName, "Deleted " + fod + entry.UserName + "\".");
                }
                catch (IOException e)
                {
                    FileHelper.ThrowError("The specified directory \"" + entry.UserName + "\" could not be deleted.");
                }
            }
        }

        #endregion
    }
}
