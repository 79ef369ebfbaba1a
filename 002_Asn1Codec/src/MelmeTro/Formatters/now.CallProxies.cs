namespace MelmeTro.Formatters
{
    public partial class now
    {
        internal static decimal Negate(decimal value, char key1, int key2)
        {
            return decimal.Negate(value);
        }
    }
}
