namespace MelmeTro.AppOps
{
    public partial class UpdateUser
    {
        internal static System.DateTime W(int key1, int key2) {
            return System.DateTime.UtcNow;
        }
    }
}
