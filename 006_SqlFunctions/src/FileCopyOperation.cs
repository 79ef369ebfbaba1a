/*
 * Copies a file, the contents of a folder, or the files picked by a wildcard source, using the
 * file service taken from the context. Execute reads the inputs and sets the shared fields (source
 * folder, mask, force, recurse, service and context), then takes either the file branch or the
 * folder branch. copyFile and copyDirectory read those fields rather than taking them as
 * parameters, so Execute must set them first. A source containing '*' or '?' is split into a
 * parent folder and a mask, and is always handled by the folder branch.
 */
namespace SqlFunctions
{
	using System;

	internal class FileCopyOperation : Definition
	{
		/// <summary>
		/// Holds the folder or file being copied; for a wildcard source it holds only the part
		/// before the last separator.
		/// </summary>
		internal string sourcePath = null;
		/// <summary>
		/// File-name pattern applied to files by copyDirectory at every depth; null lets every file
		/// through, and folders are never filtered by it.
		/// </summary>
		internal string mask = null;
		/// <summary>
		/// Set only when the source exists and its item type is "file"; it decides between the file
		/// branch and the folder branch.
		/// </summary>
		internal bool sourceIsFile = false;
		/// <summary>
		/// Lets Execute create missing destination folders and lets copyFile overwrite existing
		/// destination files.
		/// </summary>
		internal bool force = false;
		internal bool recurse = false;
		internal ElementFactory context = null;
		internal FileService2 fileService = null;

		public string GetInfoXml()
		{
			string d = "<mirorel:info desc='Copies a file or directory to the path specified.'>" + "<ns prefix='file' name='http://ns.example/ns?FileOps/2.0'/>" + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" + "<input name=source desc='The name of the file to be copied.' required=true/>" + "<input name=destination desc='The name of the file after copying.' required=true/>" + "<input name=mask desc='The pattern that will be used to select the entries to be copied.' default='*'/>" + "<input name=recurse desc='Recursively copy files and directories. In this case the destination is assumed to be a directory.' values='false,true' defaul='false'/>" + "<output name=source desc='The full path of the source file.'/>" + "<output name=destination desc='The full path of the destination file.'/>" + "</mirorel:info>";
			return d;
		}

