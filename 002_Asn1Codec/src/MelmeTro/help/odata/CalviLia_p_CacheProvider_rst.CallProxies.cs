namespace MelmeTro.help.odata
{
    internal sealed partial class CalviLia_p_CacheProvider_rst
    {
        internal static decimal Subtract(decimal left, decimal right, char key1, int key2)
        {
            return decimal.Subtract(left, right);
        }
    }
}
