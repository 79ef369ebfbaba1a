namespace Asn1Codec
{
    internal sealed partial class ConsoleOutput
    {
        internal static void WriteLineToConsole<T0>(T0 value, char key, char check) where T0 : class
        {
            // The cast throws if value is not a string, even though T0 only requires a class.
            System.Console.WriteLine((string) (object) value);
        }
    }
}
