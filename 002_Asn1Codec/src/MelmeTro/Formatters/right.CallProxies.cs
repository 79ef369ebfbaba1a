namespace MelmeTro.Formatters
{
    public partial class right
    {
        internal static object v<T0, T1>(object session, object key, int key1, int key2) {
            return ((System.Web.SessionState.HttpSessionState)session)[(string)key];
        }
    }
}
