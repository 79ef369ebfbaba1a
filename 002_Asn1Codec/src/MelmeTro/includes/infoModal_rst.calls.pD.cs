namespace MelmeTro.includes
{
    partial class infoModal_rst
    {
        /// <summary>The file name part of a path.</summary>
        internal static string GetPathPart(string path) {
            return System.IO.Path.GetFileName(path);
        }
    }
}
