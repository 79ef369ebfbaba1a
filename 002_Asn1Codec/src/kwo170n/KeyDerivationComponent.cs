namespace kwo170n
{
  internal sealed partial class KeyDerivationComponent
  {
    internal static bool d(char c, int key, int check)
    {
      return char.IsDigit(c);
    }
  }
}
