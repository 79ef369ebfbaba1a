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

        /// <summary>Empties the output, so that it collects anew (a codec reuses one for each part it decodes).</summary>
        public new void i()
        {
            this.o.SetLength(0);
        }
    }
}
