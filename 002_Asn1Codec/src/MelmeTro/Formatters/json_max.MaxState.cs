namespace MelmeTro.Formatters
{
  public partial class json_max
  {
    /// <summary>What an OpenPGP packet holds: its tag number and whether it is marked complete (critical).</summary>
    internal sealed class MaxState
    {
      internal int Position;
      internal bool IsComplete;
    }
  }
}
