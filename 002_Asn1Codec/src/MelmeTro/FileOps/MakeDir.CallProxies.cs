namespace MelmeTro.FileOps
{
    public partial class MakeDir
    {
        /// <summary>Call proxy: the version of an operating system (the 005 runtime's OS version check).</summary>
        internal static System.Version X<T0>(T0 system, int key1, int key2)
        {
            return ((System.OperatingSystem)(object)system).Version;
        }
    }
}
