namespace MelmeTro.Formatters
{
  public partial class degrees
  {
    /// <summary>Holds the calling thread for the given milliseconds.</summary>
    internal static void DelayWithState(int milliseconds, int key1, char key2)
    {
      System.Threading.Thread.Sleep(milliseconds);
    }
  }
}
