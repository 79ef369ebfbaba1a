namespace Asn1Codec
{
    public partial class ByteBuffer2
    {
        /// <summary>Replaces each %XX escape of the content (an FTP URL's user, password, host or path) by the byte it
        /// names; a '%' not followed by two hex digits stays as it is.</summary>
        public void Decode()
        {
            byte[] data = this.ToBytes();
            byte[] result = new byte[data.Length];
            int count = 0;
            for (int i = 0; i < data.Length; i++)
            {
                int high, low;
                if (data[i] == (byte)'%' && i + 2 < data.Length && (high = HexValue(data[i + 1])) >= 0 && (low = HexValue(data[i + 2])) >= 0)
                {
                    result[count++] = (byte)(high * 16 + low);
                    i += 2;
                }
                else
                {
                    result[count++] = data[i];
                }
            }
            this.SetContent(result, 0, count);
        }

        private static int HexValue(byte c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return -1;
        }
    }
}
