namespace MelmeTro.Formatters
{
  public partial class degrees
  {
    /// <summary>A web request and the response it got.</summary>
    internal sealed class WebExchange
    {
      internal System.Net.HttpWebRequest Request;
      internal System.Net.HttpWebResponse Response;
    }
  }
}
