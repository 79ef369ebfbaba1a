namespace Asn1Codec
{
    using System;

    internal sealed class ConsoleOutput : CryptoStreamProcessor
    {
        internal static void WriteLineToConsole<T0>(T0 value, char key, char check) where T0 : class
        {
            // The cast throws if value is not a string, even though T0 only requires a class.
            System.Console.WriteLine((string) (object) value);
        }

        internal static void FlushAndClose<T0>(T0 writer, char key, char check) where T0 : System.IO.TextWriter
        {
            // Flush comes first so buffered text reaches the writer before it is closed.
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Mode 3 is passed to the base processor.
        /// </summary>
        public ConsoleOutput(object parentObj, object parent) : base(parentObj, parent, 3)
        {
        }
    }
}
