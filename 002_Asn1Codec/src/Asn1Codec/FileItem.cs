namespace Asn1Codec
{
	using System;
	using System.Collections;
	using System.IO;

	using MelmeTro;
	using EvdeFen.Sql;
	
	/// <summary>
	/// Wraps one path on disk as a file or folder. probe.File stays null when the path is empty or
	/// cannot be turned into a FileInfo, and most members check for that first.
	/// </summary>
	public class FileItem {
		internal sealed class FileProbe {
		    internal System.IO.FileNotFoundException NotFoundError;
		    internal System.IO.FileInfo File;
		    internal string Path;
		}

		private FileProbe probe;
	
		// This constructor is internal. Only the local file package can construct the
		// local file objects.
		internal FileItem(string path) {
			this.probe = new FileProbe();
			
			probe.NotFoundError = null;
			probe.Path = path;
	
			// An empty path gets no FileInfo at all, so every accessor that checks for null
			// reports "" or false instead of throwing.
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(path, "", 730, 679)) {
				probe.File = null;
			} else {
				// A path the FileInfo constructor rejects is swallowed here. Callers see a null
				// File, not an exception.
				try {
					probe.File = new FileInfo(path);
				}
				catch (Exception ex) {
					probe.File = null;
				}
			}
	
			// The not-found exception is built in advance for every path, including empty and
			// rejected ones. GetPath throws it later when File is null.
			probe.NotFoundError = new FileNotFoundException(MessageFormatter.FormatMessage<string, string, string>("File ", path, " not found.", 'ń', 360));
		}
	
		internal FileItem(string parent, string child): this(CombinePath(parent, child)) {
		
		}
	
		private static string CombinePath(String parent, String child) {
			// Only two empty parts give an empty path. If just one part is empty, the other is
			// combined as it stands.
			return (MelmeTro.unauth_rst.StringsEqual<string, string>(parent, "", 199, 186) && MelmeTro.unauth_rst.StringsEqual<string, string>(child, "", 168, 213)) ? "" : Path.Combine(parent, child);
		}
	
		//
		//  Return the abstract pathname string.
		//
		internal String GetFullName() {
			return (probe.File == null) ? "" : MelmeTro.help.odata.pg_apisrvquery_rst.GetFileFullName<FileInfo>(probe.File, 'ɹ', 627);
		}
	
		internal String GetDirectoryName() {
			return (probe.File == null) ? "" : SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, 'ƶ', 413);
		}
	
		internal String GetOriginalPath() {
			return probe.Path;
		}
	
		// Return the abstract path
		//
		// @return  The pathname string of this file.
		//
		public String GetName() {
			// Unlike GetDirectoryName and GetPathOrDefault, this does not check for a null File
			// first.
			return SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, 'ň', 356);
		}
	
		internal bool IsAccessible() {
			// A directory also counts as accessible, so this is true for an existing file or a
			// folder.
			return (probe.File == null) ? false : MelmeTro.Formatters.SingleValueFormatter.CheckExists<FileSystemInfo>(probe.File, 'Ð', '¶') || IsDirectory();
		}
	
		//
		//  Delete the file or directory.
		//
		internal bool TryRemove() {
			try {
				// Folders and files are removed along different paths. Any failure is reported as
				// false rather than thrown.
				if (IsDirectory()) {
					Block64Transform.DeleteDirectory<string>(SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, 'ĭ', 257), 663, 'ʵ');
				} else {
					ExecutionContext.DeleteFile<FileSystemInfo>(probe.File, 308, 298);
				}
				return true;
			} catch(Exception) {
				return false;
			}
		}
	
		// get the length of a file
		internal long Size {
			get {
				try {
					// A missing file reports 0, the same as an empty file, and so does any error
					// while reading the length.
					return MelmeTro.Formatters.SingleValueFormatter.CheckExists<FileSystemInfo>(probe.File, 'ʊ', 'ˬ') ? AsteriskExpander.GetLength<FileInfo>(probe.File, 'ÿ', 'õ') : 0L;
				} catch(Exception) {
					return 0L;
				}
			}
		}
	
		//  Return the time that the file denoted by this abstract pathname
		//  was last modified.
		internal long GetLastWriteTicks() {
			DateTime fiTime = FileTimeReader.GetLastWriteTime<FileSystemInfo>(probe.File, 'ɷ', 593);
	
			// The raw DateTime ticks are turned into the time units PathUtil uses.
			// SetLastWriteTicks converts back with TimeToTicks, so the two must stay paired.
			return PathUtil.TicksToTime(CommandBase.GetTicks(ref fiTime, 301, 'Ī'));
		}
	
		//
		//  Set the last-modified time of the file or directory named by this
		//  abstract pathname.
		internal bool SetLastWriteTicks(long time) {
			// Only an IOException becomes false. Other exceptions, such as a null File, reach the
			// caller.
			try {
				if (IsDirectory()) {
					SecureChannel.SetFileTimes<FileSystemInfo>(new DirectoryInfo(SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, 'ͮ', 834)), new DateTime(PathUtil.TimeToTicks(time)), 907, 943);
				} else {
					FileTimeWriter.SetLastWriteTime<FileSystemInfo>(probe.File, new DateTime(PathUtil.TimeToTicks(time)), 'Ł', 'ŕ');
				}
				return true;
			} catch (IOException) {
				return false;
			}
		}
	
		private static String GetDefaultPath() {
			return MelmeTro.help.odata.pg_serverjbossmft_rst.CreateTempFilePath(111, 124);
		}
	
		internal static FileItem CreateDefault(String host, String fname) {
			// host and fname are not used. The result is always a fresh temporary path, the same
			// as CreateEmpty.
			return new FileItem(GetDefaultPath());
		}
	
		internal static FileItem CreateEmpty() {
			return new FileItem(GetDefaultPath());
		}
	
		internal static FileItem CreateInDirectory(String newAsfile) {
			// If the check on newAsfile passes, a temporary path is used. Otherwise a generated
			// name is placed inside newAsfile.
			String locPath = NameValidator.Check<string>(newAsfile, 157, '§') ? MelmeTro.help.odata.pg_serverjbossmft_rst.CreateTempFilePath(409, 394) : Path.Combine(newAsfile, CipherUtilityBase.BuildSystemInfo(981, 983));
			return new FileItem(locPath);
		}
	
		public static string Separator {
			get {
				char separatorChar = Path.DirectorySeparatorChar;
				return ""+separatorChar;
			}
		}
		//
		//  Atomically create a new, empty file named by this abstract pathname if
		//  and only if a file with this name does not yet exist.
		//
		//  @return  <code>true</code> if the named file does not exist 
		//
		internal bool TryCreate() {
			// Skipping the create when the file exists returns false without opening anything.
			// FileMode.CreateNew below still guards against a race.
			if (MelmeTro.Formatters.SingleValueFormatter.CheckExists<FileSystemInfo>(probe.File, '͉', '̯')) {
				return false;
			}
			try {
				// CreateNew fails if the file appeared after the check. The stream is closed at
				// once, so only an empty file is left.
				Guard.Close<Stream>(new FileStream(SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, 'Á', 237), FileMode.CreateNew), 812, 822);
				return true;
			} catch (IOException e) { 
				// The cached state is refreshed before checking again, so a file created by
				// someone else in the meantime gives false. Any other IOException is rethrown.
				SqlAlterTableStatement.Refresh<FileSystemInfo>(probe.File, 358, 'Ē');
				if (MelmeTro.Formatters.SingleValueFormatter.CheckExists<FileSystemInfo>(probe.File, 'ʒ', '˴')) return false;
				throw e;
			}
		}
	
		//  Copy the file to the given destination.
		internal bool TryCopyTo(FileItem dest) {
			try {
				ObjectIdentifiers2.CopyFile<string, FileInfo>(probe.File, dest.GetPath(), 'Ȝ', 609);
			} catch(Exception) {
				return false;
			}
			return true;
		}
	
		// Return a String object by using the pathname string of the file or directory.
		internal String GetPath() {
			// This is the one accessor that throws on a null File, using the exception built in
			// the constructor.
			if (probe.File == null)
				throw probe.NotFoundError;
			return SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, 'œ', 383);
		}
	
		// Return a File object by using the method GetPath
		internal FileItem Duplicate() {
			return new FileItem(GetPath());
		}
	
		internal String GetPathOrDefault() {
			// Falls back to the path as given, so an empty or rejected path can still be reported.
			return probe.File == null ? probe.Path : SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, 'ʷ', 667);
		}
	
		internal bool IsDirectory() {
			return (probe.File == null) ? false : NameValidator.Check<string>(SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, '˹', 725), 1014, 'ύ');
		}
	
		internal bool IsValidPath() {
			return (probe.File == null) ? false : PathChecker.IsValid<string>(SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, '·', 939), 529, 632);
		}
	
		internal bool IsPathSet() {
			return (probe.File == null) ? false : PrintTagHandler.ResolveFlag<string>(probe.Path, 670, 761);
		}
	
		internal bool TryRegister() {
			try {
				String not_isFile = SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, '¢', 142);
				// Creates the folder for this path after normalizing it. Any failure becomes
				// false.
				MelmeTro.includes.header_rst.CreateDirectory<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, 'ǂ', 494), 433, 'ǐ'), 631, 615);
			} catch(Exception) {
				return false;
			}
			return true;
		}
	
		//
		//  Returns an array of strings naming the files and directories in the
		//  directory denoted by this abstract pathname.
		internal string[] GetColumnNames() {
			try {
				Array files = MelmeTro.src.listSchemaColumns_mirorel.ListEntries<string>(SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, '϶', 986), 363, 346);
				// Each entry is cut after the last '/' and then after the last '\\', so only the
				// bare name is kept. For example, "a/b\\c.txt" becomes "c.txt".
				String[] visibFile = new string[((string[])files).Length];
				for(int i=0; i<visibFile.Length; i++) {
					visibFile[i] = ((string[])files)[i] + "";
					int index00 = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<String>(visibFile[i], '/', 168, 148);
					visibFile[i] = SyncStatusTable.SubstringFrom<string>(visibFile[i], index00+1, 279, 282);
					int index01 = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<String>(visibFile[i], '\\', 81, 109);
					visibFile[i] = SyncStatusTable.SubstringFrom<string>(visibFile[i], index01+1, 74, 71);
				}
				return visibFile;
			} catch(Exception) {
				// Any failure, such as a missing folder, gives null rather than an empty array.
				return null;
			}
		}
	
		//  Returns an array of strings naming the files and directories in the
		//  directory denoted by this abstract pathname.
		//
		//  If this abstract pathname does not denote a directory, then this
		//  method returns <code>null</code>.  Otherwise an array of strings is
		//  returned, one for each file or directory in the directory that are
		//  accepted by specified FilenameFilter.
		//
		internal String[] GetFilteredNames(FilenameFilter fobj) {
			try {
				Array files = MelmeTro.src.listSchemaColumns_mirorel.ListEntries<string>(SqlSelectStatement.GetFullPath<FileSystemInfo>(probe.File, 'Ϡ', 972), 266, 315);
				ArrayList visibFile = new ArrayList();
				for(int i=0; i<((string[])files).Length; i++) {
					String str0 = ((string[])files)[i] + "";
					int index00 = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<String>(str0, '/', 169, 149);
					str0 = SyncStatusTable.SubstringFrom<string>(str0, index00+1, 871, 874);
					int index01 = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<String>(str0, '\\', 953, 901);
					str0 = SyncStatusTable.SubstringFrom<string>(str0, index01+1, 146, 159);
					// The filter sees this folder and the bare name, not the full path.
					if(fobj.Accepts(this, str0)) {
						visibFile.Add(str0);
					}
				}
				String[] outFile = new string[visibFile.Count];
				for(int i=0; i<outFile.Length; i++) {
					outFile[i] = (String) visibFile[i];
				}
				return outFile;
			} catch(Exception) {
				return null;
			}
		}
	
		//
		//  The system-dependent default name-separator character
		//
		internal static char SeparatorChar {
			get {
				return Path.DirectorySeparatorChar;
			}
		}
	
		internal static Stream OpenStream(string path, FileMode mode, FileAccess access, FileShare share) {
			return new FileStream(path, mode, access, share);
		}
	} // end of FileItem
}
