using System.IO;

namespace Asn1Codec
{
    /// <summary>
    /// An output kept in memory: a page or a keyword renders into it and reads the bytes back with O().
    /// </summary>
    internal sealed class ContextState : OutputStream
    {
        public ContextState() : base(new MemoryStream())
        {
        }
    }
}
