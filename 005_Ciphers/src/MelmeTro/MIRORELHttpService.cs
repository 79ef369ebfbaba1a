namespace MelmeTro
{
  /// <summary>The web request a host runs in ("http.service"): its request, response and context objects.</summary>
  public interface MIRORELHttpService
  {
    object GetRequest();
    object GetResponse();
    object GetContext();
  }
}
