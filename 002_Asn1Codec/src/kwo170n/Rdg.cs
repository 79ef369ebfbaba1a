namespace kwo170n
{
    internal sealed class Rdg
    {
        internal byte[] data;
        internal int count = 0;
    }
}
