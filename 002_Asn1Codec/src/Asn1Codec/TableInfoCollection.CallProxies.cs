namespace Asn1Codec
{
    public partial class TableInfoCollection
    {
        internal static void ClearList<T0>(T0 list, int key1, int key2) {
            ((System.Collections.ArrayList)(object)list).Clear();
        }

        internal static bool ValidateCredentials<T0, T1>(T0 user, T1 password, int key1, int key2) {
            return System.Web.Security.FormsAuthentication.Authenticate((string)(object)user, (string)(object)password);
        }
    }
}
