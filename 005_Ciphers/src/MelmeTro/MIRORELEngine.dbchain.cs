namespace MelmeTro
{
  public partial class MIRORELEngine
  {
    /// <summary>
    /// Whether the engine runs as the sync edition; this program is the API server.
    /// </summary>
    public static readonly bool SYNC = false;

    /// <summary>
    /// Whether the engine runs as the OData connector edition; this program is the API server.
    /// </summary>
    public static readonly bool ODATA_CONNECTOR = false;
  }
}
