namespace MelmeTro.AppOps
{
    public partial class GetAPIRequestLogs
    {
        /// <summary>Call proxy: text encoded to bytes.</summary>
        internal static byte[] EncodeBytes(System.Text.Encoding encoding, string text) {
            return encoding.GetBytes(text);
        }
    }
}
