using System.Globalization;

namespace Asn1Codec
{
    public partial class ByteBuffer3
    {
        /// <summary>The content read as a decimal integer; 0 when it is not one.</summary>
        public int F()
        {
            int value;
            return int.TryParse(this.o(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
