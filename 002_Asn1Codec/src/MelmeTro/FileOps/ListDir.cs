/*
 * Lists the entries of a directory through the file service and pushes one item per entry. Before
 * each push it sets outputs for the name, full path, times, attributes, extension, size and kind.
 * Exec resolves the path, stores the inputs in fields that List and Write share, and can split a
 * wildcard off the path to use as the mask. List writes the files of a level and then its
 * directories. With recursion on, it walks into every subdirectory whether or not the mask matches
 * it.
 */
using Asn1Codec;
using MelmeTro;
using System;
using System.IO;

namespace MelmeTro.FileOps
{
    public partial class ListDir : MIRORELOperation, MIRORELCallback
    {
        #region MIRORELOperation Members

        public string Info()
        {
            return "<mirorel:info desc='Lists the files and directories in the specified path.'>" +
            "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
            "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>" +
            "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>" +
            "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>" +
            "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>" +
            "<output name='fullname' desc='The full path of the file or directory in the current entry.'/>" +
            "<output name='name' desc='The name of the file or directory in the current entry.'/>" +
            "<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>" +
            "<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>" +
            "<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>" +
            "<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>" +
            "<output name='extension' desc='The extension of the entry.'/>" +
            "<output name='size' desc='The size of the file in bytes.'/>" +
            "<output name='isdir' desc='Whether the entry is a file or directory.'/>" +
            "</mirorel:info>";
        }

        /// <summary>
        /// These filters and the mask live on the instance, so the recursive List and the Write
        /// helper see what Exec set. Files and directories both start enabled, and fileordir turns
        /// one of them off.
        /// </summary>
        private Boolean m_files = true;
        private Boolean m_dirs = true;
        private Boolean m_recurse = false;
        private String m_mask = "*";
        private MIRORELContext m_context;

        public void Exec(MIRORELContext context)
        {
            m_context = context;

            FileService fileService = (FileServiceRouter)context.GetService("file.service");
            string path = "";
            try
            {
                // As in the other file operations, the mapped input is read as a UTF-8 text file,
                // and its content is the path that gets listed.
                path = FileHelper.ReadTextFile(context.MapPath(context.GetInput("path")), "utf-8");
            }
            catch (Exception e)
            {
                throw new MIRORELException("file:listDir", FileHelper.GetErrorMessage(e));
            }

            string fileordir = context.GetInput("fileordir");
            // A missing fileordir becomes empty, which matches neither value below, so both kinds
            // stay listed, the same as "all".
            if (fileordir == null)
            {
                fileordir = "";
            }

            if (fileordir == "files")
            {
                m_dirs = false;
            }
            else if (fileordir == "dirs")
            {
                m_files = false;
            }

            // This can be null when the input is absent. The conflict check below treats only a
            // non-null mask other than "*" as explicit.
            m_mask = context.GetInput("mask");

            m_recurse = context.GetInput("recurse").ToBool();

            // The query of a URL (the keys of an s3:// or mscs:// path) is no mask.
            string masked = path.IndexOf("://") > 0 ? path.Split('?')[0] : path;
            if (masked.IndexOfAny(new char[] { '*', '?' }) != -1 && m_mask != null && m_mask != "*")
            {
                FileHelper.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
            }
            else if (masked.IndexOfAny(new char[] { '*', '?' }) != -1)
            {
                // The parent and the mask come from the raw input, not from the path resolved
                // above. The text after the last separator becomes the mask, and the text before
                // it is mapped again to give the directory.
                string input = context.GetInput("path");
                if (input.EndsWith(FileItem.Separator))
                {
                    input = input.Substring(0, input.Length - 1); // remove last char if slash
                }
                int lastSlash = input.LastIndexOf(FileItem.Separator);
                if (lastSlash != -1)
                {
                    path = context.MapPath(input.Substring(0, lastSlash));
                    m_mask = input.Substring(lastSlash + 1);
                }
                else
                {
                    // A wildcard with no separator, such as "*.txt", has no parent to split off
                    // and is refused.
                    FileHelper.ThrowError("Can't find parent path and mask");
                }   
            }
            try
            {
                // The path must exist, and the kind that ReadText reports for it must be "dir";
                // either failure throws before anything is listed.
                if (!fileService.FileExists(path, ""))
                {
                    FileHelper.ThrowError("The source path \"" + path + "\" specified does not exist.");
                }
                else if (fileService.ReadText(path, "") != "dir")
                {
                    FileHelper.ThrowError("The source path \"" + path + "\" specified is not a valid directory.");
                }

                List(path, fileService);
            }
            catch (IOException e)
            {
                // IO errors from the checks or from the listing are rethrown with the path and the
                // underlying message.
                FileHelper.ThrowWrapped(e, "Unable to list directory \"" + path + "\". Error: " + FileHelper.GetErrorMessage(e) + ".");
            }
        }

        public void FireItem(MIRORELItem item)
        {

        }

        /// <summary>
        /// Each level writes its files first, then its directories, both filtered by the mask. For
        /// recursion, subdirectories are listed with "*", so the walk also enters directories whose
        /// names the mask excludes, and their matching contents are still listed.
        /// </summary>
        private void List(String path, FileService fileService)
        {
            if (m_files)
            {
                Write(fileService.ListFiles(path, m_mask, "file"));
            }
            if (m_dirs)
            {
                Write(fileService.ListFiles(path, m_mask, "dir"));
            }
            if (m_recurse)
            {
                object[] directories = fileService.ListFiles(path, "*", "dir");
                // A null listing skips recursion at this level, just as Write returns early on
                // null.
                if (directories != null)
                {
                    for (int i = 0; i < directories.Length; i++)
                    {
                        List(((ServerInfo)directories[i]).UserName, fileService);
                    }
                }
            }
        }

        private void Write(ServerInfo[] entries)
        {
            if (entries == null)
            {
                return;
            }
            for (int i = 0; i < entries.Length; i++)
            {
                // Host is published as the short name and UserName as the full path; the extension
                // below is cut from Host.
                m_context.SetOutput("name", entries[i].Host);
                m_context.SetOutput("fullname", entries[i].UserName);
                string extension = "";
                // The extension keeps its dot and starts at the last dot: "report.tar.gz" gives
                // ".gz", and a name with no dot gives an empty string.
                int dot = entries[i].Host.LastIndexOf('.');
                if (dot >= 0)
                {
                    extension = entries[i].Host.Substring(dot);
                }
                m_context.SetOutput("extension", extension);
                m_context.SetOutput("ctime", entries[i].Database);
                m_context.SetOutput("atime", entries[i].Schema);
                m_context.SetOutput("mtime", entries[i].Table);
                m_context.SetOutput("attributes", entries[i].Query);
                // Only entries with token "file" report CreatedAt as their size; directories and
                // any other token report "0".
                m_context.SetOutput("size", entries[i].Token == "file" ? "" + entries[i].CreatedAt : "0");
                m_context.SetOutput("isdir", entries[i].Token == "dir" ? "true" : "false");
                // rss:guid joins the full path and ExpiresAt with a hyphen.
                m_context.SetOutput("rss:guid", entries[i].UserName + "-" + entries[i].ExpiresAt);

                // The item title is the full path, and its text is the short name tagged as a
                // directory or a file.
                m_context.PushItem(entries[i].UserName, entries[i].Host + (entries[i].Token == "dir" ? " (directory)" : " (file)"));
            }
        }

        #endregion
    }
}
