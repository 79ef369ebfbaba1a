/*
 * Moves a file or a whole directory tree through the file service. Exec resolves the source and
 * destination and decides from the source's reported kind whether it is a file. When force is on,
 * it creates a missing destination directory. It then hands off to InnerMove for a single file or
 * to RecursiveMove for a tree. A tree move copies each file, rebuilds subdirectories depth-first
 * and removes each emptied source directory. The fields carry the context, service and force flag
 * into the helpers, so Exec must run first.
 */
using Asn1Codec;
using MelmeTro;
using System;
using System.IO;
using System.Security.Cryptography;

namespace MelmeTro.FileOps
{
    public class Move : MIRORELOperation
    {
        #region MIRORELOperation Members
        /// <summary>
        /// This is per-call state set by Exec. InnerMove and RecursiveMove read the context, the
        /// service and forceCreate, while sourcePath and isFile are used only within Exec.
        /// </summary>
        internal String sourcePath = null;
        internal bool isFile = false;
        internal bool forceCreate = false;
        internal MIRORELContext context = null;
        internal FileService fileSystem = null;

        public string Info()
        {
            return "<mirorel:info desc='Moves a file or directory to the path specified.'>" +
            "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
            "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
            "<input name=source desc='The source path to be moved.' required=true/>" +
            "<input name=destination desc='The destination to be moved to.' required=true/>" +
            "<output name=source desc='The full path of the source file.'/>" +
            "<output name=destination desc='The full path of the destination file.'/>" +
            "</mirorel:info>";
        }

        public void Exec(MIRORELContext context)
        {
            this.context = context;
            // This is reset on every call because the fields outlive a call. Any source that is
            // not reported as a file must take the directory branch.
            isFile = false;

            forceCreate = context.GetInput("force").ToBool();

            String source, destination;
            try
            {
                // Both inputs are mapped and read as UTF-8 text files whose contents are the real
                // paths; a failure on either one aborts the move.
                source = FileHelper.ReadTextFile(context.MapPath(context.GetInput("source")), "utf-8");
                destination = FileHelper.ReadTextFile(context.MapPath(context.GetInput("destination")), "utf-8");
            }
            catch (Exception e)
            {
                throw new MIRORELException("file:move", FileHelper.GetErrorMessage(e));
            }

            // Equals is an exact, case-sensitive string comparison, so two different spellings of
            // the same location pass this check.
            if (source.Equals(destination)) {
                FileHelper.ThrowError("The source path must be different from the destination.");
            }

            FileService fileService = (FileServiceRouter)context.GetService("file.service");
            fileSystem = fileService;
            sourcePath = source;

            try
            {
                // Any existing source whose kind is not "file" takes the directory branch below.
                if (fileService.FileExists(sourcePath, ""))
                {
                    if (fileService.ReadText(sourcePath, "") == "file")
                    {
                        isFile = true;
                    }
                }
                else
                {
                    FileHelper.ThrowError("The source \"" + sourcePath + "\" specified in file move does not exist.");
                }
            }
            catch (IOException e)
            {
                throw new MIRORELException("file:move", FileHelper.GetErrorMessage(e));
            }

            if (isFile)
            {
                string destinationPath = destination;
                // For a file, the destination's parent is what must exist: "out/a/b.txt" gives
                // "out/a". With no separator, the whole destination string is checked instead.
                int pos = destinationPath.LastIndexOf(FileItem.Separator);
                if (pos != -1)
                {
                    destinationPath = destinationPath.Substring(0, pos);
                }
                try
                {
                    if (!fileService.FileExists(destinationPath, ""))
                    {
                        if (forceCreate)
                        {
                            // Force creates the missing parent with the "f" flag; without force
                            // the move stops here.
                            fileService.ReplaceFile(destinationPath, "f");
                        }
                        else
                        {
                            FileHelper.ThrowError("The destination directory \"" + destinationPath + "\" does not exist.");
                        }
                    }

                    InnerMove(sourcePath, destination);
                }
                catch (IOException e)
                {
                    FileHelper.ThrowWrapped(e, "Unable to move file \"" + sourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetErrorMessage(e) + ".");
                }
            }
            else 
            {
                try
                {
                    // An existing file as the destination is refused, because a directory's
                    // contents cannot all go into one file.
                    if (fileService.ReadText(destination, "") == "file" && fileService.FileExists(destination, ""))
                    {
                        FileHelper.ThrowError("The source specfied can be one or more files which cannot be moved to a single file.");
                    }

                    if (!fileService.FileExists(destination, ""))
                    {
                        if (forceCreate)
                        {
                            fileService.ReplaceFile(destination, "f");
                        }
                        else
                        {
                            FileHelper.ThrowError("The destination directory \"" + destination + "\" does not exist.");
                        }
                    }

                    // This runs only once the destination exists or has just been created.
                    RecursiveMove(sourcePath, destination);
                }
                catch (Exception e)
                {
                    FileHelper.ThrowWrapped(e, "Unable to move directory \"" + sourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetErrorMessage(e) + ".");
                }
            }
        }

        /// <summary>
        /// CopyTo receives the force flag and does not remove the source file. Each successful copy
        /// sets the source and destination outputs and pushes one item.
        /// </summary>
        private void InnerMove(String source, String destination)
        {
            fileSystem.CopyTo(source, destination, (forceCreate ? "f" : ""));

            context.SetOutput("source", source);
            context.SetOutput("destination", destination);
            context.PushItem(source, "File \""+source+"\" was moved to \""+destination+"\" on "+FileHelper.CurrentTimestamp()+".");
        }

        /// <summary>
        /// Depth-first. The destination is created with "f", each entry is copied or recursed into
        /// under destination/name, and the source directory is removed last with the same
        /// Rename(path, "") call that Delete uses. Moving src holding a.txt and sub/b.txt to dst
        /// gives dst/a.txt and dst/sub/b.txt, then removes src/sub, then src.
        /// </summary>
        private void RecursiveMove(String source, String destination)
        {
            fileSystem.ReplaceFile(destination, "f");

            Array entries = fileSystem.ListFiles(source, "*", "all");
            for (int i = 0; i < ((ServerInfo[])entries).Length; i++)
            {
                ServerInfo entry = ((ServerInfo[])entries)[i];
                String newDestination = destination + FileItem.Separator + entry.Host;
                // Entries whose token is neither "dir" nor "file" are skipped and left in the
                // source.
                if (entry.Token == "dir")
                {
                    RecursiveMove(entry.UserName, newDestination);

                    // A subdirectory's own item is pushed after the items for its contents, so
                    // items appear innermost first.
                    context.SetOutput("source", entry.UserName);
                    context.SetOutput("destination", newDestination);
                    context.PushItem(entry.UserName, "Directory \"" + entry.UserName + "\" was moved to \"" + newDestination + "\" on " + FileHelper.CurrentTimestamp() + ".");
                }
                else if (entry.Token == "file")
                {
                    InnerMove(entry.UserName, newDestination);
                }
            }
            fileSystem.Rename(source, "");
        }

        #endregion
    }
}
