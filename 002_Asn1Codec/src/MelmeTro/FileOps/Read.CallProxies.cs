namespace MelmeTro.FileOps
{
    public partial class Read
    {
        /// <summary>The public key token of an assembly name: the bytes that tell signed assemblies apart.</summary>
        internal static byte[] i<T>(System.Reflection.AssemblyName name, int key1, char key2)
        {
            return name.GetPublicKeyToken();
        }
    }
}
