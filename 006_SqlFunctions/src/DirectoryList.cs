/*
 * Lists directory entries through the file service and emits one row for each entry. Execute
 * stores the request in the context field and turns fileordir into the includeFiles and
 * includeDirectories flags. It reads mask and recurse, and if the path contains wildcard
 * characters it splits the last segment off as the mask. It then checks that the path exists and
 * is a directory before ListDirectory walks it, recursing into subdirectories when recurse is set.
 * AddEntries writes each entry's fields to the shared context. The helpers read fields that only
 * Execute sets, so they depend on Execute having run first.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Lists the files and subdirectories in the specified path.
    /// Inputs: path, mask, recurse and fileordir.
    /// </summary>
    internal class DirectoryList : Definition, EventSender
    {
        /// <summary>
        /// Holds the request of the current Execute call. AddEntries writes every row to it,
        /// because the private helpers take no request parameter.
        /// </summary>
        private ElementFactory context;
        /// <summary>
        /// Both flags start as true. A fileordir of "files" clears includeDirectories and "dirs"
        /// clears includeFiles; any other value, including "all" or a missing input, leaves both
        /// flags set.
        /// </summary>
        private bool includeFiles = true;
        private bool includeDirectories = true;
        private bool recurse = false;
        private string mask = "*";

        public string GetDescription()
        {
            string description = "<mirorel:info desc='Lists the files and directories in the specified path.'>" + "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" + "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>" + "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>" + "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>" + "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>" + "<output name='fullname' desc='The full path of the file or directory in the current entry.'/>" + "<output name='name' desc='The name of the file or directory in the current entry.'/>" + "<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>" + "<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>" + "<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>" + "<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>" + "<output name='extension' desc='The extension of the entry.'/>" + "<output name='size' desc='The size of the file in bytes.'/>" + "<output name='isdir' desc='Whether the entry is a file or directory.'/>" + "</mirorel:info>";
            return description;
        }

        public void Execute(ElementFactory request)
        {
            context = request;
            FileService2 fileService = (FileServiceRouter)request.pd("file.service");
            string path;
            try
            {
                path = FileHelper.y(request.pT(request.pN("path")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw new NamedException("file:listDir", FileHelper.u(ex));
            }
            string fileOrDir = request.pN("fileordir");
            // A missing fileordir is treated as the empty string, so the Equals calls below never
            // see null.
            if (fileOrDir == null)
                fileOrDir = "";

            if (fileOrDir.Equals("files"))
                includeDirectories = false;
            else if (fileOrDir.Equals("dirs"))
                includeFiles = false;

            mask = request.pN("mask");
            this.recurse = ValueParser.B(request.pN("recurse"));
            // A '*' or '?' in the decoded path means its last segment is a pattern. This is
            // accepted only when mask is unset or "*"; an explicit mask combined with a wildcard
            // path goes to FileHelper.J.
            if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1)
            {
                if (mask == null || mask.Equals("*"))
                {
                    //the last part of the path is the pattern
                    string rawPath = request.pN("path");
                    //remove a trailing separator before splitting path and mask
                    if (rawPath.EndsWith(FileHandle.DirectorySeparator()))
                        rawPath = StringUtil.h(rawPath, 0, rawPath.Length - 1);
                    int separatorIndex = rawPath.LastIndexOf(FileHandle.DirectorySeparator());
                    if (separatorIndex != -1)
                    {
                        // Only the parent part goes back through request.pT. The mask comes
                        // straight from the raw path text.
                        path = request.pT(StringUtil.h(rawPath, 0, separatorIndex));
                        mask = StringUtil.h(rawPath, separatorIndex + 1, rawPath.Length);
                    }
                    else
                        FileHelper.J("Can't find parent path and mask");
                }
                else
                    FileHelper.J("Mask cannot be repeated both as part of the source path and as an input attribute.");
            }
            try
            {
                // Existence is checked before the item type, and both calls pass an empty options
                // string.
                if (!fileService.FileExists(path, ""))
                {
                    FileHelper.J("The source path \"" + path + "\" specified does not exist.");
                }
                else if (!fileService.GetItemType(path, "").Equals("dir"))
                {
                    FileHelper.J("The source path \"" + path + "\" specified is not a valid directory.");
                }
                ListDirectory(path, fileService);
            }
            catch (IOException ex)
            {
                // IOExceptions from the checks or from the listing are passed to FileHelper.a with
                // a message that names the path.
                FileHelper.a(ex, "Unable to list directory \"" + path + "\". Error: " + FileHelper.u(ex) + ".");
            }
        }

        /// <summary>
        /// EventSender requires this method, but the body is empty: this operation sends its rows
        /// through context in AddEntries.
        /// </summary>
        public void AddRow(Binding binding)
        {
        }

        /// <summary>
        /// For the given path, files are emitted first and then directories, each filtered by mask
        /// and limited by the include flags. When recurse is set, subdirectories are listed again
        /// with the mask "*", so a subdirectory whose name does not match the mask is still
        /// descended into. The method then calls itself on each full path, which gives a
        /// depth-first walk. A null listing skips the recursion.
        /// </summary>
        private void ListDirectory(string path, FileService2 fileService)
        {
            FileEntry[] directories;
            if (includeFiles)
                AddEntries(fileService.ListEntries(path, mask, "file"));
            if (includeDirectories)
                AddEntries(fileService.ListEntries(path, mask, "dir"));
            if (this.recurse)
            {
                directories = fileService.ListEntries(path, "*", "dir");
                if (directories != null)
                    for (int index = 0; index < directories.Length; index++)
                    {
                        FileEntry entry = directories[index];
                        ListDirectory(entry.FullPath, fileService);
                    }
            }
        }

        /// <summary>
        /// Writes one row for each entry by setting each field on the shared context, then calls Hr
        /// with the full path and a label that ends in " (directory)" or " (file)". A null array
        /// emits nothing.
        /// </summary>
        private void AddEntries(FileEntry[] entries)
        {
            if (entries == null)
                return;
            for (int index = 0; index < entries.Length; index++)
            {
                context.HH("name", entries[index].Name); //file name
                context.HH("fullname", entries[index].FullPath);//path name
                string extension = "";
                // extensionIndex is the position of the last dot, or -1 when the name has no dot;
                // in that case extension stays empty. Otherwise the name and that position are
                // passed to StringUtil.u.
                int extensionIndex = entries[index].Name.LastIndexOf('.');
                if (extensionIndex >= 0)
                    extension = StringUtil.u(entries[index].Name, extensionIndex);
                context.HH("extension", extension);
                context.HH("ctime", entries[index].Created);
                context.HH("atime", entries[index].Accessed);
                context.HH("mtime", entries[index].Modified);
                context.HH("attributes", entries[index].Attributes);
                // size is the entry's Length for files and the literal "0" for every other kind.
                // isdir is "true" only when Kind is "dir".
                context.HH("size", entries[index].Kind.Equals("file") ? "" + entries[index].Length : "0");
                context.HH("isdir", entries[index].Kind.Equals("dir") ? "true" : "false");
                // rss:guid joins the full path and Size with "-".
                context.HH("rss:guid", entries[index].FullPath + "-" + entries[index].Size);
                context.Hr(entries[index].FullPath, entries[index].Name + (entries[index].Kind.Equals("dir") ? " (directory)" : " (file)"));
            }
        }
    }
}
