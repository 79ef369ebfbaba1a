namespace MelmeTro.src
{
  internal sealed partial class publish_mirorel
  {
    /// <summary>
    /// The argument must really be a string at runtime. Otherwise the cast throws
    /// InvalidCastException, because the constraint only guarantees a reference type. The key and
    /// check arguments are ignored.
    /// </summary>
    internal static string UnescapeData<T>(T a, char key, short check) where T : class
    {
      return System.Uri.UnescapeDataString((string)(object)a);
    }
  }
}
