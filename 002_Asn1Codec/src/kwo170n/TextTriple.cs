/*
 * Three char pointers, each followed by an int named for its length, and one Flags value.
 */
namespace kwo170n
{
  internal struct TextTriple
  {
    public unsafe char* First;
    public int FirstLength;
    public unsafe char* Second;
    public int SecondLength;
    public unsafe char* Third;
    public int ThirdLength;
    public int Flags;
  }
}
