using System;

namespace Asn1Codec
{
    // Call proxy ByteBuffer2 writes its bit dump with (its console writer is BlockCipher3.GetOutputWriter).

    internal sealed partial class SqlParameterizer
    {
        /// <summary>Call proxy: writes the text to the console.</summary>
        internal static void WriteDiagnostic<T0>(T0 text, int key1, int key2)
        {
            Console.Write((string)(object)text);
        }
    }
}
