using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class EcCurve
    {
        internal static void u<T0>(ReaderWriterLock rwLock, int key1, int key2)
        {
            rwLock.ReleaseWriterLock();
        }

        internal static System.Reflection.AssemblyName GetAssemblyName<T>(T assembly, int key1, int key2) where T : System.Reflection.Assembly {
            return assembly.GetName();
        }

        internal static bool IsValidCharacter(char c, int key1, int key2) {
            return char.IsWhiteSpace(c);
        }
    }
}
