using System.IO;

namespace Asn1Codec
{
    /// <summary>A stream that reads the named file.</summary>
    internal sealed class LockHandle : OutputStream
    {
        public LockHandle(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read))
        {
        }
    }
}
