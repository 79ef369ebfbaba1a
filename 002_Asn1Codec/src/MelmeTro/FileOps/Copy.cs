/*
 * Operation that copies a file, or the entries of a directory, through the file service taken from
 * the context. Exec maps both paths and splits a wildcard source into SourcePath and MaskPattern.
 * It then decides whether the source is a single file, checks or creates the destination
 * directory, and hands off to CopyFile or CopyDir. CopyDir walks the listing, recurses into
 * subdirectories when Recurse is set, and filters files by MaskPattern. Every entry handled sets
 * the source and destination outputs and pushes a log item.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Asn1Codec;

namespace MelmeTro.FileOps
{
	public class Copy : MIRORELOperation
	{
        internal static string RemoveSubstring(string s, int startIndex, int count)
        {
            return s.Remove(startIndex, count);
        }

		public String Info()
		{
            String info_xml = "<mirorel:info desc='Copies a file or directory to the path specified.'>"
                + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
                + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
                + "<input name=source desc='The name of the file to be copied.' required=true/>"
				+ "<input name=destination desc='The name of the file after copying.' required=true/>"
                + "<input name=mask desc='The pattern that will be used to select the entries to be copied.' default='*'/>"
                + "<input name=recurse desc='Recursively copy files and directories. In this case the destination is assumed to be a directory.' values='false,true' defaul='false'/>"
				+ "<output name=source desc='The full path of the source file.'/>"
				+ "<output name=destination desc='The full path of the destination file.'/>"
				+ "</mirorel:info>";
			return info_xml;
		}

        /// <summary>
        /// Holds the directory part when the source had a wildcard, and otherwise the whole source.
        /// </summary>
        internal string SourcePath = null;
        /// <summary>
        /// Name mask checked against file names in CopyDir. Null lets every file through.
        /// </summary>
        internal string MaskPattern = null;

        /// <summary>
        /// True only when the source exists and its ReadText type is "file". It chooses CopyFile
        /// over CopyDir.
        /// </summary>
        internal bool SourceIsFile = false;
        internal bool CreateMissingDirs = false;
        internal bool Recurse = false;

        /// <summary>
        /// Context and FileService live in fields so CopyFile and CopyDir can reach them, and Exec
        /// has to set both before either helper runs.
        /// </summary>
        internal MIRORELContext Context = null;
        internal FileService FileService = null;

		public void Exec(MIRORELContext context)
		{
            Context = context;
            // Reset on each call so a value left by an earlier run does not carry over. SourcePath
            // and MaskPattern are reassigned further down.
            SourceIsFile = false;

            CreateMissingDirs = execmodel.SelectStatement.ParseBoolFlag(context.GetInput("force"));
            Recurse = execmodel.SelectStatement.ParseBoolFlag(context.GetInput("recurse"));

            string source; string destination;
            try { 
                // Both paths are mapped by the context and passed through a UTF-8 round trip. Any
                // failure becomes a file:copy error carrying the original message.
                source = FileHelper.ReadTextFile(context.MapPath(context.GetInput("source")), "utf-8");
                destination = FileHelper.ReadTextFile(context.MapPath(context.GetInput("destination")), "utf-8");
            }
            catch (System.Exception e) { throw new MIRORELException("file:copy", FileHelper.GetErrorMessage(e)); }

            MaskPattern = context.GetInput("mask");

            MIRORELFileService fs = (FileServiceRouter)context.GetService("file.service");
            this.FileService = (FileService)(object)fs;

            // The comparison happens after mapping, so two inputs that map to the same path are
            // also rejected.
            if (unauth_rst.StringsEqual(source, destination))
            {
                FileHelper.ThrowError("The source path must be different from the destination.");
            }

            // The query of a URL (the keys of an s3:// or mscs:// path) is no mask.
            string masked = source.IndexOf("://") > 0 ? source.Split('?')[0] : source;
            // A "*" or "?" left in the path means the last path segment is a mask. A wildcard
            // source never sets SourceIsFile, so it always goes through CopyDir.
            if (masked.IndexOf("*") >= 0 || masked.IndexOf("?") >= 0)
            {
                // A mask input of null or "*" counts as unset, so only a real second mask
                // conflicts with the one in the path.
                if (MaskPattern != null && !unauth_rst.StringsEqual(MaskPattern, "*"))
                {
                    FileHelper.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }

                SourcePath = source;

                int lastSlash = SourcePath.LastIndexOf(FileItem.Separator);
                // For a source of "in", then the separator, then "*.txt", SourcePath becomes "in"
                // and MaskPattern becomes the name part that GetFileName returns. With no
                // separator, SourcePath stays the whole source.
                if (lastSlash != -1) { SourcePath = ByteConverter.Substring(SourcePath, 0, lastSlash); }

                try
                {
                    MaskPattern = FileService.GetFileName(source);
                }
                catch (IOException e)
                {
                    throw new MIRORELException("file:copy", "Could not get source mask");
                }
            }
            else
            {
                SourcePath = source;
                try
                {
                    // A ReadText type of "file" marks a single file. Any other type is copied as a
                    // directory.
                    if (FileService.FileExists(SourcePath, ""))
                    {
                        if (unauth_rst.StringsEqual(FileService.ReadText(SourcePath, ""), "file"))
                        {
                            SourceIsFile = true;
                        }
                    }
                    else
                    {
                        // A missing source throws IOException so it reaches the same catch, and
                        // the same message, as a failed lookup.
                        throw new IOException();
                    }
                }
                catch (IOException e)
                {
                    FileHelper.ThrowError("The source \"" + SourcePath + "\" specified in file copy does not exist.");
                }
            }

            if (SourceIsFile)
            {
                String dest = destination;

                // For a single file, the parent path before the last separator must exist. With
                // force it is created with ReplaceFile and "f". Without a separator, the whole
                // destination is checked instead.
                int lastSlash = dest.LastIndexOf(FileItem.Separator);
                if (lastSlash != -1) { dest = ByteConverter.Substring(dest, 0, lastSlash); }
                try
                {
                    if (!FileService.FileExists(dest, "")) //directory
                    {
                        if (CreateMissingDirs)
                        {
                            FileService.ReplaceFile(dest, "f");
                        }
                        else
                        {
                            FileHelper.ThrowError("The destination directory \"" + dest + "\" does not exist.");
                        }
                    }

                    CopyFile(SourcePath, destination);
                }
                catch (IOException e)
                {
                    FileHelper.ThrowWrapped(e, "Unable to copy file \"" + SourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetErrorMessage(e) + ".");
                }
            }
            else
            {
                try
                {
                    // A wildcard or directory source can produce several files, so a destination
                    // that exists with type "file" is refused.
                    if (unauth_rst.StringsEqual(FileService.ReadText(destination, ""), "file") && FileService.FileExists(destination, ""))
                    {
                        FileHelper.ThrowError("The source specfied can be one or more files which cannot be copied to a single file.");
                    }

                    if (!FileService.FileExists(destination, "")) //directory
                    {
                        if (CreateMissingDirs)
                        {
                            FileService.ReplaceFile(destination, "f");
                        }
                        else
                        {
                            FileHelper.ThrowError("The destination directory \"" + destination + "\" does not exist.");
                        }
                    }

                    // Any IOException from the checks or the copy is reported with both paths and
                    // the underlying message.
                    CopyDir(SourcePath, destination);
                }
                catch (IOException e)
                {
                    FileHelper.ThrowWrapped(e, "Unable to copy directory \"" + SourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetErrorMessage(e) + ".");
                }

            }
            
		}

        /// <summary>
        /// An existing destination whose type reads "file" is refused with IOException unless force
        /// was set. Exec's catch turns that into the copy error. Outputs are set per file, so after
        /// a directory copy they hold the last entry handled.
        /// </summary>
        void CopyFile(String source, String destination)
        {
            if (FileService.FileExists(destination, ""))
            {
                if (unauth_rst.StringsEqual(FileService.ReadText(destination, ""), "file") && !CreateMissingDirs)
                {
                    throw new IOException("Cannot overwrite existing file " + destination);
                }
            }

            FileService.MoveTo(source, destination, "f");

            Context.SetOutput("source", source);
            Context.SetOutput("destination", destination);

            Context.PushItem(source, "File \"" + source + "\" was copied to \"" + destination + "\" on " + FileHelper.CurrentTimestamp() + ".");
        }

        void CopyDir(String source, String destination)
        {
            // Each entry is a ServerInfo. Host is joined onto destination, UserName is the path
            // passed on as the source, and Token chooses the branch. Entries whose Token is
            // neither "dir" nor "file" are skipped.
            Array aa = FileService.ListFiles(source, "*", "all");

            for (int i = 0; i < aa.Length; i++)
            {
                ServerInfo file = (ServerInfo)aa.GetValue(i);

                string dest = Utilities2.CombinePath(destination, file.Host);

                if (unauth_rst.StringsEqual(file.Token, "dir"))
                {
                    if (!FileService.FileExists(dest, "")) //directory
                    {
                        // A directory is reported only when it had to be created. One that already
                        // exists is reused without an output or log item.
                        FileService.ReplaceFile(dest, "f");

                        Context.SetOutput("source", file.UserName);
                        Context.SetOutput("destination", dest);
                        Context.PushItem(file.UserName, "Directory \"" + file.UserName + "\" was copied to \"" + dest + "\" on " + FileHelper.CurrentTimestamp() + ".");
                    }

                    // Without recurse, subdirectories are still created at the destination, but
                    // their contents are not copied.
                    if (Recurse) CopyDir(file.UserName, dest);
                }
                else if (unauth_rst.StringsEqual(file.Token, "file"))
                {
                    // The mask filters files only. Directories are created whatever their name.
                    if (MaskPattern != null && !Utilities2.PathsMatchInfo(file.Host, MaskPattern)) continue;
                    CopyFile(file.UserName, dest);
                }
            }
        }
	}
}
