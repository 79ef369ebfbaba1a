/*
 * Adds to OctetString two static helpers that act on their arguments only for chosen key pairs.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed partial class OctetStringValue : OctetString {
        public OctetStringValue() {
        }
        /// <summary>
        /// Returns true without waiting unless key1 XOR key2 is 113.
        /// </summary>
        internal static bool WaitForHandle<T0>(T0 handle, int timeout, char key1, char key2) where T0 : System.Threading.WaitHandle {
            bool result = true;
            if ((key2 ^ key1) - 113 == 0) {
                result = handle.WaitOne(timeout);
            }
            return result;
        }
        internal static void SetAdapterCommand<T0, T1>(T1 adapter, T0 command, short key1, int key2) where T0 : System.Data.Common.DbCommand where T1 : System.Data.Common.DbDataAdapter {
            // An XOR of 110 sets SelectCommand, 111 sets InsertCommand, and any other value
            // changes nothing.
            switch ((key2 ^ key1) - 110) {
            case 0:
                adapter.SelectCommand = command;
                break;
            case 1:
                adapter.InsertCommand = command;
                break;
            }
        }
    }
}
