namespace kwo170n
{
  internal sealed partial class RiY
  {
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct m
    {
      internal nkH r;
      
    }
  }
}
