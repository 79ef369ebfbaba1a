namespace MelmeTro.Formatters
{
    public partial class Core
    {
        internal static void P<T0>(object response, int key1, int key2) {
            ((System.Web.HttpResponse)response).ClearContent();
        }

        internal static short ConvertToShort(long value, char key1, int key2)
        {
            return System.Convert.ToInt16(value);
        }
    }
}
