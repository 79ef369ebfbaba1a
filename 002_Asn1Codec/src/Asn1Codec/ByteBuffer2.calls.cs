using System;
using System.IO;

namespace Asn1Codec
{
    // Call proxies ByteBuffer2 writes its bit dump with.

    internal sealed partial class SqlParameterizer
    {
        /// <summary>Call proxy: writes the text to the console.</summary>
        internal static void WriteDiagnostic<T0>(T0 text, int key1, int key2)
        {
            Console.Write((string)(object)text);
        }
    }

    public partial class BlockCipher3
    {
        /// <summary>Call proxy: the console's output writer.</summary>
        internal static TextWriter GetOutputWriter(int key1, int key2)
        {
            return Console.Out;
        }
    }
}
