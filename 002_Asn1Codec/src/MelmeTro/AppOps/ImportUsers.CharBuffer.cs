namespace MelmeTro.AppOps
{
    partial class ImportUsers
    {
        /// <summary>The characters a CharReader reads.</summary>
        internal struct CharBuffer
        {
            internal char[] chars;
        }
    }
}
