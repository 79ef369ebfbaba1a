using System;
using System.Collections;
using System.IO;

namespace kwo170n
{
    #region Class RealFileObject.
    ////////////////////////////////////////////////////////////////////////////////
    //  Summary:
    //      Container for a "File Object".  Used for building Folder-Structure
    //      Independant program code.
    ////////////////////////////////////////////////////////////////////////////////
    internal sealed class RealFileObject
    {
        #region Private Member Variables
        ////////////////////////////////////////////////////////////////////////////////
        //  Summary:
        //      Container object for a file.
        ////////////////////////////////////////////////////////////////////////////////
        private FileInfo fileInfo;
        /// <summary>
        ///     FileObject File pointer.
        /// </summary>
        private string path;
        private dbops.RealDbModifier.adv debugInfo = new dbops.RealDbModifier.adv();
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pszPath"></param>
        internal RealFileObject(string pszPath)
        {
            #region Add'l Debug info.
            this.debugInfo.j = null;
            #endregion

            path = pszPath;

            if (pszPath == "")
            {
                fileInfo = null;
            }
            else
            {
                try
                {
                    fileInfo = new FileInfo(pszPath);
                }
                catch (Exception)
                {
                    fileInfo = null;
                }
            }
            #region Add debug info.
            IOException ioex = new FileNotFoundException("File " + pszPath + " not found.");
            this.debugInfo.j = (FileNotFoundException)ioex;
            #endregion
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pszFolderPath"></param>
        /// <param name="pszFileName"></param>
        internal RealFileObject(string pszFolderPath, string pszFileName) : this(CombinePath(pszFolderPath, pszFileName))
        {
        }

        /// <summary>
        /// Static worker method for joining paths.
        /// </summary>
        /// <param name="pszFolderPath"></param>
        /// <param name="pszFileName"></param>
        /// <returns></returns>
        private static string CombinePath(string pszFolderPath, string pszFileName)
        {
            if (pszFolderPath == "" && pszFileName == "")
            {
                return "";
            }

            return Path.Combine(pszFolderPath, pszFileName);
        }

        #endregion

        #region Public Methods.
        /// <summary>
        /// Gets File Name for This File.
        /// </summary>
        /// <returns></returns>
        internal string GetName()
        {
            return fileInfo == null ? "" : fileInfo.Name;
        }

        /// <summary>
        /// Gets the File extension for the current file.
        /// </summary>
        /// <returns></returns>
        internal string GetExtension()
        {
            if (fileInfo == null)
            {
                return "";
            }

            return fileInfo.Extension;
        }

        /// <summary>
        /// Gets the full path of this file.
        /// </summary>
        /// <returns></returns>
        public string GetFullName()
        {
            return fileInfo.FullName;
        }

        /// <summary>
        /// Returns true if this file or directory exists.
        /// </summary>
        /// <returns></returns>
        internal bool Exists()
        {
            if (fileInfo == null)
            {
                return false;
            }

            return fileInfo.Exists || IsDirectory();
        }

        /// <summary>
        /// Deletes this file or (empty) directory.
        /// </summary>
        /// <returns>TRUE on success, FALSE on failure.</returns>
        internal bool Delete()
        {
            try
            {
                if (IsDirectory()) // Directory
                {
                    Directory.Delete(fileInfo.FullName);
                }
                else // File
                {
                    fileInfo.Delete();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the File Size of This File.
        /// </summary>
        /// <returns></returns>
        internal long Size
        {
            get
            {
                try
                {
                    return fileInfo.Length;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets File creation date/time of the Selected File.
        /// </summary>
        /// <returns></returns>
        internal long GetCreationTime()
        {
            DateTime time = fileInfo.CreationTime;
            return RMX.O(time.Ticks);
        }

        /// <summary>
        /// Gets Last Access time.
        /// </summary>
        /// <returns></returns>
        internal long GetLastAccessTime()
        {
            DateTime time = fileInfo.LastAccessTime;
            return RMX.O(time.Ticks);
        }

        /// <summary>
        /// Gets Last Write time.
        /// </summary>
        /// <returns></returns>
        internal long GetLastWriteTime()
        {
            DateTime time = fileInfo.LastWriteTime;
            return RMX.O(time.Ticks);
        }

        /// <summary>
        /// Sets Last Write Time for a File.
        /// </summary>
        /// <param name="iTime"></param>
        /// <returns>TRUE on success, FALSE on failure.</returns>
        internal bool SetLastWriteTime(long iTime)
        {
            try
            {
                if (IsDirectory())
                {
                    NoMoreElementsException.SetLastWriteTime(new DirectoryInfo(fileInfo.FullName), new DateTime(RMX.C(iTime)));
                }
                else
                {
                    fileInfo.LastWriteTime = new DateTime(RMX.C(iTime));
                }
            }
            catch (IOException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets File Access Time.
        /// </summary>
        /// <param name="iTime"></param>
        /// <returns>TRUE on success, FALSE on failure.</returns>
        internal bool SetLastAccessTime(long iTime)
        {
            try
            {
                if (IsDirectory())
                {
                    new DirectoryInfo(fileInfo.FullName).LastAccessTime = new DateTime(RMX.C(iTime));
                }
                else
                {
                    fileInfo.LastAccessTime = new DateTime(RMX.C(iTime));
                }
            }
            catch (IOException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets file creation time.
        /// </summary>
        /// <param name="iTime">INT64 w/ new creation time.</param>
        /// <returns>TRUE on success, FALSE on failure.</returns>
        internal bool SetCreationTime(long iTime)
        {
            try
            {
                if (IsDirectory())
                {
                    new DirectoryInfo(fileInfo.FullName).CreationTime = new DateTime(RMX.C(iTime));
                }
                else
                {
                    fileInfo.CreationTime = new DateTime(RMX.C(iTime));
                }
            }
            catch (IOException)
            {
                return false;
            }

            return true;
        }

        private static string GetBaseName()
        {
            return "";
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <returns></returns>
        internal static RealFileObject FromBase(string arg1, string arg2)
        {
            RealFileObject result = (new RealFileObject(GetBaseName()));
            return result;
        }

        /// <summary>
        /// Returns a RealFileObject pointing to the template file in the given folder.
        /// </summary>
        internal static RealFileObject GetTemplate(string arg1, string arg2, RealFileObject folder)
        {
            string folderPath = folder.GetPath();

            if (!folderPath.EndsWith(new string(Path.DirectorySeparatorChar, 1)))
            {
                folderPath = folderPath + Path.DirectorySeparatorChar;
            }
            folderPath = folderPath + GetTemplateName();
            return new RealFileObject(folderPath);
        }

        static string GetTemplateName()
        {
            return string.Concat("templates", "\\", "new_template.xml");
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal static RealFileObject FromBase()
        {
            RealFileObject result = new RealFileObject(GetBaseName());
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal static RealFileObject GetViewModeFile(string folder)
        {
            string fileName;
            if (string.IsNullOrEmpty(folder))
            {
                fileName = String.Concat("view", "_", "mode", "_", "tmp", ".", "txt");
            }
            else
            {
                fileName = Path.Combine(folder, "view_mode.txt");
            }
            RealFileObject result = new RealFileObject(fileName);
            return result;
        }

        ////////////////////////////////////////////////////////////////////////////////
        //  Summary:
        //      Gets a Path Separator Character - Independant of which system
        //      this object is running on.
        ////////////////////////////////////////////////////////////////////////////////
        public static string SeparatorString
        {
            get
            {
                return string.Concat("", Path.DirectorySeparatorChar);
            }
        }

        /// <summary>
        /// Creates this file if it doesn't exist yet.
        /// </summary>
        /// <returns>TRUE if the file was created, FALSE if it already exists.</returns>
        internal bool Create()
        {
            if (fileInfo.Exists)
            {
                return false;
            }

            try
            {
                Stream stream = new FileStream(fileInfo.FullName, FileMode.CreateNew);
                stream.Close();
                return true;
            }
            catch (IOException)
            {
                fileInfo.Refresh();
                if (fileInfo.Exists)
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Moves this file to the path of the given file object.
        /// </summary>
        /// <param name="target"></param>
        /// <returns>TRUE on success, FALSE on failure.</returns>
        internal bool MoveTo(RealFileObject target)
        {
            try
            {
                fileInfo.MoveTo(target.GetPath());
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the path for this file.
        /// </summary>
        /// <returns></returns>
        internal string GetPath()
        {
            if (fileInfo == null)
            {
                throw debugInfo.j;
            }
            return fileInfo.FullName;
        }

        /// <summary>
        /// Creates a new file object for the same path.
        /// </summary>
        /// <returns></returns>
        internal RealFileObject Duplicate()
        {
            RealFileObject result = new RealFileObject(GetPath());
            return result;
        }

        /// <summary>
        /// Gets the full path, or the path as given if it could not be resolved.
        /// </summary>
        /// <returns></returns>
        internal string GetDisplayPath()
        {
            return fileInfo == null ? path : fileInfo.FullName;
        }

        /// <summary>
        /// Returns true if the Apparent "File" is a Directory.
        /// </summary>
        /// <returns></returns>
        internal bool IsDirectory()
        {
            if (this.fileInfo == null)
            {
                return false;
            }
            return Directory.Exists(fileInfo.FullName);
        }

        /// <summary>
        /// Returns TRUE if this file exists as a directory.
        /// </summary>
        /// <returns></returns>
        internal bool DirectoryExists()
        {
            if (this.fileInfo == null)
            {
                return false;
            }
            return Directory.Exists(fileInfo.FullName);
        }

        /// <summary>
        /// Returns TRUE if this file exists on disk.
        /// </summary>
        /// <returns></returns>
        internal bool FileExists()
        {
            if (this.fileInfo == null)
            {
                return false;
            }
            return File.Exists(this.path);
        }

        /// <summary>
        /// This Function Creates this Directory (and ALL parent directories), given
        /// the name of a directory (Not a file) to make.
        /// </summary>
        /// <returns></returns>
        internal bool MakeDirectory()
        {
            return MakeDirectory(false);
        }

        /// <summary>
        /// This Function Creates this "File" as a Directory.
        /// </summary>
        /// <param name="iErr">Create even if the directory already exists.</param>
        /// <returns></returns>
        internal bool MakeDirectory(bool iErr)
        {
            try
            {
                if (iErr || !Directory.Exists(fileInfo.FullName))
                {
                    Directory.CreateDirectory(Path.GetFullPath(fileInfo.FullName));
                }
                else throw new IOException("The directory already exists.");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lists the names of the files in this directory.
        /// </summary>
        /// <returns>Array of file names, or null on error.</returns>
        internal string[] ListFiles()
        {
            try
            {
                string[] files = Directory.GetFiles(fileInfo.FullName);
                string[] names = new string[files.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = TextByteUtil.H(files[i]);
                    int slash = names[i].LastIndexOf('/');
                    names[i] = names[i].Substring(slash + 1);
                    int backslash = names[i].LastIndexOf('\\');
                    names[i] = names[i].Substring(backslash + 1);
                }
                return names;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Creates an Array of Files after they have been Listed using
        /// ListFiles()
        /// </summary>
        /// <returns>Array of RealFileObjects</returns>
        internal RealFileObject[] ListFileObjects()
        {
            string[] names = ListFiles();
            RealFileObject[] result = new RealFileObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                result[i] = new RealFileObject(this.GetPath(), names[i]);
            }

            return result;
        }

        /// <summary>
        /// Lists the names of the files in this directory accepted by the filter.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns>Array of file names, or null on error.</returns>
        internal string[] ListFiles(Rwj filter)
        {
            try
            {
                string[] files = Directory.GetFiles(fileInfo.FullName);
                ArrayList matches = new ArrayList();
                int index = 0;
                while (index < files.Length)
                {
                    string name = TextByteUtil.H(files[index]);
                    int slash = name.LastIndexOf('/');
                    name = name.Substring(slash + 1);
                    int backslash = name.LastIndexOf('\\');
                    name = name.Substring(backslash + 1);
                    if (filter.Yz(this, name))
                    {
                        matches.Add(name);
                    }
                    index++;
                }
                string[] result = new string[matches.Count];
                index = 0;
                while (index < result.Length)
                {
                    result[index] = (string)matches[index];
                    index++;
                }
                return result;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Gets the directory separator character.
        /// </summary>
        /// <returns></returns>
        internal static char Separator
        {
            get
            {
                char separator = Path.DirectorySeparatorChar;
                return separator;
            }
        }

        /// <summary>
        /// Opens a stream on the given file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileMode"></param>
        /// <param name="fileAccess"></param>
        /// <param name="fileShare"></param>
        /// <returns></returns>
        internal static Stream OpenStream(string fileName, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
        {
            IDisposable stream = new FileStream(fileName, fileMode, fileAccess, fileShare);
            return (Stream)(stream);
        }
        #endregion
    }
    #endregion
}