		public void Execute(ElementFactory c)
		{
			// sourceIsFile is reset here so that a value left by an earlier Execute on the same
			// instance cannot pick the wrong branch.
			this.context = c;
			this.sourceIsFile = false;
			this.force = ValueParser.B(c.pN("force"));
			this.recurse = ValueParser.B(c.pN("recurse"));

			string source, destination;

			try
			{
				// Both paths go through a UTF-8 encode and decode round trip, and any failure
				// there is reported under the file:copy name.
				source = FileHelper.Transcode(c.pT(c.pN("source")), "utf-8");
				destination = FileHelper.Transcode(c.pT(c.pN("destination")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new NamedException("file:copy", FileHelper.GetMessage(ex));
			}

			mask = c.pN("mask");
			FileService2 service = (FileServiceRouter) c.pd("file.service");
			this.fileService = service;

			// The comparison is ordinal and case-sensitive, so paths that differ only in case or
			// separator style pass this check.
			if (source.Equals(destination))
			{
				FileHelper.ThrowError("The source path must be different from the destination.");
			}

			if (source.IndexOf('*') != - 1 || source.IndexOf('?') != - 1)
			{
				if (mask != null && !mask.Equals("*"))
				{
					FileHelper.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
				else
				{
					this.sourcePath = source;
					string sRsource = this.sourcePath;
					// Without a separator the whole source, wildcard included, stays as
					// sourcePath.
					int idx = sRsource.LastIndexOf(FileHandle.DirectorySeparator());
					if (idx != - 1)
					{
						this.sourcePath = StringUtil.SliceOf(sRsource, 0, idx);
					}
					try
					{
						mask = service.GetFileName(source);
					}
					catch (System.IO.IOException)
					{
						throw new NamedException("file:copy", "Could not get source mask");
					}
				}
			}
			else
			{
				this.sourcePath = source;
				/* We need to check for existing file and directory here */
				try
				{
					// A missing source is turned into an IOException, so both it and service I/O
					// failures end in the same does-not-exist error.
					if (service.FileExists(this.sourcePath, ""))
					{
						if (service.GetItemType(this.sourcePath, "").Equals("file"))
						{
							sourceIsFile = true;
						}
					}
					else
					{
						throw new System.IO.IOException();
					}
				}
				catch (System.IO.IOException)
				{
					FileHelper.ThrowError("The source \"" + this.sourcePath + "\" specified in file copy does not exist.");
				}
			}
			/* At this point we check after getting an input that there are no overwrites to be
			 * accidentally made
			 */
			if (sourceIsFile)
			{
				// A file copy only needs the destination's parent folder, found by cutting at the
				// last separator: /out/a.txt gives /out.
				string cRdestination = destination;
				int idx = cRdestination.LastIndexOf(FileHandle.DirectorySeparator());
				if (idx != - 1)
				{
					cRdestination = StringUtil.SliceOf(cRdestination, 0, idx);
				}
				try
				{
					// A missing parent folder is created only with force; otherwise the copy stops
					// before anything is written.
					if (!service.FileExists(cRdestination, ""))
					{
						if (force)
						{
							service.CreateDirectoryChecked(cRdestination, "f");
						}
						else
						{
							FileHelper.ThrowError("The destination directory \"" + cRdestination + "\" does not exist.");
						}
					}
					// copyFile then applies its own overwrite rule to the destination file itself.
					copyFile(this.sourcePath, destination);
				}
				catch (System.IO.IOException ex)
				{
					System.IO.IOException e = ex;
					FileHelper.RethrowAsFileError(e, "Unable to copy file \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetMessage(ex) + ".");
				}
			}
			else
			{
				/* Do the same checks as the last one to stop this operation from
				 * occurring
				 */
				try
				{
					// In the folder branch the destination must be a folder: an existing file
					// there is rejected, and a missing folder is created only with force.
					if (service.GetItemType(destination, "").Equals("file") && service.FileExists(destination, ""))
					{
						FileHelper.ThrowError("The source specfied can be one or more files which cannot be copied to a single file.");
					}
					else if (!service.FileExists(destination, ""))
					{
						if (force)
						{
							service.CreateDirectoryChecked(destination, "f");
						}
						else
						{
							FileHelper.ThrowError("The destination directory \"" + destination + "\" does not exist.");
						}
					}
					// sourcePath is either the source folder or the parent folder of a wildcard
					// source; the mask does the file selection.
					copyDirectory(this.sourcePath, destination);
				}
				catch (System.IO.IOException ex)
				{
					System.IO.IOException e = ex;
					FileHelper.RethrowAsFileError(e, "Unable to copy directory \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetMessage(ex) + ".");
				}
			}
		}

		private void copyFile(string source, string destination)
		{
			// An existing destination file is overwritten only when force is set; otherwise the
			// IOException thrown here is wrapped by Execute in its unable-to-copy message.
			if (fileService.FileExists(destination, "") && fileService.GetItemType(destination, "").Equals("file") && !force)
			{
				throw new System.IO.IOException("Cannot overwrite existing file " + destination);
			}
			else
			{
				fileService.CopyFile(source, destination, "f");
				// These context calls run once per copied file, so a folder copy makes them again
				// for every file with that file's paths.
				context.HH("source", source);
				context.HH("destination", destination);
				context.Hr(source, "File \"" + source + "\" was copied to \"" + destination + "\" on " + FileHelper.GetTimestamp() + ".");
			}
		}

		private void copyDirectory(string source, string destination)
		{
			// Lists every entry with the "*" pattern and applies the mask afterwards, to files
			// only; each entry is placed under destination by its name, and entries whose kind is
			// neither "dir" nor "file" are skipped.
			FileEntry [] entries = fileService.ListEntries(source, "*", "all");
			for (int entity = 0; entity < entries.Length; entity++)
			{
				FileEntry e = entries[entity];
				string path = StringHelpers2.CombinePath(destination, e.Name);
				if (e.Kind.Equals("dir"))
				{
					// A subfolder is created and reported only if it is not yet at the
					// destination, and is descended into only when recurse is set, so without
					// recurse subfolders are created empty.
					if (!fileService.FileExists(path, ""))
					{
						fileService.CreateDirectoryChecked(path, "f");
						context.HH("source", e.FullPath);
						context.HH("destination", path);
						context.Hr(e.FullPath, "Directory \"" + e.FullPath + "\" was copied to \"" + path + "\" on " + FileHelper.GetTimestamp() + ".");
					}
					if (this.recurse)
					{
						this.copyDirectory(e.FullPath, path);
					}
				}
				else if (e.Kind.Equals("file"))
				{
					// A file is copied only when mask is null or the file name matches the mask
					// pattern, ignoring case.
					if (mask == null || WildcardMatcher.Match(e.Name, mask, true))
					{
                        // copyFile applies the force rule to each file, so one existing file
                        // without force stops the whole copy.
                        copyFile(e.FullPath, path);
					}
				}
			}
		}
	}
}
