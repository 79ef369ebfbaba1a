/*
 * Opens a file for writing, either truncating it or appending to it, and stores the opened stream
 * in F. Every path-based constructor funnels into the three-argument one, where the share mode
 * defaults to None. Any exception thrown while opening is rethrown as an IOException that keeps
 * the original as its inner exception.
 */
namespace kwo170n
{
    internal sealed class FileWriteStream : StreamWrapperBase
    {
        internal FileWriteStream(RMM file)
            : this(file.H(), false)
        {
        }

        internal FileWriteStream(RMM file, bool append)
            : this(file.Z(), append)
        {
        }

        internal FileWriteStream(string path)
            : this(path, false)
        {
        }

        internal FileWriteStream(string path, bool append)
            : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriteStream(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // When append is true, FileMode.Append writes after any existing content; when it
                // is false, FileMode.Create replaces it.
                F = RMM.J(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                throw new System.IO.IOException(EYR.T<System.Exception>(ex, 385, 'ǡ'), ex);
            }
        }

        internal static System.Array ToTypedArray<T0, T1>(T0 list, T1 elementType, char guard, short seed)
            where T0 : System.Collections.ArrayList
            where T1 : System.Type
        {
            // ArrayList.ToArray copies the elements into a new array of elementType and throws
            // InvalidCastException if any element cannot be stored as that type.
            return list.ToArray(elementType);
        }

        internal static string FormatByte<T0>(ref byte value, T0 format, short guard, short seed)
            where T0 : class
        {
            return value.ToString((string)(object)format);
        }
    }
}
