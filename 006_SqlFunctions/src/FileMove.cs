/*
 * Moves a file or directory through the file service. Execute decodes source and destination,
 * rejects equal paths, and records the source, its kind, the force flag, the request and the
 * service in fields that MoveFile and MoveDirectory read later. A file is moved with MoveFileTo
 * after the parent directory of its destination has been checked or, with force, created. A
 * directory is rebuilt at the destination by MoveDirectory, which creates the target, moves the
 * children one by one and then deletes the source. Each moved item produces a source and
 * destination pair on the context.
 */
using System;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Moves a file or directory to the path specified.
    /// Inputs: source, destination and force (creates missing destination directories).
    /// Outputs: the source and destination paths.
    /// </summary>
    internal class FileMove : Definition
    {
        /// <summary>
        /// State for the current call: Execute resets sourceIsFile and overwrites the other fields
        /// before any move. The helpers rely on context, fileService and force already being set.
        /// </summary>
        internal string sourcePath = null;
        internal bool sourceIsFile = false;
        internal bool force = false;
        internal ElementFactory context = null;
        internal FileService2 fileService = null;

        public string GetDescription()
        {
            string description = "<mirorel:info desc='Moves a file or directory to the path specified.'>" + "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" + "<input name=source desc='The source path to be moved.' required=true/>" + "<input name=destination desc='The destination to be moved to.' required=true/>" + "<output name=source desc='The full path of the source file.'/>" + "<output name=destination desc='The full path of the destination file.'/>" + "</mirorel:info>";
            return description;
        }

        public void Execute(ElementFactory request)
        {
            context = request;
            sourceIsFile = false;
            force = ValueParser.B(request.pN("force"));

            string source, destination;
            try
            {
                source = FileHelper.y(request.pT(request.pN("source")), "utf-8");
                destination = FileHelper.y(request.pT(request.pN("destination")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw new NamedException("file:move", FileHelper.u(ex));
            }
            if (source.Equals(destination))
                FileHelper.J("The source path must be different from the destination.");
            FileService2 service = (FileServiceRouter)request.pd("file.service");
            fileService = service;
            sourcePath = source;
            try
            {
                if (!service.FileExists(sourcePath, ""))
                {
                    FileHelper.J("The source \"" + sourcePath + "\" specified in file move does not exist.");
                }
                else
                {
                    // Anything whose item type is not "file" is handled by the directory branch
                    // below.
                    if (service.GetItemType(sourcePath, "").Equals("file"))
                        sourceIsFile = true;
                }
            }
            catch (IOException ex)
            {
                throw new NamedException("file:move", FileHelper.u(ex));
            }
            if (sourceIsFile)
            {
                // The parent is the part of the destination before its last separator; with no
                // separator, the whole destination is checked. Example: for "out/sub/a.txt" with
                // separator "/", separatorIndex is 7, so StringUtil.h receives the range 0 to 7.
                string parentPath = destination;
                int separatorIndex = parentPath.LastIndexOf(FileHandle.DirectorySeparator());
                if (separatorIndex != -1) //identify parent path
                    parentPath = StringUtil.h(parentPath, 0, separatorIndex);
                try
                {
                    if (!service.FileExists(parentPath, ""))
                    {
                        if (force)
                            service.CreateDirectoryChecked(parentPath, "f");
                        else
                            FileHelper.J("The destination directory \"" + parentPath + "\" does not exist.");
                    }
                    MoveFile(sourcePath, destination);
                }
                catch (IOException ex)
                {
                    FileHelper.a(ex, "Unable to move file \"" + sourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.u(ex) + ".");
                }
            }
            else
            {
                try
                {
                    // An existing destination whose item type is "file" is refused before any
                    // directory is created.
                    if (service.GetItemType(destination, "").Equals("file") && service.FileExists(destination, ""))
                    {
                        FileHelper.J("The source specfied can be one or more files which cannot be moved to a single file.");
                    }
                    // Without force, a missing destination directory goes to FileHelper.J; with
                    // force, it is created with the "f" option.
                    if (!service.FileExists(destination, ""))
                    {
                        if (force)
                            service.CreateDirectoryChecked(destination, "f");
                        else
                            FileHelper.J("The destination directory \"" + destination + "\" does not exist.");
                    }
                    // This call sits inside a handler for any Exception, while the file branch
                    // handles only IOException.
                    MoveDirectory(sourcePath, destination);
                }
                catch (Exception ex)
                {
                    FileHelper.a(ex, "Unable to move directory \"" + sourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.u(ex) + ".");
                }
            }
        }

        /// <summary>
        /// Passes "f" to MoveFileTo when force is set, then reports the pair with a timestamped
        /// message. MoveDirectory also calls this method for each file it meets.
        /// </summary>
        private void MoveFile(string source, string destination)
        {
            fileService.MoveFileTo(source, destination, force ? "f" : "");
            context.HH("source", source);
            context.HH("destination", destination);
            context.Hr(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + FileHelper.h() + ".");
        }

        /// <summary>
        /// Recreates source under destination. The target directory is created with "f", and every
        /// entry listed with "all" is moved to the destination, the separator and its name;
        /// directories are moved recursively and files through MoveFile. The emptied source is
        /// deleted last. Example: moving a/ containing x.txt and b/ to c gives c/x.txt and c/b,
        /// then a is deleted. Entries of any other kind are not moved.
        /// </summary>
        private void MoveDirectory(string source, string destination)
        {
            fileService.CreateDirectoryChecked(destination, "f");
            FileEntry[] entries = fileService.ListEntries(source, "*", "all");
            for (int index = 0; index < entries.Length; index++)
            {
                FileEntry entry = entries[index];
                string target = destination + FileHandle.DirectorySeparator() + entry.Name;
                if (entry.Kind.Equals("dir"))
                {
                    MoveDirectory(entry.FullPath, target);
                    // A subdirectory is reported only after its own contents have been moved, so
                    // the rows come out children first.
                    context.HH("source", entry.FullPath);
                    context.HH("destination", target);
                    context.Hr(entry.FullPath, "Directory \"" + entry.FullPath + "\" was moved to \"" + target + "\" on " + FileHelper.h() + ".");
                }
                else if (entry.Kind.Equals("file"))
                {
                    MoveFile(entry.FullPath, target);
                }
            }
            //finally remove the source directory
            fileService.DeleteItem(source, "");
        }
    }
}
