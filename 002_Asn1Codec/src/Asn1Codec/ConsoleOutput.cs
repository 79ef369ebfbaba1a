/*
 * Subclasses CryptoStreamProcessor and passes 3 as its third constructor argument. It also adds a
 * generic helper that flushes a TextWriter before closing it.
 */
namespace Asn1Codec
{
    using System;

    internal sealed partial class ConsoleOutput : CryptoStreamProcessor
    {
        internal static void FlushAndClose<T0>(T0 writer, char key, char check) where T0 : System.IO.TextWriter
        {
            writer.Flush();
            writer.Close();
        }

        public ConsoleOutput(object parentObj, object parent) : base(parentObj, parent, 3)
        {
        }
    }
}
