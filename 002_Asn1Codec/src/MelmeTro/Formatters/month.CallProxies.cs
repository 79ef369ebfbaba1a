namespace MelmeTro.Formatters
{
    public partial class month
    {
        internal static string GetProviderNameText<T0>(object settings, int key1, int key2) {
            return ((System.Configuration.ConnectionStringSettings)settings).ProviderName;
        }
    }
}
