using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Writes bytes to a file (created or, when asked, appended to), as the session recorder and the
    /// key export use it.
    /// </summary>
    internal sealed class FileWriter
    {
        private FileStream stream;

        public FileWriter(string path) : this(path, false, FileShare.Read)
        {
        }

        public FileWriter(string path, bool append, FileShare share)
        {
            stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
        }

        public void Write(byte[] data)
        {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        public void MM(byte[] data)
        {
            Write(data);
        }

        public void Close()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }

        public void ML()
        {
            Close();
        }
    }
}
