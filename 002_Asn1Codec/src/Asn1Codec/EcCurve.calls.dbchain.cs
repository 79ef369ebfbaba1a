namespace Asn1Codec
{
    internal sealed partial class EcCurve
    {
        internal static System.Reflection.AssemblyName GetAssemblyName<T>(T assembly, int key1, int key2) where T : System.Reflection.Assembly {
            return assembly.GetName();
        }
    }
}
