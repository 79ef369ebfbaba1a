namespace MelmeTro.Formatters
{
    public partial class isnull
    {
        internal static int AddParameter<T0, T1>(object parameters, object parameter, int key1, int key2) {
            return ((System.Data.Common.DbParameterCollection)parameters).Add(parameter);
        }
    }
}
