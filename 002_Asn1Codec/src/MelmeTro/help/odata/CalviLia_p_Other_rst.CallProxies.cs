using System;

namespace MelmeTro.help.odata {
    internal sealed partial class CalviLia_p_Other_rst {
        internal static bool AreHandlesDifferent(IntPtr first, IntPtr second, char key1, int key2) {
            return first != second;
        }
    }
}
