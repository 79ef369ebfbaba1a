namespace Ciphers
{
	internal sealed partial class ConfigPatternFilter
	{
    internal static System.IO.FileInfo CopyFile<T0, T1>(T0 info, T1 target, int key1, int key2) where T1 : class
    {
        return ((System.IO.FileInfo)(object)info).CopyTo((string)(object)target);
    }
	}
}
