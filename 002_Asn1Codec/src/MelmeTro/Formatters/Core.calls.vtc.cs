namespace MelmeTro.Formatters
{
    public partial class Core
    {
        internal static short ConvertToShort(long value, char key1, int key2)
        {
            return System.Convert.ToInt16(value);
        }
    }
}
