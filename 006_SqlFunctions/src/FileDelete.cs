/*
 * Deletes a file or a whole directory tree through the file service. Execute decodes the file
 * input, confirms that the path exists and reads its item type. A file is deleted directly; a
 * directory first has its contents removed by DeleteContents and is then deleted itself.
 * DeleteContents and DeleteEntries fetch the service again from the context field, so Execute must
 * have stored the request there first. Every deleted path is written to the file output along with
 * a message.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Deletes the specified file or directory.
    /// </summary>
    internal class FileDelete : Definition
    {
        /// <summary>
        /// Set at the start of Execute and read by the recursive helpers, which take no request
        /// parameter.
        /// </summary>
        internal ElementFactory context;

        public string GetDescription()
        {
            string description = "<mirorel:info desc='Deletes a file or directory.'>" + "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" + "<input name=file desc='The name of the file or directory to be deleted.' required=true/>" + "<output name=file desc='The name of the file or directory that got deleted.'/>" + "</mirorel:info>";
            return description;
        }

        public void Execute(ElementFactory request)
        {
            context = request;
            FileService2 fileService = (FileServiceRouter)request.pd("file.service");
            string path;
            try
            {
                path = FileHelper.y(request.pT(request.pN("file")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw new NamedException("file:delete", FileHelper.u(ex));
            }
            // Starts as empty, so an item type that is neither "file" nor "dir" matches neither
            // branch below and nothing is deleted.
            string itemType = "";
            try
            {
                if (!fileService.FileExists(path, ""))
                {
                    FileHelper.J("The specified file or directory \"" + path + "\" could not be found.");
                }
                itemType = fileService.GetItemType(path, "");
            }
            catch (IOException ex)
            {
                throw new NamedException("file:delte", FileHelper.u(ex));
            }
            if (itemType.Equals("file"))
            {
                try
                {
                    fileService.DeleteItem(path, "");
                    request.HH("file", path);
                    request.Hr("File delete.", "Deleted file \"" + path + "\".");
                }
                catch (IOException)
                {
                    FileHelper.J("The specified file \"" + path + "\" could not be deleted.");
                }
            }
            else if (itemType.Equals("dir"))
            {
                // The contents go first, because the directory itself is deleted only after
                // DeleteContents returns.
                DeleteContents(path);
                try
                {
                    fileService.DeleteItem(path, "");
                    request.HH("file", path);
                    request.Hr("Directory delete", "Deleted directory \"" + path + "\".");
                }
                catch (IOException)
                {
                    FileHelper.J("The specified directory \"" + path + "\" could not be deleted.");
                }
            }
        }

        /// <summary>
        /// Removes contents from the bottom up. The files in this directory are deleted first, then
        /// each subdirectory is emptied recursively, then the directory list is fetched again and
        /// those now-empty subdirectories are deleted. Example: for a/ holding f1 and b/f2, the
        /// order is a/f1, a/b/f2, then a/b, and a itself is left to Execute. IOExceptions raised
        /// here become a NamedException tagged file:delete.
        /// </summary>
        private void DeleteContents(string path)
        {
            FileService2 fileService = (FileServiceRouter)context.pd("file.service");
            try
            {
                DeleteEntries(fileService.ListEntries(path, "*", "file"));
                FileEntry[] directories = fileService.ListEntries(path, "*", "dir");
                for (int index = 0; index < directories.Length; index++)
                {
                    FileEntry directory = directories[index];
                    DeleteContents(directory.FullPath);
                }
                DeleteEntries(fileService.ListEntries(path, "*", "dir"));
            }
            catch (IOException ex)
            {
                throw new NamedException("file:delete", FileHelper.u(ex));
            }
        }

        private void DeleteEntries(FileEntry[] entries)
        {
            FileService2 fileService = (FileServiceRouter)context.pd("file.service");
            for (int index = 0; index < entries.Length; index++)
            {
                FileEntry entry = entries[index];
                // isDirectory only changes the wording of the message; every entry goes through
                // the same DeleteItem call.
                bool isDirectory = entry.Kind.Equals("dir") ? true : false;
                try
                {
                    fileService.DeleteItem(entry.FullPath, "");
                    context.HH("file", entry.FullPath);
                    context.Hr(entry.FullPath, "Deleted " + (isDirectory ? "directory " : "file \"") + entry.FullPath + "\".");
                }
                catch (IOException)
                {
                    FileHelper.J("The specified directory \"" + entry.FullPath + "\" could not be deleted.");
                }
            }
        }
    }
}
