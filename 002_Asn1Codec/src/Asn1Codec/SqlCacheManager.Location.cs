namespace Asn1Codec
{
  public partial class SqlCacheManager
  {
    // The name the replicator asks the cache folder by (the cachelocation property).
    public string GetLocation()
    {
      return GetCacheLocation();
    }
  }
}
