namespace MelmeTro.includes{
  internal sealed partial class footer_rst{
    /// <summary>
    /// Returns the structure's stored dwSize field, not its measured size. The char values are not
    /// used.
    /// </summary>
    internal static int GetStructSize<T0>(T0 structure, char salt1, char salt2) where T0 : nsoftware.Sys.Internal.Public.StructBase{
      return ((nsoftware.Sys.Internal.Public.StructBase)structure).dwSize;
    }
  }
}
